/*
 * Names the flexible drawdown cases, each serialized as the string in its EnumMember value, which
 * here is identical to the member name.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{

    public enum FlexibleDrawdown
    {
        /// <summary>
        /// None comes first, so it is value 0 and the value a field takes when nothing is set.
        /// </summary>
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "DeathBenefit")] DeathBenefit,
        [EnumMember(Value = "Pension")] Pension,
        [EnumMember(Value = "SeriousIllHealth")] SeriousIllHealth,
        [EnumMember(Value = "StandAloneLumpSum")] StandAloneLumpSum,
        [EnumMember(Value = "PensionCommencementExcess")] PensionCommencementExcess
    }
}
