/*
 * Represents one pay line in the JSON payload and offers two ways to build it from common
 * migration data paired with a PayCode, which supplies the code and description. The adjustment
 * overload carries an amount and effective dates. The rate overload fixes Value at 1, puts the
 * rate and hours into Rate and Multiplier, and leaves the dates unset. Nullable properties left
 * null are omitted when serialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class PayLine
    {
        #region json properties

        /// <summary>
        /// DisallowNull lets value be missing from incoming JSON but never null.
        /// </summary>
        [JsonProperty("value", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<decimal> Value { get; set; }

        [JsonProperty("rate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<decimal> Rate { get; set; }

        [JsonProperty("multiplier", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<decimal> Multiplier { get; set; }

        [JsonProperty("description", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string Description { get; set; }

        [JsonProperty("attachmentOrderId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<Guid> AttachmentOrderId { get; set; }

        [JsonProperty("pensionId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<Guid> PensionId { get; set; }

        [JsonProperty("code", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Code { get; set; }

        [JsonProperty("tags", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> Tags { get; set; }

        /// <summary>
        /// Being a non-nullable bool, this is always written despite NullValueHandling.Ignore, so
        /// false is sent when the source line is not net-to-gross.
        /// </summary>
        [JsonProperty("isNetToGross", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsNetToGross { get; set; }

        [JsonProperty("targetNetToGrossValue", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<decimal> TargetNetToGrossValue { get; set; }

        [JsonProperty("netToGrossDiscrepancy", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<decimal> NetToGrossDiscrepancy { get; set; }

        [JsonProperty("effectiveFrom", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public Nullable<DateTimeOffset> EffectiveFrom { get; set; }

        [JsonProperty("effectiveTo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public Nullable<DateTimeOffset> EffectiveTo { get; set; }

        #endregion

        /// <summary>
        /// Rate and Multiplier are not set here, so they are omitted from the JSON. The date
        /// range's From and To go through ConvertToNullable before assignment.
        /// </summary>
        public static PayLine Populate(CommonEmployeeAdjustment commonEmployeeAdjustment, PayCode payCode)
        {
            return new PayLine
            {
                Code = payCode.Code,
                Value = commonEmployeeAdjustment.Value,
                Description = payCode.Title,
                IsNetToGross = commonEmployeeAdjustment.IsNetToGross,
                TargetNetToGrossValue = (decimal?)commonEmployeeAdjustment.TargetNetToGrossValue,
                EffectiveFrom = commonEmployeeAdjustment.EffectiveDatesRange.From.ConvertToNullable(),
                EffectiveTo = commonEmployeeAdjustment.EffectiveDatesRange.To.ConvertToNullable()
            };
        }

        public static PayLine Populate(CommonEmployeeRate commonEmployeeRate, PayCode payCode)
        {
            return new PayLine
            {
                Code = payCode.Code,
                Value = 1,
                Rate = (decimal?)commonEmployeeRate.Value,
                Multiplier = (decimal?)commonEmployeeRate.Hours,
                Description = payCode.Title,
                IsNetToGross = commonEmployeeRate.IsNetToGross,
                TargetNetToGrossValue = (decimal?)commonEmployeeRate.TargetNetToGrossValue
            };
        }

    }
}
