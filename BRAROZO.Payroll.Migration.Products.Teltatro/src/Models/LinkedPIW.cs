/*
 * Holds one linked starter record for JSON exchange: an id, optional earnings and day counts, and
 * an optional SspFirstPayDay date. ToJson and FromJson convert the whole object to and from a JSON
 * string with Newtonsoft.Json and the attribute settings below.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http;
using System.Net.Http.Headers;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System.ComponentModel.DataAnnotations;


namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class LinkedPiw
    {
        /// <summary>
        /// Access the API resource Id of the Linked entity for which this Starter Information Entity resource refers. For example the employees Id for the employee resource
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling =NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        /// <summary>
        /// DisallowNull lets the key be missing when reading, but rejects an explicit JSON null.
        /// Ignore leaves the key out when writing while the value is null.
        /// </summary>
        [JsonProperty("averageWeeklyEarnings", Required =Required.DisallowNull,NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AverageWeeklyEarnings { get; set; }

        [JsonProperty("workingDays", Required =Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public decimal? WorkingDays { get; set; }

        [JsonProperty("totalDays", Required =Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public decimal? TotalDays { get; set; }

        /// <summary>
        /// Required.Default also accepts an explicit null on input. Reading and writing the date go
        /// through DateFormatConverter instead of the default date handling.
        /// </summary>
        [JsonProperty("sspFirstPayDay", Required = Required.Default,NullValueHandling =NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? SspFirstPayDay { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static LinkedPiw FromJson(string data)
        {
            // FromJson throws a serialization error if the input holds null for any DisallowNull
            // property.
            return JsonConvert.DeserializeObject<LinkedPiw>(data);
        }
    }
}
