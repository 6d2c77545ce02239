/*
 * How a pay code amount is calculated, each choice written as its EnumMember string.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PayCodeCalculationType
    {
        /// <summary>
        /// FixedAmount is value 0, so a pay code with no calculation type set is treated as fixed
        /// rather than as a percentage or multiple.
        /// </summary>
        [EnumMember(Value = "FixedAmount")] FixedAmount,
        [EnumMember(Value = "PercentageOfGross")] PercentageOfGross,
        [EnumMember(Value = "PercentageOfNet")] PercentageOfNet,
        [EnumMember(Value = "MultipleOfHourlyRate")] MultipleOfHourlyRate,
        [EnumMember(Value = "MultipleOfDailyRate")] MultipleOfDailyRate,
        [EnumMember(Value = "FixedAnnualAmount")] FixedAnnualAmount
    }
}
