using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Unset values stay null and are left out of the JSON, so only settings that were actually
    /// supplied reach the service. Rates, the fee and the two flags use DisallowNull, so reading a
    /// JSON null for them throws, while a missing key is allowed. The four payment codes use
    /// Required.Default and accept both a missing key and null. Nullable types are needed here,
    /// because a plain bool or decimal would always be written, sending false or 0 for settings
    /// that were never given.
    /// </summary>
    public class UmbrellaSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether umbrella could or will be used by the client
        /// </summary>
        [JsonProperty("enabled", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? Enabled { get; set; }

        /// <summary>
        /// Gets or sets the charge for an umbrella service
        /// </summary>
        [JsonProperty("chargePerTimesheet", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ChargePerTimesheet { get; set; }

        /// <summary>
        /// Gets or sets the apprenticeship levy deduction rate for umbrella
        /// </summary>
        [JsonProperty("apprenticeshipLevyDednRate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ApprenticeshipLevyDednRate { get; set; }

        /// <summary>
        /// Gets or sets the set up and on-going rate for holiday pay
        /// </summary>
        [JsonProperty("holidayRate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? HolidayRate { get; set; }

        /// <summary>
        /// Gets or sets the Payment Code for the dpsb
        /// </summary>
        [JsonProperty("dpsbCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DpsbCode { get; set; }

        /// <summary>
        /// Gets or sets the Payment Code for the expenses
        /// </summary>
        [JsonProperty("expensesCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ExpensesCode { get; set; }

        /// <summary>
        /// Gets or sets the Payment Code for the holiday
        /// </summary>
        [JsonProperty("holidayCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string HolidayCode { get; set; }

        /// <summary>
        /// Gets or sets the Payment Code for the cis fee
        /// </summary>
        [JsonProperty("cisFeeCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string CisFeeCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether detailed umbrella fees will be put in the comment
        /// </summary>
        [JsonProperty("detailFeeInComment", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? DetailFeeInComment { get; set; }
    }
}
