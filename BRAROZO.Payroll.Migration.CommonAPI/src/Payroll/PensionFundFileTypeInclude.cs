/*
 * Four inclusion choices numbered 0 to 3; None is 0, the default.
 */
namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public enum PensionFundFileTypeInclude
    {
        None,
        AllEmployees,
        ThisFundOnly,
        ThisFundAndNoFund
    }
}
