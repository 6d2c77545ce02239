/*
 * Holds a general reference item from the API: its id, name, link and free-form metadata, with
 * null members left out when serialized.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Id is nullable and ignored when null, so an item without an id is sent with no id key.
    /// </summary>
    public class Item : BaseModel, ICanReturnId
    {
        #region Properties

        /// <summary>
        /// Gets the unique ID of this item
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Get the Name of the payroll group
        /// </summary>		
        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET keeps whatever shape arrives, such as a JObject, without a
        /// fixed schema.
        /// </summary>
        [JsonProperty("metadata", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public object Metadata { get; set; }

        [JsonProperty("url", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; set; }

        #endregion
    }
}
