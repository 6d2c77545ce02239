/*
 * Holds a single member, value 0, which every default LgpsPayCategory therefore takes.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum LgpsPayCategory
    {
        [EnumMember(Value = "LgpsFinalPayPre2014")] LgpsFinalPayPre2014
    }
}
