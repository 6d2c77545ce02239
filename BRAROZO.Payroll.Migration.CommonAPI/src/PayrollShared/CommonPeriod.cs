using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.PayrollShared
{
    /// <summary>
    /// Data that belongs to a tax year, a period of it and a pay frequency code
    /// ("W", "2", "4", "M", "Q", "B", "A").
    /// </summary>
    [Serializable]
    public class CommonPeriod : CommonData
    {
        public int Year { get; set; }

        public int Period { get; set; }

        public string Frequency { get; set; }

        public PaymentDateType PaymentDateType { get; set; }

        /// <summary>
        /// The tax-year-end year, the frequency code and the period number of two digits or more,
        /// as the products build it to find a period: "2024M07", "2024206".
        /// </summary>
        public override string UniqueId => Year + Frequency + Period.ToString("00");
    }

    public static class CommonPeriodExtensions
    {
        /// <summary>
        /// Weekly, fortnightly and four-weekly frequencies count in tax weeks.
        /// </summary>
        public static bool IsWeekly(this CommonPeriod period)
        {
            return period.Frequency == "W" || period.Frequency == "2" || period.Frequency == "4";
        }

        public static bool IsMonthly(this CommonPeriod period)
        {
            return period.Frequency == "M";
        }

        /// <summary>
        /// The date a number of pay periods of the frequency later.
        /// </summary>
        public static DateTime AddPeriod(this DateTime date, string frequency, int periods = 1)
        {
            switch (frequency)
            {
                case "W": return date.AddDays(7 * periods);
                case "2": return date.AddDays(14 * periods);
                case "4": return date.AddDays(28 * periods);
                default: return date.AddMonths(frequency.Interval() * periods);
            }
        }
    }
}
