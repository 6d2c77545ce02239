/*
 * Bands of normally worked hours, each serialized as its EnumMember string.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum HoursNormallyWorked
    {
        /// <summary>
        /// The bands are declared from fewest hours up, with NotRegular last, so numeric order
        /// follows the hours only up to MoreThan30.
        /// </summary>
        [EnumMember(Value = "LessThan16")] LessThan16,
        [EnumMember(Value = "MoreThan16")] MoreThan16,
        [EnumMember(Value = "MoreThan24")] MoreThan24,
        [EnumMember(Value = "MoreThan30")] MoreThan30,
        [EnumMember(Value = "NotRegular")] NotRegular
    }
}
