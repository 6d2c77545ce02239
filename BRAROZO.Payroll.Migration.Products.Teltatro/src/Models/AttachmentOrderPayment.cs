using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using System;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Represent any payments made or pending to be made towards an AttachmentOrder
    /// </summary>
    public class AttachmentOrderPayment
    {
        /// <summary>
        /// Identifier for the Attachment Order
        /// </summary>
        [JsonProperty(PropertyName = "attachmentOrder", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item AttachmentOrder { get; set; }
        /// <summary>
        /// Tax Year when payment was/will be made. Defaults to current tax year
        /// </summary>
        [JsonProperty(PropertyName = "taxYear", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public TaxYear? TaxYear { get; set; }
        /// <summary>
        /// The Pay Period this payment will be added to when you next calculate the Employees pay. If not supplied it defaults to the next Pay Period for the Employer on the current Tax Year.
        /// </summary>
        [JsonProperty(PropertyName = "payPeriod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PayPeriods? PayPeriod { get; set; }
        /// <summary>
        /// The Date this payment occurred. Only used for information
        /// </summary>
        [JsonProperty(PropertyName = "date", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public System.DateTime? Date { get; set; }
        /// <summary>
        /// The description of the payment. Only used for information
        /// </summary>
        [JsonProperty(PropertyName = "description", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }
        /// <summary>
        /// Gross Pay
        /// </summary>
        [JsonProperty(PropertyName = "attachablePay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AttachablePay { get; set; }
        /// <summary>
        /// Equivalent Net Pay
        /// </summary>
        [JsonProperty(PropertyName = "protectedPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ProtectedPay { get; set; }
        /// <summary>
        /// Other payments previously made
        /// </summary>
        [JsonProperty(PropertyName = "otherAttachmentOrderDeductions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? OtherAttachmentOrderDeductions { get; set; }
        /// <summary>
        /// The amount we wanted to take as a deduction in total.
        /// </summary>
        [JsonProperty(PropertyName = "desiredDeduction", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? DesiredDeduction { get; set; }
        /// <summary>
        /// The amount that was not paid.
        /// </summary>
        [JsonProperty(PropertyName = "shortfall", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Shortfall { get; set; }
        /// <summary>
        /// The total amount we paid to the court.
        /// </summary>
        [JsonProperty(PropertyName = "totalPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TotalPaid { get; set; }
        /// <summary>
        /// The amount that was deducted in total.
        /// </summary>
        [JsonProperty(PropertyName = "resultingDeduction", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ResultingDeduction { get; set; }
        /// <summary>
        /// The amount that was not paid.
        /// </summary>
        [JsonProperty(PropertyName = "resultingShortfall", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ResultingShortfall { get; set; }
        /// <summary>
        /// AdminFee is the one amount here with no summary comment. Like the other amounts it may
        /// be left unset, in which case it is left out of the JSON, but an explicit null is
        /// rejected on deserialisation because of DisallowNull. All the amounts here are decimal,
        /// so pennies are never rounded by binary floating point.
        /// </summary>
        [JsonProperty(PropertyName = "adminFee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AdminFee { get; set; }
        /// <summary>
        /// Identifier for the Employee
        /// </summary>
        [JsonProperty(PropertyName = "employee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item Employee { get; set; }
        /// <summary>
        /// Your identifier for this record. Optional but If provided then Create and Update operations will be Upserts and Delete operations can be performed by Id
        /// </summary>
        [JsonProperty(PropertyName = "id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

    }

}
