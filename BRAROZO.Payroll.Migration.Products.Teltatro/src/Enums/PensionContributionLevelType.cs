/*
 * Pension contribution level types, each paired through EnumMember with the string used when it is
 * serialized or parsed; most strings equal the member name, but not all.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PensionContributionLevelType
    {
        /// <summary>
        /// UserDefined is value 0 and hence the default of an unset level type; the 23 members take
        /// 0 to 22 in declaration order.
        /// </summary>
        [EnumMember(Value = "UserDefined")] UserDefined,
        [EnumMember(Value = "StatutoryMinimum")] StatutoryMinimum,
        [EnumMember(Value = "Nhs2015")] Nhs2015,
        [EnumMember(Value = "TeachersPensionEnglandAndWales")] TeachersPensionEnglandAndWales,
        [EnumMember(Value = "LgpsEnglandAndWales")] LgpsEnglandAndWales,
        [EnumMember(Value = "TpFasterAccrual")] TpFasterAccrual,
        [EnumMember(Value = "TpAdditionalPensionContributions")] TpAdditionalPensionContributions,
        [EnumMember(Value = "TpActuariallyAdjustedBenefits")] TpActuariallyAdjustedBenefits,
        [EnumMember(Value = "TpFamilyBenefits")] TpFamilyBenefits,
        /// <summary>
        /// The string starts with a lower-case t while the member starts with a capital, so
        /// case-sensitive matching on the member name will not find it; the same holds for the next
        /// two members and for TpElectedFurtherEmployment.
        /// </summary>
        [EnumMember(Value = "tpPastAddedYears")] TpPastAddedYears,
        [EnumMember(Value = "tpHigherSalaries")] TpHigherSalaries,
        [EnumMember(Value = "tpPreston")] TpPreston,
        [EnumMember(Value = "LgpsAdditionalPensionContributions")] LgpsAdditionalPensionContributions,
        [EnumMember(Value = "LgpsSharedAdditionalPensionContributions")] LgpsSharedAdditionalPensionContributions,
        [EnumMember(Value = "LgpsAdditionalRegularContributions")] LgpsAdditionalRegularContributions,
        [EnumMember(Value = "LgpsAddedYearsContributions")] LgpsAddedYearsContributions,
        [EnumMember(Value = "LgpsSharedAdditionalPensionLumpSump")] LgpsSharedAdditionalPensionLumpSump,
        [EnumMember(Value = "LgpsPartTimeBuyBack")] LgpsPartTimeBuyBack,
        /// <summary>
        /// This string ends in upper-case AVC, whereas the like-named PensionCsvFormat member ends
        /// in Avc, so text cannot pass between the two enums unchanged.
        /// </summary>
        [EnumMember(Value = "PrudentialAVC")] PrudentialAVC,
        [EnumMember(Value = "tpElectedFurtherEmployment")] TpElectedFurtherEmployment,
        [EnumMember(Value = "AptisCashIsa")] AptisCashIsa,
        [EnumMember(Value = "AptisStocksSharesIsa")] AptisStocksSharesIsa,
        [EnumMember(Value = "AptisInvestmentAccount")] AptisInvestmentAccount
    }
}
