/*
 * An employee pay amount that may be net-to-gross, with an optional target value.
 */
namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public interface ICommonEmployeePayElement
    {
        decimal Value { get; set; }
        bool IsNetToGross { get; set; }
        decimal? TargetNetToGrossValue { get; set; }
    }
}
