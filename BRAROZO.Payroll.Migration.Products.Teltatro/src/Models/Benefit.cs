/*
 * A payroll benefit record that is serialised to JSON and sent to or read from a REST API under an
 * employee of an employer. It is built by one of two Populate factories. One takes a car and its
 * allocation. The other takes a general source benefit, converts its enums, and logs warnings for
 * cases that need manual follow-up. Its endpoint paths are built from the Id of Parent and the Id
 * of Parent's own parent, so Parent must be set before any endpoint property is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.Products.Teltatro.Models;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class Benefit : BaseModel,  IRestable, IEquatable<Benefit>, ICanReturnId
    {
        [JsonProperty("taxYear", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public TaxYear? TaxYear { get; set; }

        [JsonProperty("type", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public BenefitType? Type { get; set; }

        [JsonProperty("declarationType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.BenefitDeclarationType? DeclarationType { get; set; }

        [JsonProperty("description", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(120)]
        public string Description { get; set; }

        /// <summary>
        /// DisallowNull together with Ignore means a null value is left out when writing JSON, but
        /// an explicit null in incoming JSON causes a deserialisation error; the same pairing is
        /// used for every numeric, bool, nested and id field.
        /// </summary>
        [JsonProperty("value", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Value { get; set; }

        [JsonProperty("employeeContribution", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeeContribution { get; set; }

        [JsonProperty("cashEquivalent", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CashEquivalent { get; set; }

        [JsonProperty("assetType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.BenefitDetailsAssetType? AssetType { get; set; }

        [JsonProperty("useOfAssetType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.BenefitDetailsUseOfAssetType? UseOfAssetType { get; set; }

        [JsonProperty("class1AType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.BenefitDetailsClass1AType? Class1AType { get; set; }

        [JsonProperty("nonClass1AType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.BenefitDetailsNonClass1AType? NonClass1AType { get; set; }

        [JsonProperty("paymentType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.BenefitDetailsPaymentType? PaymentType { get; set; }

        [JsonProperty("tradingOrganisation", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? TradingOrganisation { get; set; }

        [JsonProperty("cashEquivalentFuel", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CashEquivalentFuel { get; set; }

        [JsonProperty("loan", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public BenefitDetailsLoan Loan { get; set; }

        [JsonProperty("car", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public BenefitDetailsCar Car { get; set; }

        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty("openingBalance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? OpeningBalance { get; set; }

        [JsonIgnore]
        public string URL
        {
            // The string is built on each read, so Parent and Parent.Parent must both be non-null
            // at that point or a NullReferenceException is thrown.
            get { return "employers/" + Parent.Parent.Id + "/employees/" + Parent.Id + "/"; }
        }

        [JsonIgnore]
        public string PostAPIEndPoint
        {
            get { return URL + "benefits"; }
        }
        /// <summary>
        /// Because Obsolete has error set to true, any code that references this property fails to
        /// compile, and the getter throws if it is reached by reflection.
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint
        {
            get { throw new NotImplementedException(); }
        }

        [JsonIgnore]
        public string GetAPIEndPoint
        {
            // When Id is null, the concatenation adds an empty string, so the path ends in
            // "benefits/" with no id after it.
            get { return URL + "benefits/" + Id; }
        }

        [JsonIgnore]
        public string GetAllAPIEndPoint
        {
            get { return URL + "benefits"; }
        }
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Nullable fields compare with lifted equality: two nulls are equal, and a null never
        /// equals a value. Loan and Car go through the default comparer, which handles null on
        /// either side. Parent and OpeningBalance are not part of the comparison.
        /// </summary>
        public bool Equals(Benefit benefit)
        {
            if (benefit == null) return false;
            return TaxYear == benefit.TaxYear
                && Type == benefit.Type
                && DeclarationType == benefit.DeclarationType
                && Description == benefit.Description
                && Value == benefit.Value
                && EmployeeContribution == benefit.EmployeeContribution
                && CashEquivalent == benefit.CashEquivalent
                && AssetType == benefit.AssetType
                && UseOfAssetType == benefit.UseOfAssetType
                && Class1AType == benefit.Class1AType
                && NonClass1AType == benefit.NonClass1AType
                && PaymentType == benefit.PaymentType
                && TradingOrganisation == benefit.TradingOrganisation
                && CashEquivalentFuel == benefit.CashEquivalentFuel
                && EqualityComparer<BenefitDetailsLoan>.Default.Equals(this.Loan, benefit.Loan)
                && EqualityComparer<BenefitDetailsCar>.Default.Equals(Car, benefit.Car)
                && Id == benefit.Id;
        }

		/// <summary>
		/// Builds a car benefit with Type fixed to Car and the opening balance taken from the
		/// allocation's Paid amount. The two audit parameters are not used in this overload, so
		/// unlike the other overload it logs nothing.
		/// </summary>
		public static Benefit Populate(
			CommonCar car,
			CommonCarAllocation carAllocation,
            Employee parent,
			int taxYear,
            IAPIAuditUpgrade audit,
            IAPIAuditCompany auditCompany
        )
		{
			// TaxYear comes from converting the plain integer year argument, not from the car or
			// allocation.
			return new Benefit
			{
                Parent = parent,
                TaxYear = taxYear.ToTaxYear(),
				Type = BenefitType.Car,
				DeclarationType = carAllocation.BenefitDeclarationType.ToBenefitDeclarationType(),
				Description = car.Description,
                Car = BenefitDetailsCar.Populate(car, carAllocation),
				OpeningBalance = carAllocation.Paid
			};
		}

		/// <summary>
		/// Maps each field of the source benefit one to one, converting enum-like values through
		/// extension methods. After that, it applies two checks in order that may log warnings and
		/// may change DeclarationType.
		/// </summary>
		public static Benefit Populate(
            CommonEmployeeBenefit commonBenefit,
            Employee parent,
            IAPIAuditUpgrade audit,
            IAPIAuditCompany auditCompany
        )
		{
            var benefit = new Benefit
			{
				Parent = parent,
                TaxYear = commonBenefit.TaxYear.ToTaxYear(),
                Type = commonBenefit.P11dCategory.ToBenefitType(),
				DeclarationType = commonBenefit.DeclarationType.ToBenefitDeclarationType(),
				Description = commonBenefit.Description,
				EmployeeContribution = commonBenefit.EmployeeContribution,
				Value = commonBenefit.Value,
				AssetType = commonBenefit.AssetType.ToBenefitDetailsAssetType(),
				CashEquivalentFuel = commonBenefit.CashEquivalentFuel,
				Class1AType = commonBenefit.Class1AType.ToBenefitDetailsClass1AType(),
				NonClass1AType = commonBenefit.NonClass1AType.ToBenefitDetailsNonClass1AType(),
				PaymentType = commonBenefit.PaymentType.ToBenefitDetailsPaymentType(),
				TradingOrganisation = commonBenefit.TradingOrganisation,
				UseOfAssetType = commonBenefit.UseOfAssetType.ToBenefitDetailsUseOfAssetType(),
				OpeningBalance = commonBenefit.OpeningBalance
			};

            // The check uses the converted Type, so a source category that converts to something
            // other than Loan gets no warning here.
            if (benefit.Type == BenefitType.Loan)
            {
                // Method calls bind tighter than +, so ReplaceProductNames runs only on the
                // interpolated part of the message, and the payroll-code prefix is joined on
                // afterwards.
                string auditMessage = "Employee [" + parent.EmploymentDetails.PayrollCode + "] " + $"Benefit [{benefit.Description}] has been added. Manual changes are required in [NextGenName] due to how Loans are managed. Please see upgrade guide for more information.".ReplaceProductNames();
                audit.Add(auditCompany, auditMessage, APIAuditLevel.Warning, HelpCentreCategory.Benefits);
            }

            var benefitType = benefit.Type;
            // The reclassification is independent of the loan warning above. For example, a Loan
            // declared as Paye logs two warnings: first the loan warning, then this one, with
            // DeclarationType ending as P11D. An Accommodation declared as Paye logs only this
            // one. A null converted declaration type never matches, so it stays null.
            if ((benefitType == BenefitType.Loan || benefitType == BenefitType.Accommodation) && benefit.DeclarationType == Enums.BenefitDeclarationType.Paye)
            {
                benefit.DeclarationType = Enums.BenefitDeclarationType.P11D;
                // Here the parentheses make ReplaceProductNames apply to the whole message,
                // including the payroll-code prefix.
                string auditMessage = ("Employee [" + parent.EmploymentDetails.PayrollCode + $"] Benefit [{benefit.Description}] has been set to P11d due to requirements in [NextGenName]. Please see upgrade guide for more information.").ReplaceProductNames();
                audit.Add(auditCompany, auditMessage, APIAuditLevel.Warning, HelpCentreCategory.Benefits);
            }

            return benefit;
        }
	}
}
