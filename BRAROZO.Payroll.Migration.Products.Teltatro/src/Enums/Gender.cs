/*
 * Two values serialized as their names; Male is 0 and so the default.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{

    public enum Gender
    {
        [EnumMember(Value = "Male")] Male,
        [EnumMember(Value = "Female")] Female
    }
}
