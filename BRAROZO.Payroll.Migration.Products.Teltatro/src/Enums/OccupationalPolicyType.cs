/*
 * Two policy types, Sickness at 0, the default, and Maternity at 1, serialized by their names.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum OccupationalPolicyType
    {
        [EnumMember(Value = "Sickness")] Sickness,
        [EnumMember(Value = "Maternity")] Maternity
    }
}
