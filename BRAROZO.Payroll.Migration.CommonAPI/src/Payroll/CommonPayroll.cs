using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonPayroll : CommonPeriod, IDisposable
    {
        /// <summary>
        /// Starts at 1, so a payroll that is never given an occurrence counts as running every
        /// frequency interval.
        /// </summary>
        public int OccurenceOfFrequency { get; set; } = 1;
        public bool IsConfiguredInSource { get; set; } = true;

        public CommonPayroll()
        {
            // Each child list is created with this payroll as its parent, which is how periods and
            // employees find their way back through GetParent.
            PayrollPeriods = new CommonDataList<CommonPayrollPeriod, CommonPayroll>(this);
            Employees = new CommonDataList<CommonEmployee, CommonPayroll>(this);
        }

        #region Parent

        [JsonIgnore]
        public CommonCompany Company { get => this.GetParent<CommonCompany>(); }

        #endregion

        #region External Properties

        /// <summary>
        /// Gets or sets the year to which this period belongs.
        /// </summary>
        public new int Year
        {
            get
            {
                // A year of zero or less counts as unset, so the first listed period's year stands
                // in. With no periods the raw value is returned, even if it is zero.
                if (base.Year <= 0 && PayrollPeriods.Count > 0)
                    return PayrollPeriods[0].Year;

                return base.Year;
            }
            set => base.Year = value;
        }

        public int CurrentPeriodNumber { get; set; }

        /// <summary>
        /// Returns the lowest-numbered period that is not finalised. Once every period is finalised
        /// it returns the highest-numbered one, and null only when the list is empty.
        /// </summary>
        public CommonPayrollPeriod PayrollPeriod()
        {
            foreach (CommonPayrollPeriod pp in from pp in PayrollPeriods orderby pp.Period where !pp.Finalised select pp)
                return pp;

            return (from pp in PayrollPeriods orderby pp.Period descending select pp).FirstOrDefault();
        }

        public new int Period {
            // An unset period number falls back to the current payroll period. With no periods at
            // all that period is null, so this getter throws.
            get => base.Period > 0 ? base.Period : PayrollPeriod().Period;
            set => base.Period = value;
        }

        /// <summary>
        /// Attemp to find the last most recent pay date for a finalised period.
        /// </summary>
        /// <returns>The most recent (next) period date if found or null.</returns>
        public CommonPayrollPeriod GetLastFinalisedPeriod()
            => (from payrollPeriod in PayrollPeriods
                orderby payrollPeriod.PayDate descending
                where payrollPeriod.Finalised
                select payrollPeriod).FirstOrDefault();

        /// <summary>
        /// Gets the first unfinalised pay period (in list order).
        /// </summary>
        /// <returns>First unfinalised pay period</returns>
        public CommonPayrollPeriod GetFirstUnFinalisedPeriod()
            => (from payrollPeriod in PayrollPeriods
                where !payrollPeriod.Finalised
                select payrollPeriod).FirstOrDefault();

        #endregion

        #region Children

        public CommonDataList<CommonPayrollPeriod, CommonPayroll> PayrollPeriods { get; set; }

        public CommonDataList<CommonEmployee, CommonPayroll> Employees { get; set; }

        #endregion

        #region Persistent

        public override bool Get(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
        {
            DateTime start = DateTime.Now;
            // When recursive is true the payroll's own details are treated as loaded and only the
            // children are fetched.
            bool success = recursive || base.Get(productAPI, false, false);
            $"Getting Payroll Details [{Frequency.ToPayFrequencyString()}]".DoTrace(start);

            start = DateTime.Now;
            // Periods load before employees, and a failure in either step skips every step after
            // it.
            if (success && getChildren)
                success &= PayrollPeriods.Get(productAPI, getChildren, true);
            $"Getting Payroll Periods [{Frequency.ToPayFrequencyString()}]".DoTrace(start);

            start = DateTime.Now;
            if (success && getChildren)
                success &= Employees.Get(productAPI, getChildren, true);

            return success;
        }

        public override bool Save(IProductAPI productAPI, bool saveChildren = true)
        {
            // The payroll itself is saved before its periods and employees. A failed save stops
            // the children from being saved.
            bool success = base.Save(productAPI, true);

            if (success && saveChildren)
                success &= PayrollPeriods.Save(productAPI, saveChildren);

            if (success && saveChildren)
                success &= Employees.Save(productAPI, saveChildren);

            return success;
        }

        /// <summary>
        /// Generate pay periods for the year based on pay date.
        /// </summary>
        /// <param name="payDate"></param>
        /// <param name="payDateRecurrance"></param>
        /// <param name="firstWorkDay"></param>
        /// <param name="lastWorkDay"></param>
        /// <returns></returns>
        public bool GeneratePeriods(DateTime payDate, PayDateRecurrance payDateRecurrance = PayDateRecurrance.SameDate, DayOfWeek firstWorkDay = DayOfWeek.Monday, DayOfWeek lastWorkDay = DayOfWeek.Friday)
        {
            // init the list
            PayrollPeriods.Clear();

            // normalise based on tax year
            CommonDateRange taxYearRange = payDate.TaxYearRange();

            // The range is disposed when generation ends. Each period copies its From and To
            // values, because the range object is reused on every pass.
            using (CommonDateRange range = new CommonDateRange(taxYearRange.From, null))
            {
                // The day of the first pay date is kept so the SameDate rule can return to it
                // after a short month. For example, the 31st gives 28 or 29 in February and the
                // 31st again in March.
                int payDay = payDate.Day;
                int interval = Frequency.Interval();

                // iterate ranges based on pay frequency until outside tax year range
                while (range.From < taxYearRange.To)
                {
                    // A period ends the day before the next one would start. For a monthly
                    // frequency starting 6 April, that end is 5 May.
                    range.To = range.From.AddPeriod(Frequency).PreviousDay();

                    // periods
                    // tax and pay dates
                    using (CommonPayrollPeriod payrollPeriod = PayrollPeriods.Create(PayrollPeriods.Count + 1, null))
                    {
                        payrollPeriod.Year = taxYearRange.To.Year;
                        payrollPeriod.Frequency = Frequency;

                        // The period number is scaled by the frequency interval, so numbers skip
                        // when the interval is greater than 1.
                        payrollPeriod.Period = payrollPeriod.Id * interval;

                        // The first period takes the date passed in unchanged. Only later periods
                        // have the recurrence rule applied to them.
                        payrollPeriod.PayDate = payDate;

                        payrollPeriod.PeriodDates.From = range.From;
                        payrollPeriod.PeriodDates.To = range.To;

                        payrollPeriod.TaxDates.From = range.From;
                        payrollPeriod.TaxDates.To = range.To;

                        // set pay date according to specified rule
                        payDate = payrollPeriod.NextPayDate(payDateRecurrance, payDay, firstWorkDay, lastWorkDay);
                    }

                    // The loop stops once the next start reaches the tax year end. A last period
                    // that starts before that end is still generated in full, even if it runs past
                    // the end.
                    range.From = range.To.NextDay();
                }
            }

            // Always returns true; nothing in the generation reports failure.
            return true;
        }

        #endregion

        #region Support

        /// <summary>
        /// Rule for determining the correct pay date for successive months.
        /// </summary>
        public enum PayDateRecurrance
        {
            /// <summary>
            /// The pay date for successive months should occur on the same day as specified in the pay date (eg. 28th of each month) 
            /// </summary>
            SameDate,

            /// <summary>
            /// The pay day is the last day of the month (eg. for a February month it would be the 28th or 29th and for March it would be the 31st).
            /// </summary>
            LastDay,

            /// <summary>
            /// The pay day is the last work day (based on first and last work day of the week) of the month (eg. Friday for a Monday - Friday work day week).
            /// </summary>
            LastWorkDay,

            /// <summary>
            /// The pay day is the last work day of the month (based on first and last work day of the week).
            /// </summary>
            LastSpecifiedDay,

            /// <summary>
            /// The pay date steps on by the frequency alone, as a weekly pay date does.
            /// </summary>
            Weekly
        }

        #endregion
    }
}
