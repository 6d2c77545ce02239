/*
 * WorkerGroup models a pension worker group for JSON exchange, and Populate builds one from a
 * CommonPensionFund plus a group name. Populate takes one of three paths: teachers' pension, LGPS,
 * or a general scheme that copies contribution amounts, thresholds and grouping references. The
 * teachers' path can also substitute placeholder codes and log an audit warning. Equality is
 * selective: contribution amounts are skipped under StatutoryMinimum, limits are skipped unless
 * CustomThreshold is true, and any nullable field this instance leaves unset is skipped.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Implements IEquatable so lists of groups can be matched by content rather than by Id; Id and
    /// WorkerGroupId play no part in Equals or GetHashCode.
    /// </summary>
    public class WorkerGroup : BaseModel, IEquatable<WorkerGroup>, ICanReturnId
    {
        /// <summary>
        /// DisallowNull lets the JSON omit "id" but rejects an explicit null, and
        /// NullValueHandling.Ignore leaves it out of the output while it is null.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Required.Always makes deserialisation fail if "name" is missing or null, and the
        /// annotations further limit it to 1 to 150 characters when validated.
        /// </summary>
        [JsonProperty("name", Required = Required.Always), Required, StringLength(150, MinimumLength = 1)]
        public string Name { get; set; }

        /// <summary>
        /// Required.Default lets the field be absent or null, and the value is read through
        /// TolerantEnumConverter rather than the default enum handling.
        /// </summary>
        [JsonProperty("contributionLevelType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public PensionContributionLevelType? ContributionLevelType { get; set; }

        [JsonProperty("employeeContribution", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeeContribution { get; set; }

        [JsonProperty("employeeContributionIsPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? EmployeeContributionIsPercentage { get; set; }

        [JsonProperty("employerContribution", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployerContribution { get; set; }

        [JsonProperty("employerContributionIsPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? EmployerContributionIsPercentage { get; set; }

        [JsonProperty("employerContributionTopUpPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployerContributionTopUpPercentage { get; set; }

        [JsonProperty("customThreshold", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? CustomThreshold { get; set; }

        [JsonProperty("lowerLimit", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? LowerLimit { get; set; }

        [JsonProperty("upperLimit", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? UpperLimit { get; set; }

        [JsonProperty("papdisGroup", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(40)]
        public string PapdisGroup { get; set; }

        [JsonProperty("papdisSubGroup", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(40)]
        public string PapdisSubGroup { get; set; }

        [JsonProperty("localAuthorityNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(3)]
        public string LocalAuthorityNumber { get; set; }

        [JsonProperty("schoolEmployerType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(4)]
        public string SchoolEmployerType { get; set; }

        [JsonProperty("workerGroupId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? WorkerGroupId { get; set; }

        /// <summary>
        /// Non-nullable, so it is always written, as false when never set; only the general path in
        /// Populate assigns it.
        /// </summary>
        [JsonProperty("employerContributionIncludesNiSaving", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool EmployerContributionIncludesNiSaving { get; set; }

        /// <summary>
        /// Non-nullable like the flag above, so it is written as 0 unless the general path copies a
        /// percentage in.
        /// </summary>
        [JsonProperty("employerContributionNiSavingPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal EmployerContributionNiSavingPercentage { get; set; }

        /// <summary>
        /// The pattern accepts exactly three digits or an empty string, so "012" passes validation
        /// while "12" or "A12" fails.
        /// </summary>
        [JsonProperty("matIdentifier", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(3), RegularExpression("^(\\d{3}|)$")]
        public string MatIdentifier { get; set; }

        /// <summary>
        /// Same rule with four digits: "0042" passes, an empty string passes, "42" fails.
        /// </summary>
        [JsonProperty("matUniqueNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(4), RegularExpression("^(\\d{4}|)$")]
        public string MatUniqueNumber { get; set; }

        [JsonProperty("employerReference", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string EmployerReference { get; set; }

        /// <summary>
        /// The type is qualified with Enums because the property shares its name with the enum.
        /// </summary>
        [JsonProperty("lgpsFund", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.LgpsFund? LgpsFund { get; set; }

        [JsonProperty("assumedPensionablePay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.AssumedPensionablePay? AssumedPensionablePay { get; set; }

        /// <summary>
        /// A null or a non-WorkerGroup object becomes null through the "as" cast, and the typed
        /// overload then returns false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as WorkerGroup);

        /// <summary>
        /// The optional checks depend only on this instance's values, so the result can change if
        /// the two sides are swapped.
        /// </summary>
        public bool Equals(WorkerGroup other)
        {
            // For example, if this group has ContributionLevelType StatutoryMinimum and
            // EmployeeContribution 5 while the other has 3, the contribution check is skipped and
            // they still match. If this group has no ContributionLevelType, any type on the other
            // side matches. Limits are compared only when this group's CustomThreshold is true.
            // String fields use ordinal ==, so null matches null but not an empty string.
            return (other != null) &&
                   Name == other.Name &&
                   (!ContributionLevelType.HasValue || EqualityComparer<PensionContributionLevelType?>.Default.Equals(ContributionLevelType, other.ContributionLevelType)) &&
                   ((!EmployeeContribution.HasValue || ContributionLevelType == PensionContributionLevelType.StatutoryMinimum) || EqualityComparer<decimal?>.Default.Equals(EmployeeContribution, other.EmployeeContribution)) &&
                   ((!EmployeeContributionIsPercentage.HasValue || ContributionLevelType == PensionContributionLevelType.StatutoryMinimum) || EqualityComparer<bool?>.Default.Equals(EmployeeContributionIsPercentage, other.EmployeeContributionIsPercentage)) &&
                   ((!EmployerContribution.HasValue || ContributionLevelType == PensionContributionLevelType.StatutoryMinimum) || EqualityComparer<decimal?>.Default.Equals(EmployerContribution, other.EmployerContribution)) &&
                   ((!EmployerContributionIsPercentage.HasValue || ContributionLevelType == PensionContributionLevelType.StatutoryMinimum) || EqualityComparer<bool?>.Default.Equals(EmployerContributionIsPercentage, other.EmployerContributionIsPercentage)) &&
                   ((!EmployerContributionTopUpPercentage.HasValue || ContributionLevelType == PensionContributionLevelType.StatutoryMinimum) || EqualityComparer<decimal?>.Default.Equals(EmployerContributionTopUpPercentage, other.EmployerContributionTopUpPercentage)) &&
                   (!CustomThreshold.HasValue || EqualityComparer<bool?>.Default.Equals(CustomThreshold, other.CustomThreshold)) &&
                   ((!LowerLimit.HasValue || CustomThreshold != true) || EqualityComparer<decimal?>.Default.Equals(LowerLimit, other.LowerLimit)) &&
                   ((!UpperLimit.HasValue || CustomThreshold != true) || EqualityComparer<decimal?>.Default.Equals(UpperLimit, other.UpperLimit)) &&
                   PapdisGroup == other.PapdisGroup &&
                   PapdisSubGroup == other.PapdisSubGroup &&
                   LocalAuthorityNumber == other.LocalAuthorityNumber &&
                   SchoolEmployerType == other.SchoolEmployerType;
        }

        /// <summary>
        /// Starts from a fixed seed and folds each field in by multiplying by a constant and adding
        /// the field's hash; under the default unchecked arithmetic the products wrap on overflow
        /// instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1456344746;
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Name);
            // Nullable fields without a value are skipped entirely rather than mixed in as a zero
            // step, so an unset field and a missing one give the same hash.
            if (ContributionLevelType.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<PensionContributionLevelType?>.Default.GetHashCode(ContributionLevelType);
            }
            if (EmployeeContribution.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<decimal?>.Default.GetHashCode(EmployeeContribution);
            }
            if (EmployeeContributionIsPercentage.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<bool?>.Default.GetHashCode(EmployeeContributionIsPercentage);
            }
            if (EmployerContribution.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<decimal?>.Default.GetHashCode(EmployerContribution);
            }
            if (EmployerContributionIsPercentage.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<bool?>.Default.GetHashCode(EmployerContributionIsPercentage);
            }
            if (EmployerContributionTopUpPercentage.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<decimal?>.Default.GetHashCode(EmployerContributionTopUpPercentage);
            }
            if (CustomThreshold.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<bool?>.Default.GetHashCode(CustomThreshold);
            }
            if (LowerLimit.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<decimal?>.Default.GetHashCode(LowerLimit);
            }
            if (UpperLimit.HasValue)
            {
                hashCode = (hashCode * -1521134295) + EqualityComparer<decimal?>.Default.GetHashCode(UpperLimit);
            }
            // The string fields are always folded in; the default comparer gives a null string a
            // hash of 0 rather than throwing.
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(PapdisGroup);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(PapdisSubGroup);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(LocalAuthorityNumber);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(SchoolEmployerType);
            return hashCode;
        }

        /// <summary>
        /// A null, empty or whitespace-only group name becomes "Default Group", e.g. "  " yields
        /// "Default Group". The teachers' check comes first, so a fund flagged both as teachers'
        /// and LGPS takes the teachers' path.
        /// </summary>
        public static WorkerGroup Populate(CommonPensionFund commonPensionFund, string pensionGroupName, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            var workerGroup = new WorkerGroup
            {
                Name = string.IsNullOrWhiteSpace(pensionGroupName) ? "Default Group" : pensionGroupName
            };

            if (commonPensionFund.IsATeachersPension)
            {
                PopulateTeachersPensionInformation(commonPensionFund, audit, auditCompany, workerGroup);
            }
            else if (commonPensionFund.IsALgpsPension)
            {
                PopulateLgpsInformation(commonPensionFund, workerGroup);
            }
            else
            {
                // Each side picks the percentage or the fixed value by its own flag, e.g.
                // EmployeesIsPercentage true with DefaultEmployeesPercentage 5 gives
                // EmployeeContribution 5 and EmployeeContributionIsPercentage true.
                workerGroup.EmployeeContributionIsPercentage = commonPensionFund.EmployeesIsPercentage;
                workerGroup.EmployeeContribution = commonPensionFund.EmployeesIsPercentage ? commonPensionFund.DefaultEmployeesPercentage : commonPensionFund.DefaultEmployeesValue;

                workerGroup.EmployerContributionIsPercentage = commonPensionFund.EmployersIsPercentage;
                workerGroup.EmployerContribution = commonPensionFund.EmployersIsPercentage ? commonPensionFund.DefaultEmployersPercentage : commonPensionFund.DefaultEmployersValue;

                // Limits start at 0 and CustomThreshold is the inverse of UseAELimits; with
                // UseAELimits true, CustomThreshold is false and both limits stay 0, which Equals
                // then ignores.
                workerGroup.LowerLimit = 0m;
                workerGroup.UpperLimit = 0m;
                workerGroup.CustomThreshold = !commonPensionFund.UseAELimits;
                workerGroup.PapdisGroup = commonPensionFund.FundUniqueId;
                workerGroup.PapdisSubGroup = commonPensionFund.PensionRef2;
                // The NI saving settings are copied only on this general path; teachers' and LGPS
                // groups keep false and 0.
                workerGroup.EmployerContributionIncludesNiSaving = commonPensionFund.EmployersNISavingApplies;
                workerGroup.EmployerContributionNiSavingPercentage = commonPensionFund.PercentageOfEmployersNISavingApplied;

                // With UseAELimits false, the fund's custom thresholds replace the zero defaults,
                // e.g. lower 520 and upper 50000 are copied as they are.
                if (!commonPensionFund.UseAELimits)
                {
                    workerGroup.LowerLimit = commonPensionFund.CustomLowerThreshold;
                    workerGroup.UpperLimit = commonPensionFund.CustomUpperThreshold;
                }
            }

            return workerGroup;
        }

        /// <summary>
        /// Sets only the LGPS level type, employer reference and the two converted enum values;
        /// contribution amounts, thresholds and PAPDIS fields stay null.
        /// </summary>
        private static void PopulateLgpsInformation(CommonPensionFund commonPensionFund, WorkerGroup workerGroup)
        {
            workerGroup.ContributionLevelType = PensionContributionLevelType.LgpsEnglandAndWales;
            workerGroup.EmployerReference = commonPensionFund.LgpsEmployerReference;
            workerGroup.AssumedPensionablePay = commonPensionFund.AssumedPensionablePay.ToAssumedPensionablePay();
            workerGroup.LgpsFund = commonPensionFund.LgpsFund.ToLgpsFund();
        }

        /// <summary>
        /// Copies the teachers' identifiers unchanged, then swaps in placeholder codes for a local
        /// authority number or employer type that is too short and records an audit warning.
        /// </summary>
        private static void PopulateTeachersPensionInformation(CommonPensionFund commonPensionFund, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany, WorkerGroup workerGroup)
        {
            workerGroup.ContributionLevelType = PensionContributionLevelType.TeachersPensionEnglandAndWales;
            workerGroup.MatIdentifier = commonPensionFund.MatIdentifier;
            workerGroup.MatUniqueNumber = commonPensionFund.MatUniqueNumber;
            workerGroup.LocalAuthorityNumber = commonPensionFund.LocalAuthorityNumber;
            workerGroup.SchoolEmployerType = commonPensionFund.SchoolEmployerType;

            // Null codes count as missing, because the lifted comparison of a null length with 3
            // is false. The trim applies only to the check, so " 12 " counts as missing (2
            // characters) while the stored value keeps its spaces.
            var hasLocalAuthorityNumber = workerGroup.LocalAuthorityNumber?.Trim().Length >= 3;
            var hasSchoolEmployerType = workerGroup.SchoolEmployerType?.Trim().Length >= 4;
            // A single warning covers either or both substitutions, so a fund missing both codes
            // logs one message.
            if (!hasLocalAuthorityNumber || !hasSchoolEmployerType)
            {
                if (!hasLocalAuthorityNumber)
                {
                    // The placeholder fits the three-character StringLength limit on
                    // LocalAuthorityNumber.
                    workerGroup.LocalAuthorityNumber = "111";
                }
                if (!hasSchoolEmployerType)
                {
                    // The placeholder fits the four-character StringLength limit on
                    // SchoolEmployerType.
                    workerGroup.SchoolEmployerType = "1111";
                }

                // The fund is cast to CommonData to reach its Name for the message, and the text
                // passes through ReplaceProductNames before it is logged at Warning level against
                // the given company.
                audit.Add(auditCompany, $"Please check that the 'Local Authority No' and 'School/Employer Type No' are correct for Teachers' Pension [{((CommonData)commonPensionFund).Name}] worker group [{workerGroup.Name}].".ReplaceProductNames(), APIAuditLevel.Warning, null);
            }
        }
    }
}
