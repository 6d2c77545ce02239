/*
 * Maps a pay spine from the common migration model into the JSON shape posted under an employer.
 * Populate copies each field across one to one, converting only the annual rounding rule and the
 * increment rule through their extension methods. It also sets Parent so the endpoint can be built
 * from Parent.Id. Id is not assigned there, so a freshly populated spine leaves it out of the
 * JSON.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Only PostAPIEndPoint can be used; the other endpoint members are marked obsolete as errors.
    /// </summary>
    public class PaySpine : BaseModel, IRestable
    {
        /// <summary>
        /// Fields marked DisallowNull may be absent from incoming JSON but not explicitly null, and
        /// unset values are omitted when writing.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("fullTimeHours", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? FullTimeHours { get; set; }

        [JsonProperty("fullTimeWeeks", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? FullTimeWeeks { get; set; }

        [JsonProperty("salaryFormula", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string SalaryFormula { get; set; }

        [JsonProperty("hourlyDivisor", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? HourlyDivisor { get; set; }

        [JsonProperty("hourlyDecimals", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? HourlyDecimals { get; set; }

        [JsonProperty("dailyDivisor", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? DailyDivisor { get; set; }

        [JsonProperty("dailyDecimals", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? DailyDecimals { get; set; }

        [JsonProperty("annualDecimals", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? AnnualDecimals { get; set; }

        /// <summary>
        /// StringEnumConverter writes the enum member's name rather than its number, and an unset
        /// value is omitted.
        /// </summary>
        [JsonProperty("annualRoundingRule", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(StringEnumConverter))]
        public AnnualRoundingRule? AnnualRoundingRule { get; set; }

        [JsonProperty("incrementRule", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(StringEnumConverter))]
        public IncrementRule? IncrementRule { get; set; }

        [JsonProperty("requiresLondonAllowance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? RequiresLondonAllowance { get; set; }

        /// <summary>
        /// Both effective dates are written through DateFormatConverter, the same converter
        /// PaySchedule uses for its dates.
        /// </summary>
        [JsonProperty("gradeEffectiveDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? GradeEffectiveDate { get; set; }

        [JsonProperty("pointEffectiveDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? PointEffectiveDate { get; set; }

        #region Non-serialized properties
        /// <summary>
        /// The URL ends with a slash so that PostAPIEndPoint can append payspines directly, giving
        /// employers/{id}/payspines.
        /// </summary>
        [JsonIgnore]
        public string URL => $"employers/{Parent.Id}/";

        [JsonIgnore]
        public string PostAPIEndPoint => URL + "payspines";
        /// <summary>
        /// The error flag is set on each Obsolete attribute here, so referencing any of these four
        /// members fails compilation.
        /// </summary>
        [JsonIgnore, Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore, Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore, Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore, Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint => throw new NotImplementedException();
        #endregion

        #region Populate Methods
        /// <summary>
        /// Values are copied as they are, including nulls, so anything missing from the source is
        /// simply left out of the posted JSON. No defaults or checks are applied here.
        /// </summary>
        public static PaySpine Populate(CommonPaySpine commonPaySpine, Employer parent)
        {
            var paySpine = new PaySpine
            {
                AnnualDecimals = commonPaySpine.AnnualDecimals,
                AnnualRoundingRule = commonPaySpine.AnnualRoundingRule.ToAnnualRoundingRule(),
                DailyDecimals = commonPaySpine.DailyDecimals,
                DailyDivisor = commonPaySpine.DailyDivisor,
                FullTimeHours = commonPaySpine.FullTimeHours,
                FullTimeWeeks = commonPaySpine.FullTimeWeeks,
                GradeEffectiveDate = commonPaySpine.GradeEffectiveDate,
                HourlyDecimals = commonPaySpine.HourlyDecimals,
                HourlyDivisor = commonPaySpine.HourlyDivisor,
                IncrementRule = commonPaySpine.IncrementRule.ToIncrementRule(),
                Name = commonPaySpine.Name,
                Parent = parent,
                PointEffectiveDate = commonPaySpine.PointEffectiveDate,
                RequiresLondonAllowance = commonPaySpine.RequiresLondonAllowance,
                SalaryFormula = commonPaySpine.SalaryFormula
            };

            return paySpine;
        }
        #endregion
    }
}
