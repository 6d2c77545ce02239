/*
 * Builds the DPS settings body for an employer from common company data and supplies the address
 * it is sent to. Populate sets Parent first. Every endpoint is derived from URL, which reads
 * Parent.Id, so Parent must be set before any endpoint is read. AutoApply and RetrieveFrom are
 * filled only when Enabled is true; otherwise they stay null and are left out of the JSON, as is
 * Enabled itself when IROSInBound gives null.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class DpsSettings : BaseModel, IRestable
    {
        #region JsonProperties
        [JsonProperty("enabled", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? Enabled { get; set; }

        [JsonProperty("retrieveFrom", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? RetrieveFrom { get; set; }

        [JsonProperty("autoApply", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AutoApply { get; set; }

        /// <summary>
        /// Populate never sets lastChecked or error, so these two only carry values read from a
        /// response. Required.Default lets either be missing or null there.
        /// </summary>
        [JsonProperty("lastChecked", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? LastChecked { get; set; }

        [JsonProperty("error", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Error { get; set; }
        #endregion

        #region API end points

        [JsonIgnore]
        public string URL { get { return $"employers/{Parent.Id}" + "/dps/"; } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PostAPIEndPoint
        {
            get
            {
                throw new NotSupportedException("This property is not implemented");
            }
        }

        [JsonIgnore]
        public string PutAPIEndPoint
        {
            get
            {
                return this.URL + "settings";
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint
        {
            get
            {
                return this.URL + "settings";
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint
        {
            get
            {
                throw new NotSupportedException("This property is not implemented");
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint
        {
            get
            {
                throw new NotSupportedException("This property is not implemented");
            }
        }

        #endregion

        #region methods

        public static DpsSettings Populate(CommonCompany commonCompany, Employer parent)
        {
            DpsSettings ret = new DpsSettings
            {
                Parent = parent,
                Enabled = commonCompany.IROSInBound
            };

            // if irosinbound is true we need to set autoapply to false and set the retrieve from date to the 6th April of the database year
            if (ret.Enabled == true)
            {
                ret.AutoApply = false;
                // Example: a DatabaseYearVersion of 2023 gives 6 April 2023. A year outside 1 to
                // 9999 makes the DateTime constructor throw ArgumentOutOfRangeException.
                ret.RetrieveFrom = new DateTime(commonCompany.DatabaseYearVersion, 4, 6);
            }

            return ret;
        }

        #endregion methods
    }
}
