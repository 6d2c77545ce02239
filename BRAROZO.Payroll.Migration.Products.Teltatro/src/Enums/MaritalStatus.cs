/*
 * Marital states serialized by their EnumMember strings.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum MaritalStatus
    {
        /// <summary>
        /// Single is value 0 and the default; Unknown sits last at 5, so an unset field does not
        /// read as Unknown.
        /// </summary>
        [EnumMember(Value = "Single")] Single,
        [EnumMember(Value = "Married")] Married,
        [EnumMember(Value = "Divorced")] Divorced,
        [EnumMember(Value = "Widowed")] Widowed,
        [EnumMember(Value = "CivilPartnership")] CivilPartnership,
        [EnumMember(Value = "Unknown")] Unknown
    }
}
