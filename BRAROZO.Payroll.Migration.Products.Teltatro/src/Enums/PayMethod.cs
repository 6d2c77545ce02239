/*
 * Payment methods serialized by their names; Cash is value 0 and therefore the default.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PayMethod
    {
        [EnumMember(Value = "Cash")] Cash,
        [EnumMember(Value = "Cheque")] Cheque,
        [EnumMember(Value = "Credit")] Credit,
        [EnumMember(Value = "DirectDebit")] DirectDebit
    }
}
