/*
 * Holiday kinds; the underscores in the two accrual members are kept in their serialized strings
 * as well.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum HolidayType
    {
        [EnumMember(Value = "Days")] Days,
        [EnumMember(Value = "Accrual_Money")] Accrual_Money,
        [EnumMember(Value = "Accrual_Days")] Accrual_Days
    }
}
