/*
 * What occupational policy pay is calculated on, serialized by the EnumMember strings.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum OccupationalPolicyPayCalculatedOn
    {
        /// <summary>
        /// NotApplicable is value 0, so a policy with no basis set reads as not applicable rather
        /// than as one of the percentage bases.
        /// </summary>
        [EnumMember(Value = "NotApplicable")] NotApplicable,
        [EnumMember(Value = "PercentageOfAnnualSalary")] PercentageOfAnnualSalary,
        [EnumMember(Value = "PercentageOfAverageWeeklyEarnings")] PercentageOfAverageWeeklyEarnings,
        [EnumMember(Value = "PercentageOfPayCodeSet")] PercentageOfPayCodeSet,
        [EnumMember(Value = "Custom")] Custom
    }
}
