using BRAROZO.Payroll.Migration.CommonAPI;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Describes an employee's payroll opening balances
    /// </summary>
    public class OpeningBalances : BaseModel, IEquatable<OpeningBalances>, IRestable
    {
        #region Constructor

        /// <summary>
        /// Defaults to a returning employee, so a freshly built instance asks the service to carry
        /// the tax code forward unless told otherwise.
        /// </summary>
        public OpeningBalances()
        {
            NotNewStarter = true;
        }

        #endregion

        /// <summary>
        /// The tax year that the opening balances apply to.
        /// </summary>
        [JsonProperty("taxYear", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public TaxYear? TaxYear { get; set; }
        /// <summary>
        /// Indicates if the employee worked for you last tax year. If true, we request their tax code and cumulative tax at the start of the next tax year.
        /// </summary>
        [JsonProperty("notNewStarter", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? NotNewStarter { get; set; }
        /// <summary>
        /// The gross taxable pay paid to the employee by their previous employer in the same year
        /// </summary>
        [JsonProperty("previousEmployerGross", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? PreviousEmployerGross { get; set; }
        /// <summary>
        /// The tax paid by the employee's previous employer in the same year
        /// </summary>
        [JsonProperty("previousEmployerTax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? PreviousEmployerTax { get; set; }
        /// <summary>
        /// The gross taxable pay paid by the current employer in the respective tax year
        /// </summary>
        [JsonProperty("currentEmployerGross", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CurrentEmployerGross { get; set; }
        /// <summary>
        /// The tax paid by the current employer in the respective tax year
        /// </summary>
        [JsonProperty("currentEmployerTax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CurrentEmployerTax { get; set; }
        /// <summary>
        /// The total amount that has been paid to the employee so far this year
        /// </summary>
        [JsonProperty("currentEmployerNet", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CurrentEmployerNet { get; set; }
        /// <summary>
        /// Total amount of student loan deducted from this employee so far this year
        /// </summary>
        [JsonProperty("studentLoanDeductions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? StudentLoanDeductions { get; set; }
        /// <summary>
        /// Total amount of Postgrad Loan deducted from this employee so far this year
        /// </summary>
        [JsonProperty("postgradLoanDeductions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? PostgradLoanDeductions { get; set; }
        /// <summary>
        /// The total employee pension contributions that this employee has already paid thats paid pre-tax
        /// </summary>
        [JsonProperty("empeePenContribnsPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmpeePenContribnsPaid { get; set; }
        /// <summary>
        /// The total employee pension contributions that this employee has already paid thats paid post-tax
        /// </summary>
        [JsonProperty("empeePenContribnsNotPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmpeePenContribnsNotPaid { get; set; }
        /// <summary>
        /// Total Statutory Maternity Pay (SMP) paid to this employee so far this year
        /// </summary>
        [JsonProperty("smp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Smp { get; set; }
        /// <summary>
        /// Total Statutory Paternity Pay (SPP) paid to this employee so far this year
        /// </summary>
        [JsonProperty("spp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Spp { get; set; }
        /// <summary>
        /// Total Statutory Adoption Pay (SAP) paid to this employee so far this year
        /// </summary>
        [JsonProperty("sap", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Sap { get; set; }
        /// <summary>
        /// Total Shared Parental Pay (ShPP) paid to this employee so far this year
        /// </summary>
        [JsonProperty("shpp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Shpp { get; set; }
        /// <summary>
        /// Total Statutory Parental Bereavement pay (SPBP) paid to this employee so far this year
        /// </summary>
        [JsonProperty("spbp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Spbp { get; set; }
        /// <summary>
        /// Total Statutory Neonatal Care Pay (SNCP) paid to this employee so far this year
        /// </summary>
        [JsonProperty("sncp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Sncp { get; set; }
        /// <summary>
        /// Total Class 1A NI due in respect to benefits calculated & paid to HMRC via Real Time
        /// </summary>
        [JsonProperty("realTimeClass1ANi", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? RealTimeClass1ANi { get; set; }
        /// <summary>
        /// Total termination payments relevant to this tax year
        /// </summary>
        [JsonProperty("terminationPayments", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TerminationPayments { get; set; }
        /// <summary>
        /// Total business mileage travelled by employee this year, need to populate if employee is being paid for business mileage
        /// </summary>
        [JsonProperty("mapsMiles", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? MapsMiles { get; set; }

        /// <summary>
        /// Total value of benefits to be taxed through payroll paid to this employee so far this year
        /// </summary>
        [JsonProperty("benefitsTaxedViaPayroll", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? BenefitsTaxedViaPayroll { get; set; }

        /// <summary>
        /// A collection of NIC details from previous employers
        /// Only required if the employee has previously worked for another employer this year (i.e. if
        /// <see cref="NotNewStarter"/> is set) and they have earned enough to require NIC deductions.
        /// </summary>
        [JsonProperty("nicSummaries", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<NicSummary> NicSummaries { get; set; }

        /// <summary>
        /// No summary is given for this property, and Populate never sets it, so it is normally
        /// omitted from the JSON.
        /// </summary>
        [JsonProperty("employee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item Employee { get; set; }

        #region Interface Implementation

        /// <summary>
        /// The URL part specific to this model.  Remember to include the trailing slash
        /// </summary>
        [JsonIgnore]
        public string URL
        {
            get
            {
                // Parent is the employee and Parent.Parent its employer, so both must be set
                // before this is read, or it throws. For example, employer 12 and employee 34 give
                // "employers/12/employees/34/". The trailing slash lets endpoint names be appended
                // directly.
                return "employers/" + Parent.Parent.Id + "/employees/" + Parent.Id + "/";
            }

        }

        /// <summary>
        /// The url for this model to POST data
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PostAPIEndPoint => throw new NotImplementedException();

        /// <summary>
        /// The url for this model to UPDATE data
        /// </summary>
        [JsonIgnore]
        public string PutAPIEndPoint => ((IRestable)this).URL + "openingbalances";

        /// <summary>
        /// The url for this model to GET data
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint => ((IRestable)this).URL + "openingbalances";

        /// <summary>
        /// The url for this model to a GetAll request
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint => throw new NotImplementedException();

        /// <summary>
        /// The url for this model to DELETE data
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint => throw new NotImplementedException();

        #endregion

        #region Interface: IEquatable

        /// <summary>
        /// Returns if the objects are equal
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(OpeningBalances other)
        {
            // A null argument is never equal. A reference to the same instance passes every field
            // check and returns true.
            if (other == null)
                return false;

            #region fields

            // Equality is one-sided: a field that is null on this instance is skipped, so an
            // instance with only some fields set equals any other instance that matches on those
            // fields. Swapping the operands can therefore give a different result.
            if (TaxYear != null && !EqualityComparer<TaxYear?>.Default.Equals(TaxYear, other.TaxYear))
                return false;

            if (NotNewStarter != null && !EqualityComparer<bool?>.Default.Equals(NotNewStarter, other.NotNewStarter))
                return false;

            if (PreviousEmployerGross != null && !EqualityComparer<decimal?>.Default.Equals(PreviousEmployerGross, other.PreviousEmployerGross))
                return false;

            if (PreviousEmployerTax != null && !EqualityComparer<decimal?>.Default.Equals(PreviousEmployerTax, other.PreviousEmployerTax))
                return false;

            if (CurrentEmployerGross != null && !EqualityComparer<decimal?>.Default.Equals(CurrentEmployerGross, other.CurrentEmployerGross))
                return false;

            if (CurrentEmployerTax != null && !EqualityComparer<decimal?>.Default.Equals(CurrentEmployerTax, other.CurrentEmployerTax))
                return false;

            if (CurrentEmployerNet != null && !EqualityComparer<decimal?>.Default.Equals(CurrentEmployerNet, other.CurrentEmployerNet))
                return false;

            if (StudentLoanDeductions != null && !EqualityComparer<decimal?>.Default.Equals(StudentLoanDeductions, other.StudentLoanDeductions))
                return false;

            if (PostgradLoanDeductions != null && !EqualityComparer<decimal?>.Default.Equals(PostgradLoanDeductions, other.PostgradLoanDeductions))
                return false;

            if (EmpeePenContribnsPaid != null && !EqualityComparer<decimal?>.Default.Equals(EmpeePenContribnsPaid, other.EmpeePenContribnsPaid))
                return false;

            if (EmpeePenContribnsNotPaid != null && !EqualityComparer<decimal?>.Default.Equals(EmpeePenContribnsNotPaid, other.EmpeePenContribnsNotPaid))
                return false;

            if (Smp != null && !EqualityComparer<decimal?>.Default.Equals(Smp, other.Smp))
                return false;

            if (Spp != null && !EqualityComparer<decimal?>.Default.Equals(Spp, other.Spp))
                return false;

            if (Sap != null && !EqualityComparer<decimal?>.Default.Equals(Sap, other.Sap))
                return false;

            if (Shpp != null && !EqualityComparer<decimal?>.Default.Equals(Shpp, other.Shpp))
                return false;

            if (Spbp != null && !EqualityComparer<decimal?>.Default.Equals(Spbp, other.Spbp))
                return false;

            if (RealTimeClass1ANi != null && !EqualityComparer<decimal?>.Default.Equals(RealTimeClass1ANi, other.RealTimeClass1ANi))
                return false;

            if (TerminationPayments != null && !EqualityComparer<decimal?>.Default.Equals(TerminationPayments, other.TerminationPayments))
                return false;

            // BenefitsTaxedViaPayroll, Sncp and Employee are not compared, so two instances that
            // differ only in those still count as equal.
            if (MapsMiles != null && !EqualityComparer<int?>.Default.Equals(MapsMiles, other.MapsMiles))
                return false;

            // The collections are compared by reference through the default comparer, not item by
            // item. Two separately built lists holding the same summaries are unequal.
            if (NicSummaries != null && !EqualityComparer<ICollection<NicSummary>>.Default.Equals(NicSummaries, other.NicSummaries))
                return false;

            #endregion

            // Reaching here means every non-null field on this instance matched the other.
            return true;
        }

        #endregion

        /// <summary>
        /// Convert the given item into a new OpeningBalances object
        /// </summary>
        public static OpeningBalances Populate(CommonEmployee commonEmployee, Employee parent, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // NotNewStarter is always true for migrated employees, because their figures come from
            // an existing payroll. TaxYear, MapsMiles and Employee are left unset, so they are
            // omitted when serialised with null handling set to ignore.
            OpeningBalances ob = new OpeningBalances
            {
                Parent = parent,
                NotNewStarter = true,
                CurrentEmployerGross = commonEmployee.YearToDateValues.CurrentEmploymentTaxableGross,
                CurrentEmployerNet = commonEmployee.YearToDateValues.NetPay,
                CurrentEmployerTax = commonEmployee.YearToDateValues.CurrentEmploymentTaxPaid,
                PostgradLoanDeductions = commonEmployee.YearToDateValues.PostgraduateLoan,
                PreviousEmployerGross = commonEmployee.PreviousEmploymentGrossTaxable,
                PreviousEmployerTax = commonEmployee.PreviousEmploymentTaxPaid,
                RealTimeClass1ANi = commonEmployee.YearToDateValues.Class1A,
                StudentLoanDeductions = commonEmployee.YearToDateValues.StudentLoan,
                TerminationPayments = commonEmployee.YearToDateValues.TotalTermination,
                Sap = commonEmployee.YearToDateValues.SAP,
                Shpp = commonEmployee.YearToDateValues.ShPP,
                Smp = commonEmployee.YearToDateValues.SMP,
                Spbp = commonEmployee.YearToDateValues.SPBP,
                Spp = commonEmployee.YearToDateValues.SPP,
                Sncp = commonEmployee.YearToDateValues.SNCP,
                EmpeePenContribnsPaid = commonEmployee.YearToDateValues.NetPension,
                EmpeePenContribnsNotPaid = commonEmployee.YearToDateValues.NotNetPension,
                BenefitsTaxedViaPayroll = commonEmployee.YearToDateValues.BenefitsTaxedViaPayroll
            };

            // Always set to a list, possibly empty, so it is serialised even when no NI letter
            // totals qualify.
            ob.NicSummaries = new List<NicSummary>();

            // Totals with a blank or whitespace NI letter are dropped, since a summary without a
            // letter cannot be placed. NILetterYTDTotals must not be null.
            foreach (CommonNILetterYTDTotals x in commonEmployee.YearToDateValues.NILetterYTDTotals.Where(x => !string.IsNullOrWhiteSpace(x.NILetter)))
            {
                ob.NicSummaries.Add(NicSummary.Populate(x));
            }

            // Warns only, never clears the values: the pension figures are still sent as they
            // stand. A null contribution never equals zero, so a missing value counts as present
            // here, and the notice is raised unless both values are exactly zero.
            if (!commonEmployee.PensionDetails.IsInAPension && !(ob.EmpeePenContribnsNotPaid == default(decimal) && ob.EmpeePenContribnsPaid == default(decimal)))
            {
                audit.Add(auditCompany, $"Employee [{commonEmployee.Code}] has a pension year to date value but is not a member of an active pension, please check Opening Balances are correct for this employee.", APIAuditLevel.Information, HelpCentreCategory.OpeningBalances);
            }
            // A null TerminationPayments makes this comparison false, so a missing value is left
            // null rather than capped.
            if(ob.TerminationPayments > 99999999.99M)
            {
                // Values above the ceiling are clamped rather than rejected, so the employee still
                // migrates. For example, 150,000,000.00 is sent as 99,999,999.99 and a caution is
                // recorded with the original ceiling in the text.
                ob.TerminationPayments = 99999999.99M;
                // The amount is formatted with "C2", so the message follows the current culture's
                // currency symbol and separators. The product name placeholder is replaced before
                // the entry is stored.
                audit.Add(auditCompany, $"Employee [{commonEmployee.Code}] has an opening balance for Termination Payments over {99999999.99M.ToString("C2")}; this is not supported in [NextGenName] and has been changed to {99999999.99M.ToString("C2")}.".ReplaceProductNames(), APIAuditLevel.Warning, HelpCentreCategory.OpeningBalances);
            }

             // The result carries Parent, so URL and PutAPIEndPoint can be read straight away.
             return ob;
        }

    }
}
