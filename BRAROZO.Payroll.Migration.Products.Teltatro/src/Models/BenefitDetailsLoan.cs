/*
 * Holds the loan benefit figures as a JSON record through Newtonsoft.Json attributes, with no
 * logic of its own; callers set its properties directly. The borrower count and the two loan dates
 * are nullable and are omitted from the output when null. The balances, interest, cash equivalent,
 * month count, monthly value and official interest are non-nullable value types, so they are
 * always written and default to 0 when not set.
 */
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class BenefitDetailsLoan
    {
        [JsonProperty("numberOfJointBorrowers", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? NumberOfJointBorrowers { get; set; }

        [JsonProperty("loanMade", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? LoanMade { get; set; }

        [JsonProperty("loanDischarged", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? LoanDischarged { get; set; }

        /// <summary>
        /// Required.DisallowNull makes reading fail on an explicit null here, and
        /// NullValueHandling.Ignore has no effect on writing because a decimal is never null.
        /// </summary>
        [JsonProperty("startingBalance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal StartingBalance { get; set; }

        [JsonProperty("closingBalance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal ClosingBalance { get; set; }

        [JsonProperty("maxBalanceInYear", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal MaxBalanceInYear { get; set; }

        [JsonProperty("interestPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal InterestPaid { get; set; }

        [JsonProperty("cashEquivalent", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal CashEquivalent { get; set; }

        [JsonProperty("fullTaxMonths", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int FullTaxMonths { get; set; }

        [JsonProperty("monthlyValue", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal MonthlyValue { get; set; }

        [JsonProperty("officialInterest", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal OfficialInterest { get; set; }

    }
}
