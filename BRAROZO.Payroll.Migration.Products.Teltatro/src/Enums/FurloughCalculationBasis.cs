/*
 * Chooses which of three bases a furlough amount is calculated on, read and written by the
 * EnumMember strings.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum FurloughCalculationBasis
    {
        /// <summary>
        /// Value 0, hence the default.
        /// </summary>
        [EnumMember(Value = "ActualPaidAmount")] ActualPaidAmount,
        [EnumMember(Value = "DailyReferenceAmount")] DailyReferenceAmount,
        [EnumMember(Value = "MonthlyReferenceAmount")] MonthlyReferenceAmount
    }
}
