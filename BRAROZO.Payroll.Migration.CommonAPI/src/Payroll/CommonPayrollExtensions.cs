using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Helper extensions for <see cref="CommonPayrollPeriod"/>.
    /// </summary>
    public static class CommonPayrollExtensions
    {
        public static DateTime NextPayDate(this CommonPayrollPeriod payrollPeriod, CommonPayroll.PayDateRecurrance payDateRecurrance, int payDay = 28, DayOfWeek firstWorkDay = DayOfWeek.Monday, DayOfWeek lastWorkDay = DayOfWeek.Friday)
        {
            // The candidate is one frequency step after the period's current pay date, and the
            // monthly rules below then adjust it.
            DateTime nextDate = payrollPeriod.NextPayDate();

            // Weekly periods, and the Weekly rule, keep the plain step, so the recurrence rule and
            // payDay are ignored for them.
            if (payrollPeriod.IsWeekly() || payDateRecurrance == CommonPayroll.PayDateRecurrance.Weekly)
                return nextDate;

            // LastDay passes Sunday to Saturday as the working week, so every day counts as a work
            // day. The LastWorkDay and LastSpecifiedDay rules use the given work days instead.
            return payDateRecurrance switch
            {
                CommonPayroll.PayDateRecurrance.LastDay => nextDate.LastDayOfMonth(DayOfWeek.Sunday, DayOfWeek.Saturday),
                CommonPayroll.PayDateRecurrance.LastWorkDay or CommonPayroll.PayDateRecurrance.LastSpecifiedDay => nextDate.LastDayOfMonth(firstWorkDay, lastWorkDay),
                _ => new DateTime(nextDate.Year, nextDate.Month, Math.Min(payDay, nextDate.DaysInMonth())),
            };
        }
    }
}
