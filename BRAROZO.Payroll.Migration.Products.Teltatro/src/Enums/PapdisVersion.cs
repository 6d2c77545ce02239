/*
 * Two versions, each serialized as its upper-case EnumMember string; PAP10 is value 0 and the
 * default.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PapdisVersion
    {
        [EnumMember(Value = "PAP10")] PAP10,
        [EnumMember(Value = "PAP11")] PAP11
    }
}
