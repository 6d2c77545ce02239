/*
 * Payment tiers with None first, so an unset tier is None at 0, with FirstTier at 1 and SecondTier
 * at 2.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{

    public enum NeonatalCarePaymentTier
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "FirstTier")] FirstTier,
        [EnumMember(Value = "SecondTier")] SecondTier
    }
}
