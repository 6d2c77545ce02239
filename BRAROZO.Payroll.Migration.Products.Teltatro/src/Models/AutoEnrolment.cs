using System;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

using BRAROZO.Payroll.Migration.CommonAPI.Audit;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Auto Enrolment Details for an Employee
    /// </summary>
    public class AutoEnrolment : IEquatable<AutoEnrolment>
    {
        /// <summary>
        /// The current Auto Enrolment Status of the Employee
        /// </summary>
        [JsonProperty(PropertyName = "state", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeEmployeeState? State { get; set; }

        /// <summary>
        /// The Date the 'state' applies from 
        /// </summary>
        [JsonProperty(PropertyName = "stateDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? StateDate { get; set; }

        /// <summary>
        /// With effect from 2023 new employer guidance states that in regards to an employee being identified as UK or non UK worker, the AEMO code for them will be 'UK' if they are based in the UK
        /// This property is therefore required from 2023/24 tax year onwards for all employers currently operating AE.
        /// </summary>
        [JsonProperty(PropertyName = "ukWorker", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeUKWorker? UkWorker { get; set; }

        #region Deferral

        /// <summary>
        /// Employees can choose to defer the assessment of whether they qualify for auto enrolment (maximum of 3 months in most cases). 
        /// You must assess jobholders within a month of when the deferral ends.
        /// </summary>
        [JsonProperty(PropertyName = "daysToDeferAssessment", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? DaysToDeferAssessment { get; set; }

        /// <summary>
        /// Employee PostponementDate
        /// </summary>
        [JsonProperty(PropertyName = "postponementDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? PostponementDate { get; set; }

        /// <summary>
        /// When true, the deferral is counted in months rather than days. This file never sets it;
        /// Populate always fills DaysToDeferAssessment as a day count, so a value set here by a
        /// caller changes how that count is read.
        /// </summary>
        [JsonProperty(PropertyName = "deferByMonthsNotDays", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? DeferByMonthsNotDays { get; set; }

        #endregion

        #region Exempt

        /// <summary>
        /// Is the employee exempt from Auto Enrolment.
        /// </summary>
        [JsonProperty(PropertyName = "exempt", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? Exempt { get; set; }

        /// <summary>
        /// The exemption code for why an employee is exempt from AE
        /// </summary>
        [JsonProperty(PropertyName = "aeExclusionCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeExclusionCode? AeExclusionCode { get; set; }

        /// <summary>
        /// If the Employee is currently postponed, set this to true to indicate you have sent them a postponement notice
        /// </summary>
        [JsonProperty(PropertyName = "aePostponementLetterSent", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AePostponementLetterSent { get; set; }

        #endregion

        /// <summary>
        /// The Teltatro API returns a list of AeAssessment objects. We will only ever need to know about the latest assessment, so this property is created to hold a single instance.
        /// </summary>
        [JsonProperty(PropertyName = "lastAssessment", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public AeAssessment LastAssessment { get; set; }

        /// <summary>
        /// Compare two AutoEnrolment objects
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(AutoEnrolment other)
        {
            // This comparison is one-sided: a field left null on this instance matches any value
            // on the other, so a.Equals(b) can be true while b.Equals(a) is false. A null argument
            // is never equal.
            if (other != null)
            {
                // Each level checks one field, and the first field that is set here and differs
                // from the other instance drops through to the final false.
                if (!this.State.HasValue || EqualityComparer<AeEmployeeState?>.Default.Equals(this.State, other.State))
                {
                    if (!this.StateDate.HasValue || EqualityComparer<DateTime?>.Default.Equals(this.StateDate, other.StateDate))
                    {
                        if (!this.UkWorker.HasValue || EqualityComparer<AeUKWorker?>.Default.Equals(this.UkWorker, other.UkWorker))
                        {
                            if (!this.DaysToDeferAssessment.HasValue || EqualityComparer<int?>.Default.Equals(this.DaysToDeferAssessment, other.DaysToDeferAssessment))
                            {
                                if (!this.PostponementDate.HasValue || EqualityComparer<DateTime?>.Default.Equals(this.PostponementDate, other.PostponementDate))
                                {
                                    if (!this.DeferByMonthsNotDays.HasValue || EqualityComparer<bool?>.Default.Equals(this.DeferByMonthsNotDays, other.DeferByMonthsNotDays))
                                    {
                                        if (!this.Exempt.HasValue || EqualityComparer<bool?>.Default.Equals(this.Exempt, other.Exempt))
                                        {
                                            if (!this.AeExclusionCode.HasValue || EqualityComparer<AeExclusionCode?>.Default.Equals(this.AeExclusionCode, other.AeExclusionCode))
                                            {
                                                if (!this.AePostponementLetterSent.HasValue || EqualityComparer<bool?>.Default.Equals(this.AePostponementLetterSent, other.AePostponementLetterSent))
                                                {
                                                    // AeAssessment is compared with its default equality
                                                    // comparer, so how two assessments match depends on
                                                    // that type's own Equals.
                                                    return this.LastAssessment == null || EqualityComparer<AeAssessment>.Default.Equals(this.LastAssessment, other.LastAssessment);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached for a null argument or on the first field mismatch.
            return false;
        }

        /// <summary>
        /// The endpoint for updating an Employees Auto Enrolment state
        /// </summary>
        /// <param name="employerId">The Id of the employer</param>
        /// <param name="employeeId">The Id of the employee</param>
        /// <param name="state">The Auto Enrolment state</param>
        /// <param name="stateDate">The date the state applies from</param>
        /// <returns></returns>
        public static string UpdateStateUri(Guid employerId, Guid employeeId, AeEmployeeState state, DateTime stateDate)
        {
            // The query string is built with a trailing separator after every pair, and the last
            // one is cut off below.
            StringBuilder uri = new StringBuilder();
            uri.Append($"/employers/{employerId}/employees/{employeeId}/autoenrolment/state?");
            // The enum is written by its member name, not its number, because interpolation calls
            // ToString on it.
            uri.Append($"state={state}&");
            // Only the date part is sent, so any time of day on stateDate is dropped, for example
            // 2024-04-06 14:30 becomes 2024-04-06.
            uri.Append($"stateDate=" + stateDate.ToString("yyyy-MM-dd") + "&");
            // Interpolating a bool gives "True" with a capital letter, so the query carries
            // startActionAlreadyReported=True.
            uri.Append($"startActionAlreadyReported={true}&");
            uri.Append($"endActionAlreadyReported={true}&");
            // Removes the final '&', so the URI ends with endActionAlreadyReported=True.
            uri.Length -= 1;

            return uri.ToString();
        }


        /// <summary>
        /// Returns null when the source employee has no pension details, so callers must allow for
        /// no auto enrolment object. The checks run in a fixed order of exempt, leaver, excluded,
        /// then joined, and the first one that matches returns, so a later rule never overwrites an
        /// earlier one.
        /// </summary>
        public static AutoEnrolment Populate(CommonEmployee commonEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // The next pay date is read once for all the date warnings. It is null when the
            // payroll has no current period, and that null is passed on to the date checks.
            DateTime? nextPayDate = commonEmployee.Payroll.PayrollPeriod()?.PayDate;

            if (commonEmployee.PensionDetails != null)
            {
                CommonEmployeePensionDetails commonAEDetails = commonEmployee.PensionDetails;

                AutoEnrolment _autoEnrolment = new AutoEnrolment();

                // Check for exempt first, cause that's FIN'
                if (commonAEDetails.EmployeeIsExempt)
                {
                    // An exempt employee is returned with only the exemption fields set, so no
                    // state, UK worker flag or deferral is sent for them.
                    _autoEnrolment.Exempt = true;
                    _autoEnrolment.AeExclusionCode = commonAEDetails.AeExclusionCode.ToAeExclusionCode();

                    return _autoEnrolment;
                }

                // The UK worker flag is set before the leaver and excluded checks, so those
                // objects also carry it.
                _autoEnrolment.UkWorker = commonAEDetails.WorksOutsideUK ? AeUKWorker.NonUk : AeUKWorker.UK;

                // Check if the employee is a leaver
                if (commonEmployee.IsALeaver)
                {
                    _autoEnrolment.State = AeEmployeeState.Leaver;
                    // The leaver state date comes from the employment end date and stays null when
                    // no employment dates exist.
                    _autoEnrolment.StateDate = commonEmployee.EmploymentDates?.To;

                    return _autoEnrolment;
                }

                // Then check if the employee is excluded
                if (commonAEDetails.AutoEnrolmentStatus == CommonAPI.AEWorkerStatus.Exclude)
                {
                    // No state date is set for an excluded employee.
                    _autoEnrolment.State = AeEmployeeState.Excluded;

                    return _autoEnrolment;
                }

                if (commonAEDetails.DeferralDate.IsNotMinValue())
                {
                    // This is a whole-day count from the start of employment to the deferral date,
                    // with times removed. For example, a start of 1 March and a deferral date of 1
                    // June give 92. A deferral date before the start gives a negative count, and
                    // EmploymentDates is not checked for null here.
                    _autoEnrolment.DaysToDeferAssessment = (int)(commonAEDetails.DeferralDate.Date - commonEmployee.EmploymentDates.From.Date).TotalDays;
                }

                if (commonAEDetails.EmployeeHasBeenInAEPension)
                {
                    // Without pension history, only the UK worker flag and any deferral are
                    // returned, with no state.
                    SetAEStatusAndDate(commonEmployee, audit, auditCompany, nextPayDate, commonAEDetails, _autoEnrolment);
                }

                return _autoEnrolment;
            }

            return null;
        }

        /// <summary>
        /// Method to determin what the AE status is and set the status and date accordingly based on what dates we have
        /// </summary>
        /// <param name="commonEmployee">This is the CommonEmployee object that is being processed</param>
        /// <param name="audit"></param>
        /// <param name="auditCompany"></param>
        /// <param name="commonAEDetails">This object contains all the AE data for the CommonEmployee</param>
        /// <param name="autoEnrolment">The object that we are populating that will be returned ready for being serialised to be sent to Teltatro</param>
        /// <remarks>
        /// We are using the fact that we will have a valid date time for a particular element depending on what status has been determined in the common object.
        /// </remarks>
        private static void SetAEStatusAndDate(CommonEmployee commonEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany, DateTime? nextPayDate, CommonEmployeePensionDetails commonAEDetails, AutoEnrolment autoEnrolment)
        {
            // There are dates for a voluntary join
            if (commonAEDetails.JoinDate.IsNotMinValue())
            {
                // The branches are tried in the order voluntary join, opt in, contractual pension,
                // then automatic enrolment, and only the first source date that is set is used.
                // Whichever state is chosen, the last assessment status comes from the source
                // worker status.
                autoEnrolment.State = AeEmployeeState.VoluntaryJoiner;
                autoEnrolment.StateDate = commonAEDetails.JoinDate;
                autoEnrolment.LastAssessment = new AeAssessment();
                autoEnrolment.LastAssessment.Status = commonAEDetails.AutoEnrolmentStatus.ToAeEmployeeState();
                // Using ?? with a default here changes nothing, since a null assessment date stays
                // null.
                autoEnrolment.LastAssessment.AssessmentDate = commonAEDetails.AssessmentDate ?? default(DateTime?);

                // A date after the next pay date only writes an information entry to the audit;
                // the state and date are still sent unchanged.
                if (Extensions.IsAfterDate(commonAEDetails.JoinDate, nextPayDate))
                {
                    audit.Add(auditCompany, AutoEnrolmentInformationMessasge(commonEmployee.Code, "a join date"), CommonAPI.APIAuditLevel.Information, CommonAPI.HelpCentreCategory.AE);
                }
            }
            // There are dates for an opt in
            else if (commonAEDetails.OptInDate.IsNotMinValue())
            {
                autoEnrolment.State = AeEmployeeState.OptIn;
                autoEnrolment.StateDate = commonAEDetails.OptInDate;
                autoEnrolment.LastAssessment = new AeAssessment();
                autoEnrolment.LastAssessment.Status = commonAEDetails.AutoEnrolmentStatus.ToAeEmployeeState();
                autoEnrolment.LastAssessment.AssessmentDate = commonAEDetails.AssessmentDate ?? default(DateTime?);

                if (Extensions.IsAfterDate(commonAEDetails.OptInDate, nextPayDate))
                {
                    audit.Add(auditCompany, AutoEnrolmentInformationMessasge(commonEmployee.Code, "an opt in date"), CommonAPI.APIAuditLevel.Information, CommonAPI.HelpCentreCategory.AE);
                }
            }
            // There are dates for a contractual pension, not to be confused with contractual enrolment
            else if (commonAEDetails.ContractualPensionDate.IsNotMinValue())
            {
                autoEnrolment.State = AeEmployeeState.ContractualPension;
                autoEnrolment.StateDate = commonAEDetails.ContractualPensionDate;
                autoEnrolment.LastAssessment = new AeAssessment();
                autoEnrolment.LastAssessment.Status = commonAEDetails.AutoEnrolmentStatus.ToAeEmployeeState();
                autoEnrolment.LastAssessment.AssessmentDate = commonAEDetails.AssessmentDate ?? default(DateTime?);

                if (Extensions.IsAfterDate(commonAEDetails.ContractualPensionDate, nextPayDate))
                {
                    audit.Add(auditCompany, AutoEnrolmentInformationMessasge(commonEmployee.Code, "a contractual pension date"), CommonAPI.APIAuditLevel.Information, CommonAPI.HelpCentreCategory.AE);
                }
            }
            // There are dates for a regular auto enrolment
            else if (commonAEDetails.AutoEnrolmentDate.IsNotMinValue())
            {
                autoEnrolment.State = AeEmployeeState.Automatic;
                autoEnrolment.StateDate = commonAEDetails.AutoEnrolmentDate;
                autoEnrolment.LastAssessment = new AeAssessment();
                autoEnrolment.LastAssessment.Status = commonAEDetails.AutoEnrolmentStatus.ToAeEmployeeState();
                autoEnrolment.LastAssessment.AssessmentDate = commonAEDetails.AssessmentDate ?? default(DateTime?);

                if (Extensions.IsAfterDate(commonAEDetails.AutoEnrolmentDate, nextPayDate))
                {
                    audit.Add(auditCompany, AutoEnrolmentInformationMessasge(commonEmployee.Code, "an enrol date"), CommonAPI.APIAuditLevel.Information, CommonAPI.HelpCentreCategory.AE);
                }
            }
        }

        /// <summary>
        /// Method to retstiute the AE information message as per the product specs and product code
        /// </summary>
        /// <param name="employeeCode">The CommonEmployee code</param>
        /// <param name="dateTypeDesctiption">Category of date that has been found</param>
        /// <returns>
        /// A string containing information for the audit
        /// </returns>
        private static string AutoEnrolmentInformationMessasge(string employeeCode, string dateTypeDesctiption)
        {
            return $"Employee [{employeeCode}] has {dateTypeDesctiption} after the next pay date. This could cause anomalies with pension contributions for this employee.";
        }
    }
}
