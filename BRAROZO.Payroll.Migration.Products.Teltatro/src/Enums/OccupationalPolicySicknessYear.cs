/*
 * Sickness year kinds; NotApplicable is 0 and the default, Rolling is 1 and Fixed is 2.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum OccupationalPolicySicknessYear
    {
        [EnumMember(Value = "NotApplicable")] NotApplicable,
        [EnumMember(Value = "Rolling")] Rolling,
        [EnumMember(Value = "Fixed")] Fixed
    }
}
