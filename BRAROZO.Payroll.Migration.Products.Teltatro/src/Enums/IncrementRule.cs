/*
 * Rules for when an increment applies, from Manual at 0 to the two April variants, each written as
 * its EnumMember string.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum IncrementRule
    {
        [EnumMember(Value = "Manual")] Manual,
        [EnumMember(Value = "Annual")] Annual,
        [EnumMember(Value = "April")] April,
        [EnumMember(Value = "April6m")] April6m
    }
}
