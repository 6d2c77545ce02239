/*
 * Maps a spinal point from the common payroll model into the JSON shape this product's API
 * accepts, and builds the address it is posted to. Populate copies each value across and links the
 * new object to its PaySpine. URL follows that link to reach both the employer id and the pay
 * spine id. Only creation is supported: PostAPIEndPoint is the one usable endpoint, and the other
 * four endpoint members throw. Amounts and dates are sent as they come, with no conversion or
 * validation here.
 */
using System;
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public partial class SpinalPoint : BaseModel, IRestable
    {
        /// <summary>
        /// With DisallowNull, a JSON null for these properties fails deserialization, while a
        /// missing property is accepted. NullValueHandling.Ignore drops null values when
        /// serializing, so unset nullable amounts are simply left out. Id is a non-nullable Guid,
        /// so it is always written, and Populate does not set it.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("number", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? Number { get; set; }

        [JsonProperty("annualValue", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AnnualValue { get; set; }

        [JsonProperty("annualValueAltMax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AnnualValueAltMax { get; set; }

        [JsonProperty("annualValueLAInner", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AnnualValueLAInner { get; set; }

        [JsonProperty("annualValueLAInnerAltMax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AnnualValueLAInnerAltMax { get; set; }

        [JsonProperty("annualValueLAOuter", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AnnualValueLAOuter { get; set; }

        [JsonProperty("annualValueLAOuterAltMax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AnnualValueLAOuterAltMax { get; set; }

        [JsonProperty("annualValueLAFringe", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AnnualValueLAFringe { get; set; }

        [JsonProperty("annualValueLAFringeAltMax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AnnualValueLAFringeAltMax { get; set; }

        [JsonProperty("effectiveDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? EffectiveDate { get; set; }
        /// <summary>
        /// Keeps the source system's id for this point. JsonIgnore keeps it out of the request
        /// body, so it exists only in memory.
        /// </summary>
        [JsonIgnore]
        public int? SourceId { get; set; }
        /// <summary>
        /// Reads Parent.Parent.Id and Parent.Id, so Parent and the pay spine's own Parent must both
        /// be set before this or PostAPIEndPoint is read. For example, pay spine P under employer E
        /// gives "employers/E/payspines/P/", and PostAPIEndPoint appends "spinalpoints".
        /// </summary>
        [JsonIgnore]
        public string URL => $"employers/{Parent.Parent.Id}/payspines/{Parent.Id}/";
        [JsonIgnore]
        public string PostAPIEndPoint => URL + "spinalpoints";
        /// <summary>
        /// Obsolete with error set to true makes any direct reference a compile error, and any call
        /// that still reaches the getter throws NotImplementedException.
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint => throw new NotImplementedException();
        /// <summary>
        /// The source Id goes to SourceId rather than Id. The parent argument becomes Parent, which
        /// URL needs.
        /// </summary>
        public static SpinalPoint Populate(CommonSpinalPoint commonSpinalPoint, PaySpine parent)
        {
            return new SpinalPoint
            {
                Parent = parent,
                AnnualValue = commonSpinalPoint.AnnualValue,
                AnnualValueAltMax = commonSpinalPoint.AnnualValueAltMax,
                AnnualValueLAFringe = commonSpinalPoint.AnnualValueLAFringe,
                AnnualValueLAFringeAltMax = commonSpinalPoint.AnnualValueLAFringeAltMax,
                AnnualValueLAInner = commonSpinalPoint.AnnualValueLAInner,
                AnnualValueLAInnerAltMax = commonSpinalPoint.AnnualValueLAInnerAltMax,
                AnnualValueLAOuter = commonSpinalPoint.AnnualValueLAOuter,
                AnnualValueLAOuterAltMax = commonSpinalPoint.AnnualValueLAOuterAltMax,
                EffectiveDate = commonSpinalPoint.EffectiveDate,
                Name = commonSpinalPoint.Name,
                Number = commonSpinalPoint.Number,
                SourceId = commonSpinalPoint.Id,
            };
        }
    }
}
