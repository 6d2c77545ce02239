/*
 * Multiplier unit for a pay code; None is 0, so unset means no multiplier.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PayCodeMultiplierType
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Hours")] Hours,
        [EnumMember(Value = "Days")] Days
    }
}
