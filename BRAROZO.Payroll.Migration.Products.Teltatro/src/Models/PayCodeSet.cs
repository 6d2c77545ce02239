/*
 * Models a pay code set that is sent as JSON to an employer-scoped endpoint, and builds one from
 * the common migration model. Populate copies the common fields and attaches the parent employer.
 * The URL helpers then read that parent to form the POST path, so Parent must be set before they
 * are used. Populate leaves Id unset, so it stays null and is left out of the serialized body.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class PayCodeSet : BaseModel, IRestable
    {
        #region Json properties

        /// <summary>
        /// Required.Always makes deserialization fail when name is missing or null. The validation
        /// attributes also reject an empty string and anything over 100 characters.
        /// </summary>
        [JsonProperty("name", Required = Required.Always)]
        [Required]
        [StringLength(100, MinimumLength = 1)]
        public string Name { get; set; }

        [JsonProperty("payCodes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> PayCodes { get; set; }

        /// <summary>
        /// DisallowNull lets this be absent from incoming JSON but not null, while
        /// NullValueHandling.Ignore drops it from outgoing JSON when unset. The other flags and
        /// categories follow the same pattern.
        /// </summary>
        [JsonProperty("useForMcr", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<bool> UseForMcr { get; set; }

        [JsonProperty("mcrPayCategory", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public McrPayCategory? McrPayCategory { get; set; }

        [JsonProperty("useForLgps", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<bool> UseForLgps { get; set; }

        [JsonProperty("lgpsPayCategory", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public LgpsPayCategory? LgpsPayCategory { get; set; }
       
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<Guid> Id { get; set; }

        #endregion
     
        #region Helpers

        [JsonIgnore]
        public string URL { get { return string.Format("employers/{0}/", this.Parent.Id); } }

        [JsonIgnore]
        public string PostAPIEndPoint { get { return URL + "paycodesets"; } }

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


        [JsonIgnore]
        public Nullable<int> SourceId { get; set; }

        #endregion

        /// <summary>
        /// The ToMcrPayCategory and ToLgpsPayCategory extensions turn the common category values
        /// into this product's enums. Neither Id nor SourceId is set here.
        /// </summary>
        public static PayCodeSet Populate(CommonPayCodeSet commonPayCodeSet, Employer parent)
        {
            return new PayCodeSet
            {
                Parent = parent,
                Name = commonPayCodeSet.Name,
                PayCodes = commonPayCodeSet.PayCodes, 
                UseForMcr = commonPayCodeSet.UseForMcr, 
                McrPayCategory= commonPayCodeSet.McrPayCategory.ToMcrPayCategory(), 
                UseForLgps = commonPayCodeSet.UseForLgps, 
                LgpsPayCategory = commonPayCodeSet.LgpsPayCategory.ToLgpsPayCategory(), 
            };
        }


    }
}
