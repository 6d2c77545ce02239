/*
 * Models a pay run for exchange with a REST API through Newtonsoft.Json. PayRun holds the run's
 * tax period, dates, counts, state and entries, and nests a PayRunTotals object of decimal
 * amounts. It implements IRestable by building endpoint paths from its own values when they are
 * read, so Parent, TaxYear, PayPeriod and Period must be set first. Every JSON property uses
 * NullValueHandling.Ignore, so unset nullable values are left out of the serialized body. The path
 * properties are JsonIgnore, so they never enter the payload.
 */
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using System;
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Parent comes from BaseModel and is used only by URL. Of this type's own values, only
    /// TaxYear, PayPeriod and Period feed the endpoint paths; the rest is payload.
    /// </summary>
    public class PayRun : BaseModel, IRestable
    {
        #region JSON properties
        /// <summary>
        /// Required.Default accepts the field being absent or explicitly null. The value goes
        /// through TolerantEnumConverter rather than Newtonsoft's default enum handling. TaxYear is
        /// also the first segment after "payrun/" in the Post and Get paths.
        /// </summary>
        [JsonProperty("taxYear", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public TaxYear? TaxYear { get; set; }
        /// <summary>
        /// Required.DisallowNull lets the field be missing but rejects an explicit JSON null when
        /// reading. Most fields here follow this pattern; only the three enums, DateClosed,
        /// AutoPilotCloseDate and Entries use Required.Default and accept null.
        /// </summary>
        [JsonProperty("taxMonth", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? TaxMonth { get; set; }
        /// <summary>
        /// Read through TolerantEnumConverter like TaxYear. It forms the segment after TaxYear in
        /// both endpoint paths, where a set value is written as the enum member's name.
        /// </summary>
        [JsonProperty("payPeriod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PayPeriods? PayPeriod { get; set; }
        [JsonProperty("ordinal", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? Ordinal { get; set; }
        /// <summary>
        /// Period is the final segment of GetAPIEndPoint only; PostAPIEndPoint leaves it out, so a
        /// post needs only TaxYear and PayPeriod.
        /// </summary>
        [JsonProperty("period", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? Period { get; set; }
        /// <summary>
        /// StartDate, EndDate, PaymentDate and AutoPilotCloseDate all read and write through
        /// DateFormatConverter instead of the serializer's default DateTime handling.
        /// </summary>
        [JsonProperty("startDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? StartDate { get; set; }
        [JsonProperty("endDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? EndDate { get; set; }
        [JsonProperty("paymentDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? PaymentDate { get; set; }
        [JsonProperty("employeeCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? EmployeeCount { get; set; }
        [JsonProperty("subContractorCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? SubContractorCount { get; set; }
        /// <summary>
        /// A nested object rather than a scalar. If the field is absent, Totals stays null; if it
        /// is present, each amount inside follows PayRunTotals' own rules.
        /// </summary>
        [JsonProperty("totals", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PayRunTotals Totals { get; set; }
        /// <summary>
        /// Read through TolerantEnumConverter and allowed to be null, unlike IsClosed below, which
        /// must be non-null when present.
        /// </summary>
        [JsonProperty("state", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PayRunState? State { get; set; }
        [JsonProperty("isClosed", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsClosed { get; set; }
        /// <summary>
        /// DateClosed has no DateFormatConverter, so it uses the serializer's default DateTime
        /// format, which can differ from the format of the other date fields.
        /// </summary>
        [JsonProperty("dateClosed", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? DateClosed { get; set; }
        [JsonProperty("autoPilotCloseDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? AutoPilotCloseDate { get; set; }
        /// <summary>
        /// Required.Default, so a null or missing "entries" leaves the collection null rather than
        /// empty. Callers iterating it must allow for null.
        /// </summary>
        [JsonProperty("entries", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<Item> Entries { get; set; }
        #endregion

        #region Interface Implementation
        /// <summary>
        /// JsonIgnore on each interface member keeps the path strings out of the JSON body. It also
        /// stops the serializer from evaluating these getters during serialization.
        /// </summary>
        [JsonIgnore]
        public string URL => "employers/" + Parent.Id + "/";
        [JsonIgnore]
        public string PostAPIEndPoint => $"{URL}payrun/{TaxYear}/{PayPeriod}";
        [JsonIgnore]
        public string PutAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore]
        public string GetAllAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore]
        public string GetAPIEndPoint => $"{URL}payrun/{TaxYear}/{PayPeriod}/{Period.ToString()}";
        [JsonIgnore]
        public string DeleteAPIEndPoint => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// Holds aggregate amounts for a PayRun and has no endpoint members of its own. It is only ever
    /// sent or received nested under PayRun's "totals" field.
    /// </summary>
    public class PayRunTotals
    {
        #region JSON properties
        /// <summary>
        /// Every amount below repeats this pattern: nullable decimal, omitted from output when
        /// null, and rejected on reading if the JSON holds an explicit null. An absent field simply
        /// stays null.
        /// </summary>
        [JsonProperty("basicPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? BasicPay { get; set; }
        [JsonProperty("gross", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Gross { get; set; }
        [JsonProperty("grossForNi", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? GrossForNi { get; set; }
        [JsonProperty("grossForTax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? GrossForTax { get; set; }
        [JsonProperty("employerNi", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployerNi { get; set; }
        [JsonProperty("employeeNi", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeeNi { get; set; }
        [JsonProperty("employerNiOffPayroll", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployerNiOffPayroll { get; set; }
        [JsonProperty("realTimeClass1ANi", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? RealTimeClass1ANi { get; set; }
        [JsonProperty("tax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Tax { get; set; }
        [JsonProperty("netPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? NetPay { get; set; }
        [JsonProperty("adjustments", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Adjustments { get; set; }
        [JsonProperty("additions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Additions { get; set; }
        [JsonProperty("deductions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Deductions { get; set; }
        [JsonProperty("takeHomePay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TakeHomePay { get; set; }
        [JsonProperty("nonTaxOrNICPmt", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? NonTaxOrNICPmt { get; set; }
        [JsonProperty("itemsSubjectToClass1NIC", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ItemsSubjectToClass1NIC { get; set; }
        [JsonProperty("dednsFromNetPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? DednsFromNetPay { get; set; }
        /// <summary>
        /// JSON names containing underscores map one-to-one onto properties with the same spelling.
        /// Renaming a property without keeping its JsonProperty name would change the wire field.
        /// </summary>
        [JsonProperty("tcp_Tcls", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Tcp_Tcls { get; set; }
        [JsonProperty("tcp_Pp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Tcp_Pp { get; set; }
        [JsonProperty("tcp_Op", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Tcp_Op { get; set; }
        [JsonProperty("flexiDd_Death", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? FlexiDd_Death { get; set; }
        [JsonProperty("flexiDd_Death_NonTax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? FlexiDd_Death_NonTax { get; set; }
        [JsonProperty("flexiDd_Pension", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? FlexiDd_Pension { get; set; }
        [JsonProperty("flexiDd_Pension_NonTax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? FlexiDd_Pension_NonTax { get; set; }
        [JsonProperty("smp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Smp { get; set; }
        [JsonProperty("spp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Spp { get; set; }
        [JsonProperty("sap", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Sap { get; set; }
        [JsonProperty("shpp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Shpp { get; set; }
        [JsonProperty("spbp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Spbp { get; set; }
        [JsonProperty("ssp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Ssp { get; set; }
        [JsonProperty("studentLoanRecovered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? StudentLoanRecovered { get; set; }
        [JsonProperty("postgradLoanRecovered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? PostgradLoanRecovered { get; set; }
        [JsonProperty("pensionableEarnings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? PensionableEarnings { get; set; }
        [JsonProperty("pensionablePay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? PensionablePay { get; set; }
        [JsonProperty("nonTierablePay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? NonTierablePay { get; set; }
        [JsonProperty("employeePensionContribution", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeePensionContribution { get; set; }
        [JsonProperty("employeePensionContributionAvc", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeePensionContributionAvc { get; set; }
        [JsonProperty("employerPensionContribution", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployerPensionContribution { get; set; }
        [JsonProperty("empeePenContribnsNotPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmpeePenContribnsNotPaid { get; set; }
        [JsonProperty("empeePenContribnsPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmpeePenContribnsPaid { get; set; }
        [JsonProperty("attachmentOrderDeductions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AttachmentOrderDeductions { get; set; }
        [JsonProperty("cisDeduction", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CisDeduction { get; set; }
        [JsonProperty("cisVat", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CisVat { get; set; }
        [JsonProperty("cisUmbrellaFee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CisUmbrellaFee { get; set; }
        [JsonProperty("cisUmbrellaFeePostTax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CisUmbrellaFeePostTax { get; set; }
        [JsonProperty("pbik", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Pbik { get; set; }
        /// <summary>
        /// MapsMiles is a plain int, so NullValueHandling.Ignore never applies to it. It is always
        /// written, as 0 if never set, and reading cannot distinguish an absent field from an
        /// explicit 0.
        /// </summary>
        [JsonProperty("mapsMiles", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int MapsMiles { get; set; }
        [JsonProperty("umbrellaFee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? UmbrellaFee { get; set; }
        [JsonProperty("appLevyDeduction", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AppLevyDeduction { get; set; }
        [JsonProperty("paymentAfterLeaving", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? PaymentAfterLeaving { get; set; }
        [JsonProperty("taxOnPaymentAfterLeaving", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TaxOnPaymentAfterLeaving { get; set; }
        /// <summary>
        /// Last of the totals. Like the others it is only carried and never computed here, so
        /// nothing in this class checks it against the individual amounts above.
        /// </summary>
        [JsonProperty("totalCost", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TotalCost { get; set; }
        #endregion
    }
}
