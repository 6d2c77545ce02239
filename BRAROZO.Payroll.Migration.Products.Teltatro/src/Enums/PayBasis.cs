/*
 * Basis of pay: Hourly at 0, the default, then Daily and Monthly, serialized by name.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{

    public enum PayBasis
    {
        [EnumMember(Value = "Hourly")] Hourly,
        [EnumMember(Value = "Daily")] Daily,
        [EnumMember(Value = "Monthly")] Monthly
    }
}
