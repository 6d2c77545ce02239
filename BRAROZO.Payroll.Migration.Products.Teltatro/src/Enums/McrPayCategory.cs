/*
 * Three pay categories, each read and written by the exact EnumMember string, which repeats the
 * member name including its prefix.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum McrPayCategory
    {
        [EnumMember(Value = "McrPensionablePay")] McrPensionablePay,
        [EnumMember(Value = "McrOvertime")] McrOvertime,
        [EnumMember(Value = "McrAdditionalPensionablePayments")] McrAdditionalPensionablePayments
    }
}
