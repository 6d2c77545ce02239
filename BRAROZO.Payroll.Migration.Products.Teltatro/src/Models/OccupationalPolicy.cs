/*
 * Describes an employer's occupational policy for posting to a REST API. Populate turns a common
 * policy into this model. It converts each enum through extension methods, swaps the source pay
 * code set id for the id of the matching target set, and copies service bands one by one through
 * ServiceBand.Populate. Parent must be the employer, since PostAPIEndPoint builds its path from
 * Parent.Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class OccupationalPolicy : BaseModel, IRestable
    {
        /// <summary>
        /// Required.Always makes deserialisation throw when policyName is missing or null, and the
        /// three enum properties below are required in the JSON the same way. The data annotations
        /// limit the name to 1–50 characters when it is validated.
        /// </summary>
        [Required]
        [StringLength(50, MinimumLength = 1)]
        [JsonProperty("policyName", Required = Required.Always)]
        public string PolicyName { get; set; }

        [Required(AllowEmptyStrings = true)]
        [JsonProperty("type", Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public OccupationalPolicyType Type { get; set; }

        [Required(AllowEmptyStrings = true)]
        [JsonProperty("entitlement", Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public OccupationalPolicyEntitlement Entitlement { get; set; }

        [Required(AllowEmptyStrings = true)]
        [JsonProperty("sicknessYear", Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public OccupationalPolicySicknessYear SicknessYear { get; set; }

        /// <summary>
        /// The property is nullable, so a policy without a start month leaves the key out of the
        /// JSON. An explicit null on read still throws because of DisallowNull.
        /// </summary>
        [JsonProperty("policyStartMonth", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CalendarMonth? PolicyStartMonth { get; set; }

        [JsonProperty("serviceBands", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<ServiceBand> ServiceBands { get; set; }

        [JsonProperty("payCalculatedOn", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public OccupationalPolicyPayCalculatedOn? PayCalculatedOn { get; set; }

        [JsonProperty("payCodeSetUniqueId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? PayCodeSetUniqueId { get; set; }

        [JsonProperty("useAggregatedServiceDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseAggregatedServiceDate { get; set; }

        [JsonIgnore]
        public string URL { get { return string.Format("employers/{0}/", Parent.Id); } }

        [JsonIgnore]
        public string PostAPIEndPoint { get { return URL + "occupationalpolicies"; } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint { get { throw new NotImplementedException(); } }

        public static OccupationalPolicy Populate(CommonOccupationalPolicy commonOccupationalPolicy, Employer parent, List<PayCodeSet> payCodeSets)
        {
            var result = new OccupationalPolicy
            {
                Parent = parent,
                PolicyName = commonOccupationalPolicy.Name,
                Type = commonOccupationalPolicy.Type.ToOccupationalPolicyType(),
                Entitlement = commonOccupationalPolicy.Entitlement.ToOccupationalPolicyEntitlement(),
                SicknessYear = commonOccupationalPolicy.SicknessYear.ToOccupationalPolicySicknessYear(),
                PolicyStartMonth = commonOccupationalPolicy.PolicyStartMonth.ToCalendarMonth(),
                PayCalculatedOn = commonOccupationalPolicy.PayCalculatedOn.ToOccupationalPolicyPayCalculatedOn(),
                UseAggregatedServiceDate = commonOccupationalPolicy.UseAggregatedServiceDate
            };

            // Matches the source id against each set's SourceId and takes the first match's Id.
            // When nothing matches, the null-conditional yields null and the id is dropped from
            // the JSON. payCodeSets must not be null here, or FirstOrDefault throws.
            if (commonOccupationalPolicy.PayCodeSetUniqueId != null)
                result.PayCodeSetUniqueId = payCodeSets.FirstOrDefault(pcs => pcs.SourceId == commonOccupationalPolicy.PayCodeSetUniqueId)?.Id;

            // ServiceBands must not be null, since Any throws on null. An empty source collection
            // leaves the property null, so serviceBands is omitted rather than sent as an empty
            // array.
            if (commonOccupationalPolicy.ServiceBands.Any())
            {
                result.ServiceBands = new List<ServiceBand>();
                foreach (var commonServiceBand in commonOccupationalPolicy.ServiceBands)
                {
                    result.ServiceBands.Add(ServiceBand.Populate(commonServiceBand));
                }
            }

            return result;
        }

    }
}
