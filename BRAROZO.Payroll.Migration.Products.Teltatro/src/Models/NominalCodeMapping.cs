/*
 * Holds an employer's nominal code mappings as a list that is sent to the API in one PUT, with
 * each entry being a single code. NominalCodeMappings.Populate creates an empty list tied to an
 * employer, and callers add the entries built by NominalCodeMapping.Populate. URL reads the
 * employer id from the dynamic Parent. The list's Equals pairs entries by nominal code and
 * compares each pair with the entry Equals, which looks only at code and name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// A set of pay codes that can have nominal code mappings attached.
    /// </summary>
    public class NominalCodeMappings : List<NominalCodeMapping>, IRestable, IEquatable<NominalCodeMappings>
    {
        [JsonIgnore]
        public dynamic Parent { get; set; }

        [JsonIgnore]
        public string URL => string.Format("employers/{0}/paycodes/", Parent.Id);

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PostAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        public string PutAPIEndPoint => URL + "nominalcodes";

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint => throw new NotImplementedException();

        public bool Equals(NominalCodeMappings other)
        {
            if(this==null)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            // Lists of different lengths are unequal before any entry is inspected.
            if (this.Count()!=other.Count)
            {
                return false;
            }
            foreach (var thisNominalCode in this)
            {
                // Each entry is paired with the first entry in other that has the same
                // NominalCode. If none exists, FirstOrDefault yields null, entry Equals returns
                // false, and so do these lists. For example, {A,"Sales"} against {A,"Sales"}
                // matches, and against {A,"Wages"} does not.
                if (!thisNominalCode.Equals(other.FirstOrDefault(nominalcode=>nominalcode.NominalCode==thisNominalCode.NominalCode)))
                {
                    return false;
                }
            }
            return true;
        }

        public static NominalCodeMappings Populate(Employer parent)
        {
            // The list starts empty, and only Parent is set.
            return new NominalCodeMappings()
            {
                Parent = parent
            };
        }
    }
    public class NominalCodeMapping : IEquatable<NominalCodeMapping>
    {
        [StringLength(500)]
        [JsonProperty("nominalCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string NominalCode { get; set; }

        [StringLength(100)]
        [JsonProperty("nominalName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string NominalName { get; set; }

        [StringLength(100)]
        [JsonProperty("externalId", Required =Required.Default, NullValueHandling =NullValueHandling.Ignore)]
        public string ExternalId { get; set; }

        [JsonProperty("payCode", Required =Required.Default, NullValueHandling =NullValueHandling.Ignore)]
        public string PayCode { get; set; }

        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }


        /// <summary>
        /// ExternalId, PayCode and Id are ignored, so two mappings with the same code and name are
        /// equal even under different pay codes.
        /// </summary>
        public bool Equals(NominalCodeMapping other)
        {
            return other != null && this.NominalCode == other.NominalCode && this.NominalName == other.NominalName;
        }

        public static NominalCodeMapping Populate(CommonNominalCode commonNominalCode)
        {
            // Id is not set and keeps the Guid default. It is still written because the property
            // is not nullable.
            return new NominalCodeMapping()
            {
                NominalCode = commonNominalCode.Code,
                NominalName = commonNominalCode.Name,
                PayCode = commonNominalCode.PayCode
            };
        }
    }
}
