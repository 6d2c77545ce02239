/*
 * How leave is paid; DoNotPay is value 0, so an unset field means no pay rather than usual pay.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum LeavePayType
    {
        [EnumMember(Value = "DoNotPay")] DoNotPay,
        [EnumMember(Value = "PayAsUsual")] PayAsUsual,
        [EnumMember(Value = "StatutoryPay")] StatutoryPay
    }
}
