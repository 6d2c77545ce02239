using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Employer-level tax registration details sent to the service; the StringLength limits are
    /// enforced only where validation is run on this object.
    /// </summary>
    public class HmrcDetails : IEquatable<HmrcDetails>, ICanReturnId
    {
        #region Properties

        /// <summary>
        /// Gets the unique ID of this item
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets or sets the 3-digit tax office number
        /// </summary>
        [JsonProperty("officeNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(3)]
        public string OfficeNumber { get; set; }

        /// <summary>
        /// Gets or sets the full 13-digit PAYE Reference
        /// </summary>
        [JsonProperty("payeReference", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(20)]
        public string PayeReference { get; set; }

        /// <summary>
        /// Gets or sets the Accounts Office Reference
        /// </summary>
        [JsonProperty("accountsOfficeReference", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(20)]
        public string AccountsOfficeReference { get; set; }

        /// <summary>
        /// Gets or sets the econ
        /// </summary>
        [JsonProperty("econ", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(20)]
        public string Econ { get; set; }

        /// <summary>
        /// Gets or sets the Utr
        /// </summary>
        [JsonProperty("utr", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(20)]
        public string Utr { get; set; }

        /// <summary>
        /// Gets or sets the CoTax
        /// </summary>
        [JsonProperty("coTax", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(20)]
        public string CoTax { get; set; }

        /// <summary>
        /// Gets or sets whether the Employment Allowance is enabled
        /// </summary>
        [JsonProperty("employmentAllowance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? EmploymentAllowance { get; set; }

        /// <summary>
        /// Gets or sets the maximum claim for the Employment Allowance
        /// </summary>
        [JsonProperty("employmentAllowanceMaxClaim", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmploymentAllowanceMaxClaim { get; set; }

        /// <summary>
        /// Gets or sets whether the Small Employers Relief is enabled
        /// </summary>
        [JsonProperty("smallEmployersRelief", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? SmallEmployersRelief { get; set; }

        /// <summary>
        /// Gets or sets whether the Apprenticeship Levy is enabled
        /// </summary>
        [JsonProperty("apprenticeshipLevy", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ApprenticeshipLevy { get; set; }

        /// <summary>
        /// Gets or sets the maximum allowance for the Apprenticeship Levy
        /// </summary>
        [JsonProperty("apprenticeshipLevyAllowance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ApprenticeshipLevyAllowance { get; set; }

        /// <summary>
        /// Gets or sets whether this Account is subject to quarterly iXBRL Payment Schedule submissions
        /// </summary>
        [JsonProperty("quarterlyPaymentSchedule", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? QuarterlyPaymentSchedule { get; set; }

        /// <summary>
        /// Apply the Employment Allowance as a separate item on each monthly Payment Schedule
        /// </summary>
        [JsonProperty("includeEmploymentAllowanceOnMonthlyJournal", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IncludeEmploymentAllowanceOnMonthlyJournal { get; set; }

		/// <summary>
		/// Gets or sets whether to carry over the total unpaid liabilities surplus to the next tax month.
		/// </summary>
		[JsonProperty("carryForwardUnpaidLiabilities", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool? CarryForwardUnpaidLiabilities { get; set; }
        #endregion

        /// <summary>
        /// Id, QuarterlyPaymentSchedule, IncludeEmploymentAllowanceOnMonthlyJournal and
        /// CarryForwardUnpaidLiabilities are not compared, so objects that differ only in these
        /// still count as equal.
        /// </summary>
        public bool Equals(HmrcDetails details)
        {
            return details != null
                && this.OfficeNumber == details.OfficeNumber
                && this.PayeReference == details.PayeReference
                && this.AccountsOfficeReference == details.AccountsOfficeReference
                && this.Econ == details.Econ
                && this.Utr == details.Utr
                && this.CoTax == details.CoTax
                && this.EmploymentAllowance == details.EmploymentAllowance
                && this.EmploymentAllowanceMaxClaim == details.EmploymentAllowanceMaxClaim
                && this.SmallEmployersRelief == details.SmallEmployersRelief
                && this.ApprenticeshipLevy == details.ApprenticeshipLevy
                && this.ApprenticeshipLevyAllowance == details.ApprenticeshipLevyAllowance;
        }

        /// <summary>
        /// Econ, IncludeEmploymentAllowanceOnMonthlyJournal and CarryForwardUnpaidLiabilities are
        /// not mapped; they stay null and are omitted from the JSON, so the service keeps its own
        /// values for them.
        /// </summary>
        public static HmrcDetails Populate(CommonCompany commonCompany)
        {
            // Strings are copied without trimming or length checks; a PAYE reference longer than
            // 20 characters passes through here unchanged.
            return new HmrcDetails
            {
                OfficeNumber = commonCompany.TaxDistrictNo,
                PayeReference = commonCompany.TaxEmployerRef,
                EmploymentAllowance = commonCompany.EmploymentAllowance,
                EmploymentAllowanceMaxClaim = commonCompany.MaxEmploymentAllowance,
                ApprenticeshipLevy = commonCompany.ApprenticeshipLevyEnabled,
                ApprenticeshipLevyAllowance = commonCompany.MaxApprenticeshipLevy,
                AccountsOfficeReference = commonCompany.TaxAccountNo,
                Utr = commonCompany.SAUTR,
                CoTax = commonCompany.CoTaxRef,
                SmallEmployersRelief = commonCompany.SmallEmployerRelief,
                QuarterlyPaymentSchedule = commonCompany.QuarterlyReturns,
            };
        }
    }
}
