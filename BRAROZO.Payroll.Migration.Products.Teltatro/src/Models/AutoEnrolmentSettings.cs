/*
 * Maps common auto-enrolment settings into a JSON model for the Teltatro product and compares two
 * such models. Populate copies the deferral settings, audits an unsupported new-starter deferral,
 * and, when the staging date is set, calls DetermineReEnrolmentDates to fill the cyclical
 * re-enrolment dates. A given pension scheme becomes the default pension selection. Equals treats
 * every null property on the calling instance as matching anything, so only the properties set on
 * it are compared.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Parent, inherited from BaseModel, is set by Populate to the owning employer and is not
    /// serialized.
    /// </summary>
    public class AutoEnrolmentSettings : BaseModel, IEquatable<AutoEnrolmentSettings>, ICanReturnId
    {
        /// <summary>
        /// Under Newtonsoft, DisallowNull lets the property be absent but rejects an explicit JSON
        /// null when deserializing, while NullValueHandling.Ignore leaves a null value out when
        /// serializing; most properties here use this pair.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty("stagingDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? StagingDate { get; set; }

        [JsonProperty("cyclicalReenrolmentDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? CyclicalReenrolmentDate { get; set; } = null;

        /// <summary>
        /// Required.Default, unlike most of its neighbours, also accepts an explicit null in
        /// incoming JSON; DetermineReEnrolmentDates leaves this property null when the staging date
        /// is within the last three years.
        /// </summary>
        [JsonProperty("previousCyclicalReenrolmentDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? PreviousCyclicalReenrolmentDate { get; set; } = null;

        [JsonProperty("defaultPension", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PensionSelection DefaultPension { get; set; }

        [JsonProperty("pensionSameAsDefault", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? PensionSameAsDefault { get; set; }

        [JsonProperty("daysToDeferAssessment", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? DaysToDeferAssessment { get; set; }

        [JsonProperty("deferByMonthsNotDays", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? DeferByMonthsNotDays { get; set; }

        [JsonProperty("deferEnrolmentBy", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? DeferEnrolmentBy { get; set; }

        [JsonProperty("deferEnrolmentByPeriodType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public DeferalPeriodType? DeferEnrolmentByPeriodType { get; set; }

        [JsonProperty("includeNonPensionedEmployeesInSubmission", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IncludeNonPensionedEmployeesInSubmission { get; set; }

        /// <summary>
        /// Compares one way: each property left null on this instance matches any value in
        /// settings, while a set property must equal the other's. For example, an instance with
        /// only StagingDate set equals any settings with the same StagingDate, but the reverse call
        /// checks every property that settings has set. A null argument is always unequal.
        /// </summary>
        public bool Equals(AutoEnrolmentSettings settings)
        {
            if (settings != null)
            {
                if (StagingDate == null || StagingDate == settings.StagingDate)
                {
                    if (CyclicalReenrolmentDate == null || CyclicalReenrolmentDate == settings.CyclicalReenrolmentDate)
                    {
                        if (PreviousCyclicalReenrolmentDate == null || PreviousCyclicalReenrolmentDate == settings.PreviousCyclicalReenrolmentDate)
                        {
                            // DefaultPension is compared through PensionSelection.Equals rather
                            // than by reference.
                            if (DefaultPension == null || DefaultPension.Equals(settings.DefaultPension))
                            {
                                if (PensionSameAsDefault == null || PensionSameAsDefault == settings.PensionSameAsDefault)
                                {
                                    if (DaysToDeferAssessment == null || DaysToDeferAssessment == settings.DaysToDeferAssessment)
                                    {
                                        if (DeferByMonthsNotDays == null || DeferByMonthsNotDays == settings.DeferByMonthsNotDays)
                                        {
                                            if (DeferEnrolmentBy == null || DeferEnrolmentBy == settings.DeferEnrolmentBy)
                                            {
                                                if (DeferEnrolmentByPeriodType == null || DeferEnrolmentByPeriodType == settings.DeferEnrolmentByPeriodType)
                                                {
                                                    if (IncludeNonPensionedEmployeesInSubmission == null || IncludeNonPensionedEmployeesInSubmission == settings.IncludeNonPensionedEmployeesInSubmission)
                                                    {
                                                        return true;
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
            }

            return false;
        }

        /// <summary>
        /// Builds a new model from the common settings; commonAutoEnrolmentSettings is dereferenced
        /// at once, so it must not be null. Properties not set here, such as Id, stay null, and
        /// StagingDate stays null when the source date fails IsNotMinValue.
        /// </summary>
        public static AutoEnrolmentSettings Populate(CommonAutoEnrolmentSettings commonAutoEnrolmentSettings, PensionScheme pensionScheme, Employer parent, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            AutoEnrolmentSettings autoEnrolmentSettings = new AutoEnrolmentSettings
            {
                Parent = parent,
                DaysToDeferAssessment = commonAutoEnrolmentSettings.DeferralPeriodNewStarterLength.ToStarterDeferralPeriod(commonAutoEnrolmentSettings.DeferralPeriodNewStarter),
                DeferEnrolmentBy = commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholderLength.ToEJDeferralPeriod(commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholder),
                DeferByMonthsNotDays = commonAutoEnrolmentSettings.DeferralPeriodNewStarter.ToDeferalPeriodIsMonths(),
                DeferEnrolmentByPeriodType = commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholder.ToDeferalPeriodType(),
                IncludeNonPensionedEmployeesInSubmission = commonAutoEnrolmentSettings.IncludeNonPensionedEmployeesInSubmission
            };

            // The setting is still passed through the conversions above; the audit entry only
            // warns that it must be changed by hand.
            if (!commonAutoEnrolmentSettings.DeferralPeriodNewStarter.DeferalPeriodIsSupported())
            {
                audit.Add(auditCompany, "Company Pension 'Defer Assessment' setting is not supported. You will need to change this setting manually.");
            }

            if (commonAutoEnrolmentSettings.StagingDate.IsNotMinValue())
            {
                autoEnrolmentSettings.StagingDate = commonAutoEnrolmentSettings.StagingDate;
                DetermineReEnrolmentDates(autoEnrolmentSettings, commonAutoEnrolmentSettings);
            }

            // A null scheme leaves DefaultPension null, which Equals then treats as matching any
            // default pension.
            if (pensionScheme != null)
            {
                // Uses the scheme's first worker group. An empty WorkerGroups list leaves
                // the worker group id null.
                autoEnrolmentSettings.DefaultPension = new PensionSelection
                {
                    PensionSchemeId = pensionScheme.Id,
                    WorkerGroupId = pensionScheme.WorkerGroups.FirstOrDefault()?.Id,
                    PensionScheme = pensionScheme
                };
            }

            return autoEnrolmentSettings;
        }

        /// <summary>
        /// When ReEnrolmentDate passes IsMinValue, both dates are computed from the staging date in
        /// three-year steps. Otherwise the source dates are used, and three years are added only
        /// when an old staging date has no previous re-enrolment date.
        /// </summary>
        private static void DetermineReEnrolmentDates(AutoEnrolmentSettings autoEnrolmentSettings, CommonAutoEnrolmentSettings commonAutoEnrolmentSettings)
        {
            if (commonAutoEnrolmentSettings.ReEnrolmentDate.IsMinValue())
            {
                // With a staging date more than three years past, at least one cycle is assumed
                // done, and the three-year cycle is stepped forward until the next date is not
                // in the past.
                if (commonAutoEnrolmentSettings.StagingDate < DateTime.Today.AddYears(-3))
                {
                    DateTime previous = commonAutoEnrolmentSettings.StagingDate.AddYears(3);
                    // Example: staged ten years before today, previous starts at staging plus
                    // three (seven years ago), then steps to plus six and plus nine (one year
                    // ago); plus twelve lies ahead, so the loop stops with previous at plus nine
                    // and next at plus twelve.
                    while (previous.AddYears(3) < DateTime.Today)
                    {
                        previous = previous.AddYears(3);
                    }
                    autoEnrolmentSettings.PreviousCyclicalReenrolmentDate = previous;
                    autoEnrolmentSettings.CyclicalReenrolmentDate = previous.AddYears(3);
                }
                else
                {
                    autoEnrolmentSettings.CyclicalReenrolmentDate = commonAutoEnrolmentSettings.StagingDate.AddYears(3);
                }
            }
            else
            {
                if (commonAutoEnrolmentSettings.StagingDate < DateTime.Today.AddYears(-3))
                {
                    // With no previous date from the source, ReEnrolmentDate is taken as the
                    // previous cycle and the next one falls three years after it; otherwise both
                    // source dates are copied as given.
                    if (commonAutoEnrolmentSettings.PreviousReEnrolmentDate.IsMinValue())
                    {
                        autoEnrolmentSettings.PreviousCyclicalReenrolmentDate = commonAutoEnrolmentSettings.ReEnrolmentDate;
                        autoEnrolmentSettings.CyclicalReenrolmentDate = commonAutoEnrolmentSettings.ReEnrolmentDate.AddYears(3);
                    }
                    else
                    {
                        autoEnrolmentSettings.PreviousCyclicalReenrolmentDate = commonAutoEnrolmentSettings.PreviousReEnrolmentDate;
                        autoEnrolmentSettings.CyclicalReenrolmentDate = commonAutoEnrolmentSettings.ReEnrolmentDate;
                    }
                }
                else
                {
                    // For a recent staging date only the next date is copied, leaving the previous
                    // date null.
                    autoEnrolmentSettings.CyclicalReenrolmentDate = commonAutoEnrolmentSettings.ReEnrolmentDate;
                }
            }
        }
    }
}
