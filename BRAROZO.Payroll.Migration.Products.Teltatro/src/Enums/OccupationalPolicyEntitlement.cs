/*
 * Unit an entitlement is counted in: Days at 0, the default, or Weeks at 1.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum OccupationalPolicyEntitlement
    {
        [EnumMember(Value = "Days")] Days,
        [EnumMember(Value = "Weeks")] Weeks
    }
}
