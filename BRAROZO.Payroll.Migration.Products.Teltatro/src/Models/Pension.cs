/*
 * Builds and serialises one employee's pension enrolment for a REST API during a payroll
 * migration. Populate is the only way the code creates one. It links the scheme and a worker
 * group, flags auto-enrolment and handles teachers' pensions. For a numbered pension fund it adds
 * AVCs and either copies the employee's own contribution rates or warns that they are dropped. It
 * sets the start date last. Parent must be the destination employee, whose own Parent is the
 * employer, because the endpoint path is built from both ids.
 */
namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    using CommonAPI;
    using CommonAPI.Audit;
    using CommonAPI.Extensions;
    using CommonAPI.Payroll;
    using Converters;
    using Enums;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    /// <summary>
    /// A JSON payload for one pension record; only PostAPIEndPoint is usable, as every other
    /// endpoint property is a compile-time error.
    /// </summary>
    public class Pension : BaseModel, IRestable, ICanReturnId
    {
        /// <summary>
        /// DisallowNull with NullValueHandling.Ignore means a null is left out when writing, while
        /// an explicit null in incoming JSON fails deserialisation.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id
        {
            get;
            set;
        }


        /// <summary>
        /// Non-nullable, so it is always written and holds the enum's default value, since Populate
        /// never sets it.
        /// </summary>
        [JsonProperty("contributionLevelType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Teltatro.Converters.TolerantEnumConverter))]
        public PensionContributionLevelType ContributionLevelType
        {
            get;
            set;
        }


        [JsonProperty("pensionSchemeId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? PensionSchemeId
        {
            get;
            set;
        }


        [JsonProperty("pensionScheme", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PensionScheme PensionScheme
        {
            get;
            set;
        }


        [JsonProperty("workerGroupId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? WorkerGroupId
        {
            get;
            set;
        }


        [JsonProperty("workerGroup", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public WorkerGroup WorkerGroup
        {
            get;
            set;
        }


        [JsonProperty("startDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Converters.DateFormatConverter))]
        public DateTime? StartDate
        {
            get;
            set;
        }

        /// <summary>
        /// Plain JsonProperty with an initialiser, so both reporting types are always written and
        /// stay AlreadyReported, because Populate never changes them.
        /// </summary>
        [JsonProperty("startReportingType")]
        public PensionReportingTypestring StartReportingType { get; set; } = PensionReportingTypestring.AlreadyReported;

        [JsonProperty("endReportingType")]
        public PensionReportingTypestring EndReportingType { get; set; } = PensionReportingTypestring.AlreadyReported;


        /// <summary>
        /// Json.NET does not check StringLength; the 25-character limit applies only where
        /// data-annotation validation runs.
        /// </summary>
        [JsonProperty("memberReferenceNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(25)]
        public string MemberReferenceNumber
        {
            get;
            set;
        }


        /// <summary>
        /// Set to true only by OverrideWorkgroupValuesIfWeCan, together with the contribution
        /// fields below; otherwise it stays null and is omitted.
        /// </summary>
        [JsonProperty("overrideContributions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? OverrideContributions
        {
            get;
            set;
        }


        [JsonProperty("employeeContribution", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeeContribution
        {
            get;
            set;
        }


        [JsonProperty("employeeContributionIsPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? EmployeeContributionIsPercentage
        {
            get;
            set;
        }


        [JsonProperty("employerContribution", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployerContribution
        {
            get;
            set;
        }


        [JsonProperty("employerContributionIsPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? EmployerContributionIsPercentage
        {
            get;
            set;
        }


        [JsonProperty("employerContributionTopUpPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployerContributionTopUpPercentage
        {
            get;
            set;
        }

        [JsonProperty("isAeQualifyingScheme", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsAeQualifyingScheme
        {
            get;
            set;
        }


        [JsonProperty("isTeachersPension", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsTeachersPension
        {
            get;
            set;
        }

        [JsonProperty("aeStatusAtJoining", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Teltatro.Converters.TolerantEnumConverter))]
        public AeStatus? AeStatusAtJoining
        {
            get;
            set;
        }


        [JsonProperty("externalEmployeeId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalEmployeeId
        {
            get;
            set;
        }

        [JsonProperty("additionalVoluntaryContribution", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AdditionalVoluntaryContribution
        {
            get;
            set;
        }


        [JsonProperty("avcIsPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AvcIsPercentage
        {
            get;
            set;
        }


        [JsonProperty("exitViaProvider", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ExitViaProvider
        {
            get;
            set;
        }


        [JsonProperty("teachersPensionDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public TeachersPensionDetails TeachersPensionDetails
        {
            get;
            set;
        }


        [JsonProperty("forcedTier", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ForcedTier
        {
            get;
            set;
        }


        [JsonProperty("forceEnrolment", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ForceEnrolment
        {
            get;
            set;
        }


        [JsonProperty("autoEnrolled", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AutoEnrolled
        {
            get;
            set;
        }


        [JsonProperty("employerContributionIncludesNiSaving", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? EmployerContributionIncludesNiSaving
        {
            get;
            set;
        }


        /// <summary>
        /// Non-nullable, unlike its neighbours, so it is written as 0 whenever contributions were
        /// not overridden.
        /// </summary>
        [JsonProperty("employerContributionNiSavingPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal EmployerContributionNiSavingPercentage
        {
            get;
            set;
        }

        /// <summary>
        /// Needs Parent and Parent.Parent; with employer id E and employee id P this gives
        /// "employers/E/employees/P/".
        /// </summary>
        [JsonIgnore]
        public string URL
        {
            get
            {
                // The employer is the employee's parent.
                return
                    string.Format
                        (
                            "employers/{0}/employees/{1}/",
                            this.Parent.Parent.Id,
                            this.Parent.Id
                        );
            }
        }

        /// <summary>
        /// With the same ids this yields "employers/E/employees/P/pension".
        /// </summary>
        [JsonIgnore]
        public string PostAPIEndPoint
        {
            get
            {
                return this.URL + "pension";
            }
        }

        /// <summary>
        /// Obsolete with error set to true makes any reference to this or the three properties
        /// below fail to compile.
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds the record in a fixed order: base fields, the teachers' pension check, the
        /// fund-number branch, then the start date. Later steps read WorkerGroup and
        /// MemberReferenceNumber as set earlier.
        /// </summary>
        public static Pension Populate(Employee destinationEmployee, PensionScheme pensionScheme, CommonEmployee sourceEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // The scheme's first worker group is the default name, so the scheme needs at least
            // one worker group or this indexer throws.
            string defaultWorkgroupName = pensionScheme.WorkerGroups[0].Name;

            // A non-blank worker group name on the source employee replaces the default;
            // whitespace-only names are ignored.
            if (!string.IsNullOrWhiteSpace(sourceEmployee.PensionDetails.WorkerGroupName))
            {
                defaultWorkgroupName = sourceEmployee.PensionDetails.WorkerGroupName;
            }

            // Null when no company fund has the scheme's SourceId; the teachers' check and the
            // later non-teachers branch both handle that.
            var commonPensionFund = sourceEmployee.Payroll.Company.PensionFunds.FirstOrDefault(pf => pf.Id == pensionScheme.SourceId);
            // AutoEnrolled is true if the employee is in an AE pension, has opted out or has
            // ceased contributions, so leavers are still flagged.
            Pension pension = new Pension
            {
                Parent = destinationEmployee,
                PensionSchemeId = pensionScheme.Id,
                PensionScheme = pensionScheme,
                WorkerGroupId = pensionScheme.IdOfWorkerGroupByName(defaultWorkgroupName),
                WorkerGroup = pensionScheme.WorkerGroupByName(defaultWorkgroupName),
                AutoEnrolled = sourceEmployee.PensionDetails.EmployeeIsInAEPension || sourceEmployee.PensionDetails.HasOptedOut || sourceEmployee.PensionDetails.HasCeasedContributions,
                IsAeQualifyingScheme = pensionScheme.QualifyingScheme,
                MemberReferenceNumber = sourceEmployee.PensionDetails.MemberNumber
            };

            // Comparing to true treats a missing fund (null) as not a teachers' pension.
            if (commonPensionFund?.IsATeachersPension == true)
            {
                pension.IsTeachersPension = true;
                pension.TeachersPensionDetails = TeachersPensionDetails.Populate(sourceEmployee);

                // A null member number gives a null length, and null < 7 is false, so it stays
                // null without a warning. " AB1234 " trims to 6 characters and is cleared with a
                // warning, while 7 or more characters are kept.
                if (pension.MemberReferenceNumber?.Trim().Length < 7)
                {
                    pension.MemberReferenceNumber = string.Empty;
                    audit.Add(
                        auditCompany,
                        $"Employee [{sourceEmployee.Code}] please check that the 'Member No' is correct in Employee Settings for Teachers' Pension [{pension}].".ReplaceProductNames(),
                        APIAuditLevel.Warning);
                }
            }

            // A fund number of 0 or below skips AVCs and contribution handling entirely; the start
            // date is still set.
            if (sourceEmployee.PensionDetails.PensionFundNo >= 1)
            {
                AddAVCIfNeeded(sourceEmployee, pension);

                if (commonPensionFund != null && !commonPensionFund.IsATeachersPension)       // coding as discovery file doesn't handle contributions.
                {
                    // Both calls branch on CanOverrideContributions in opposite ways, so for a
                    // given fund either rates are copied or mismatch warnings are raised, never
                    // both.
                    OverrideWorkgroupValuesIfWeCan(sourceEmployee, commonPensionFund, pension);
                    WarnIfAdditionalDeductionsIgnored(destinationEmployee, sourceEmployee, audit, auditCompany, commonPensionFund, pension);
                }
            }

            // The start date is set on every path, including teachers' pensions and fund number 0.
            SetStartDate(sourceEmployee, pension);

            return pension;
        }

        /// <summary>
        /// A zero AVC leaves both AVC fields null so they are omitted; any non-zero amount,
        /// negative included, is copied with its percentage flag.
        /// </summary>
        private static void AddAVCIfNeeded(CommonEmployee sourceEmployee, Pension pension)
        {
            if (sourceEmployee.PensionContributions.AdditionalVoluntaryContribution != 0)
            {
                pension.AdditionalVoluntaryContribution = sourceEmployee.PensionContributions.AdditionalVoluntaryContribution;
                pension.AvcIsPercentage = sourceEmployee.PensionContributions.AdditionalVoluntaryContributionIsPercentage;
            }
        }

        /// <summary>
        /// Takes the first date that is not MinValue, in this order: auto-enrolment, opt-in, join.
        /// If only opt-in and join are set, the opt-in date wins.
        /// </summary>
        private static void SetStartDate(CommonEmployee sourceEmployee, Pension pension)
        {
            if (sourceEmployee.PensionDetails.AutoEnrolmentDate.IsNotMinValue())
            {
                pension.StartDate = sourceEmployee.PensionDetails.AutoEnrolmentDate;
            }
            else if (sourceEmployee.PensionDetails.OptInDate.IsNotMinValue())
            {
                pension.StartDate = sourceEmployee.PensionDetails.OptInDate;
            }
            else if (sourceEmployee.PensionDetails.JoinDate.IsNotMinValue())
            {
                pension.StartDate = sourceEmployee.PensionDetails.JoinDate;
            }
            else
            {
                // The effective date is the fallback and is copied as it is, even when it is also
                // MinValue.
                pension.StartDate = sourceEmployee.PensionDetails.PensionEffectiveDate;
            }
        }

        /// <summary>
        /// Runs only for a non-teachers fund that cannot override contributions. Each of the
        /// employee and employer rates that differs from the worker group adds its own warning, so
        /// there are at most two. NI-saving fields are not compared here.
        /// </summary>
        private static void WarnIfAdditionalDeductionsIgnored(Employee destinationEmployee, CommonEmployee sourceEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany, CommonPensionFund commonPensionFund, Pension pension)
        {
            if (!commonPensionFund.CanOverrideContributions)
            {
                // WorkerGroup is read without a null check here, unlike in
                // OverrideWorkgroupValuesIfWeCan.
                if (sourceEmployee.PensionContributions.EmployeeContribution != pension.WorkerGroup.EmployeeContribution)
                {
                    audit.Add(
                        auditCompany,
                        $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Additonal Employee Pension Deduction are not supported in [NextGenName]".ReplaceProductNames(),
                        APIAuditLevel.Warning,
                        HelpCentreCategory.Pensions);
                }

                if (sourceEmployee.PensionContributions.EmployerContribution != pension.WorkerGroup.EmployerContribution)
                {
                    audit.Add(
                        auditCompany,
                        $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Additonal Employer Pension Deduction are not supported in [NextGenName]".ReplaceProductNames(),
                        APIAuditLevel.Warning,
                        HelpCentreCategory.Pensions);
                }
            }
        }

        private static void OverrideWorkgroupValuesIfWeCan(CommonEmployee sourceEmployee, CommonPensionFund commonPensionFund, Pension pension)
        {
            // Lifted comparison against a null WorkerGroup counts as a difference, so a missing
            // group leads to an override when the fund allows it. Only the four values are
            // compared; a change in a percentage flag alone does not trigger an override.
            if (sourceEmployee.PensionContributions.EmployeeContribution != pension.WorkerGroup?.EmployeeContribution ||
                sourceEmployee.PensionContributions.EmployerContribution != pension.WorkerGroup?.EmployerContribution ||
                sourceEmployee.PensionContributions.EmployerNISavings != pension.WorkerGroup?.EmployerContributionIncludesNiSaving ||
                sourceEmployee.PensionContributions.PercentageOfEmployersNISavingApplied != pension.WorkerGroup?.EmployerContributionNiSavingPercentage)
            {
                // When any value differs, all six fields are copied together with the flag, so the
                // overridden set stays consistent rather than mixing in worker-group values.
                if (commonPensionFund.CanOverrideContributions)
                {
                    pension.EmployeeContribution = sourceEmployee.PensionContributions.EmployeeContribution;
                    pension.EmployeeContributionIsPercentage = sourceEmployee.PensionContributions.EmployeeContributionIsPercentage;
                    pension.EmployerContribution = sourceEmployee.PensionContributions.EmployerContribution;
                    pension.EmployerContributionIsPercentage = sourceEmployee.PensionContributions.EmployerContributionIsPercentage;
                    pension.EmployerContributionIncludesNiSaving = sourceEmployee.PensionContributions.EmployerNISavings;
                    pension.EmployerContributionNiSavingPercentage = sourceEmployee.PensionContributions.PercentageOfEmployersNISavingApplied;
                    // This is the only place OverrideContributions is set; it marks the copied
                    // contribution fields above as replacing the worker group's values.
                    pension.OverrideContributions = true;
                }
            }
        }
    }
}
