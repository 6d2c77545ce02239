using System;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Both properties are nullable and are skipped when null, so an unknown veteran status is
    /// simply not sent rather than being sent as false.
    /// </summary>
    public class VeteranDetails : IEquatable<VeteranDetails>
    {
        /// <summary>
        /// Gets or sets a value indicating whether or not the employee is a Veteran
        /// </summary>
        [JsonProperty("isVeteran", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsVeteran { get; set; }

        /// <summary>
        /// Gets or sets the employee's first date of civilian employment in the UK
        /// </summary>
        [JsonProperty("firstCivilianEmploymentDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? FirstCivilianEmploymentDate { get; set; }

        /// <summary>
        /// Two nulls compare equal here, so two empty instances are equal. GetHashCode is not
        /// overridden, so equal instances can still hash differently in hashed collections.
        /// </summary>
        public bool Equals(VeteranDetails other)
        {
            return other != null && IsVeteran == other.IsVeteran
                                 && FirstCivilianEmploymentDate == other.FirstCivilianEmploymentDate;
        }

        /// <summary>
        /// Copies both values without changing them, so nulls in the common record stay null and
        /// are not serialised.
        /// </summary>
        public static VeteranDetails Populate(CommonEmployee commonEmployee)
        {
            return new VeteranDetails
            {
                IsVeteran = commonEmployee.IsVeteran,
                FirstCivilianEmploymentDate = commonEmployee.FirstCivilianEmploymentDate
            };
        }
    }
}
