/*
 * Secondment statuses; each string copies its member name exactly, including the upper-case UK in
 * the last one.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum OverseasSecondmentStatus
    {
        [EnumMember(Value = "MoreThan183Days")] MoreThan183Days,
        [EnumMember(Value = "LessThan183Days")] LessThan183Days,
        [EnumMember(Value = "BothInAndOutOfUK")] BothInAndOutOfUK
    }
}
