/*
 * Kinds of leave, twelve in all, each serialized as its EnumMember string, which matches the
 * member name.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum LeaveType
    {
        /// <summary>
        /// Declared first, so Unauthorised is value 0 and the default of an unset LeaveType, not
        /// Holiday.
        /// </summary>
        [EnumMember(Value = "Unauthorised")] Unauthorised,
        [EnumMember(Value = "Holiday")] Holiday,
        [EnumMember(Value = "Sick")] Sick,
        [EnumMember(Value = "Maternity")] Maternity,
        [EnumMember(Value = "Paternity")] Paternity,
        [EnumMember(Value = "Adoption")] Adoption,
        [EnumMember(Value = "SharedParental")] SharedParental,
        [EnumMember(Value = "Bereavement")] Bereavement,
        [EnumMember(Value = "SharedParentalAdoption")] SharedParentalAdoption,
        [EnumMember(Value = "PaternityAdoption")] PaternityAdoption,
        [EnumMember(Value = "StrikeAction")] StrikeAction,
        /// <summary>
        /// Last at value 11; kinds added after it keep existing stored numbers unchanged, while
        /// inserting one earlier would shift them.
        /// </summary>
        [EnumMember(Value = "NeonatalCare")] NeonatalCare
    }
}
