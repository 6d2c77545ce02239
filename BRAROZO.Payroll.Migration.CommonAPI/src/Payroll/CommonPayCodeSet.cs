/*
 * Names a set of pay codes in a list that starts empty, with optional MCR and LGPS usage flags and
 * categories.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonPayCodeSet : CommonData, IDisposable
    {
        public List<string> PayCodes { get; set; }

        /// <summary>
        /// On reading, Json.NET rejects an explicit null for useForMcr but allows the property to
        /// be missing. On writing, it omits the property when the value is null.
        /// </summary>
        [JsonProperty(Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore,
            PropertyName = "useForMcr")]
        public bool? UseForMcr { get; set; }

        public McrPayCategory? McrPayCategory { get; set; }

        public bool? UseForLgps { get; set; }

        public LgpsPayCategory? LgpsPayCategory { get; set; }

        public CommonPayCodeSet()
        {
            PayCodes = new List<string>();
        }
    }
}
