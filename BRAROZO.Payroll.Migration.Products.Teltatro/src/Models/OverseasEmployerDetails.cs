/*
 * Builds the overseas-employer record for an employee from common payroll data and compares two
 * such records. Populate always sets OverseasEmployer from Seconded, and it copies the other three
 * flags only when that value is true. For a non-seconded employee those flags stay null, so
 * NullValueHandling.Ignore leaves them out of the JSON. Equals treats each null field on this
 * instance as a wildcard.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class OverseasEmployerDetails : IEquatable<OverseasEmployerDetails>
    {
        [JsonProperty("overseasEmployer", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? OverseasEmployer { get; set; }

        [JsonProperty("overseasSecondmentStatus", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public OverseasSecondmentStatus? OverseasSecondmentStatus { get; set; }

        [JsonProperty("eeaCitizen", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? EeaCitizen { get; set; }

        [JsonProperty("epm6Scheme", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? Epm6Scheme { get; set; }

        /// <summary>
        /// Equals checks one way only: a null field here matches any value in other, so a.Equals(b)
        /// can be true while b.Equals(a) is false. For example, if this has only OverseasEmployer =
        /// true and other has true plus EeaCitizen = false, the result is true, but the reverse
        /// call is false. If other is null, the result is false.
        /// </summary>
        public bool Equals(OverseasEmployerDetails other)
        {
            if (other != null)
                if (OverseasEmployer == null || EqualityComparer<bool?>.Default.Equals(OverseasEmployer, other.OverseasEmployer))
                    if (OverseasSecondmentStatus == null || EqualityComparer<OverseasSecondmentStatus?>.Default.Equals(OverseasSecondmentStatus,
                        other.OverseasSecondmentStatus))
                        if (EeaCitizen == null || EqualityComparer<bool?>.Default.Equals(EeaCitizen, other.EeaCitizen))
                            if (Epm6Scheme == null ||
                                EqualityComparer<bool?>.Default.Equals(Epm6Scheme, other.Epm6Scheme))
                                return true;

            return false;
        }

        public static OverseasEmployerDetails Populate(CommonEmployee commonEmployee)
        {
            var overseasEmployerDetails = new OverseasEmployerDetails
            {
                OverseasEmployer = commonEmployee.Seconded
            };

            // Comparing a bool? with true gives false for both false and null, so an unknown
            // secondment is handled as not seconded and the three detail flags stay unset.
            if (overseasEmployerDetails.OverseasEmployer == true)
            {
                overseasEmployerDetails.Epm6Scheme = commonEmployee.EPM6Scheme;
                overseasEmployerDetails.EeaCitizen = commonEmployee.EEACitizen;
                overseasEmployerDetails.OverseasSecondmentStatus = commonEmployee.OverseasSecondmentStatus.ToOverseasSecondmentStatus();
            }

            return overseasEmployerDetails;
        }
    }
}
