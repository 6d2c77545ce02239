/*
 * Steps a pay period's pay date forward by the period's own frequency.
 */
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Helper extensions for <see cref="CommonPayrollPeriod"/>.
    /// </summary>
    public static class CommonPayrollPeriodExensions
    {
        /// <summary>
        /// Leaves the period unchanged and returns only the new date. The recurrence-rule
        /// NextPayDate overload starts from this result.
        /// </summary>
        public static DateTime NextPayDate(this CommonPayrollPeriod payrollPeriod, int periods = 1)
            => payrollPeriod.PayDate.AddPeriod(payrollPeriod.Frequency, periods);
    }
}
