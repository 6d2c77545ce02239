/*
 * Maps a common employee's director data into the director section of the Teltatro employee JSON,
 * and compares two such sections. Populate copies the two flags directly. It copies the dates only
 * when they pass the min-value and ordering checks, and leaves them null otherwise so the
 * serializer omits them. Equals treats any date or flag left null on this instance as matching
 * anything, so a freshly populated object can be compared with data read back from the API.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class DirectorshipDetails : IEquatable<DirectorshipDetails>
    {
        #region constructor

        #endregion constructor

        #region json properties

        /// <summary>
        /// With DisallowNull plus Ignore, a null is never written, and a JSON null for this key
        /// makes deserialization throw, while an absent key is accepted.
        /// </summary>
        [JsonProperty("isDirector", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsDirector { get; set; }

        [JsonProperty("startDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? StartDate { get; set; }

        [JsonProperty("leaveDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? LeaveDate { get; set; }

        [JsonProperty("niAlternativeMethod", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? NiAlternativeMethod { get; set; }

        #endregion json properties

        #region methods

        #region interface implementation

        public bool Equals(DirectorshipDetails other)
        {
            // Only IsDirector is always compared, so this check is one-sided: if this.StartDate is
            // null and other.StartDate holds a date, the StartDate clause still passes.
            return other != null &&
                   IsDirector == other.IsDirector &&
                   (!StartDate.HasValue || EqualityComparer<DateTime?>.Default.Equals(StartDate, other.StartDate)) &&
                   (!LeaveDate.HasValue || EqualityComparer<DateTime?>.Default.Equals(LeaveDate, other.LeaveDate)) &&
                   (!NiAlternativeMethod.HasValue || EqualityComparer<bool?>.Default.Equals(NiAlternativeMethod, other.NiAlternativeMethod));
        }

        #endregion interface implementation

        public static DirectorshipDetails Populate(CommonEmployee commonEmployee)
        {
            var directorShipDetails = new DirectorshipDetails
            {
                IsDirector = commonEmployee.IsDirector,
                NiAlternativeMethod = commonEmployee.IsAlternativeDirector,
            };

            // For directors the teltatro software automatically populates the start date with the 6th April if not given
            // The fe will then return it in the get as the date if blank. When posting it to the api it will blank it and set it to the 6th April again
            if (commonEmployee.DirectorStartDate.IsNotMinValue())
            {
                directorShipDetails.StartDate = commonEmployee.DirectorStartDate;
            }

            // Example: a start of 1 May and an end of 1 April fail the ordering test, so no leave
            // date is sent. If the start is the minimum value, a real end still passes the
            // ordering test, so LeaveDate is sent while StartDate stays null.
            if (commonEmployee.DirectorEndDate >= commonEmployee.DirectorStartDate && commonEmployee.DirectorEndDate.IsNotMinValue())
            {
                directorShipDetails.LeaveDate = commonEmployee.DirectorEndDate;
            }

            return directorShipDetails;
        }

        #endregion methods

    }
}
