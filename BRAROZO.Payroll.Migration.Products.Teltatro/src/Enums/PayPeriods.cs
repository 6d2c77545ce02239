/*
 * Pay period lengths; Custom is first, so the default at 0 is Custom, not Monthly, and the rest
 * run from Monthly at 1 to Daily at 5.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PayPeriods
    {
        [EnumMember(Value = "Custom")] Custom,
        [EnumMember(Value = "Monthly")] Monthly,
        [EnumMember(Value = "FourWeekly")] FourWeekly,
        [EnumMember(Value = "Fortnightly")] Fortnightly,
        [EnumMember(Value = "Weekly")] Weekly,
        [EnumMember(Value = "Daily")] Daily
    }
}
