/*
 * Holds a pay factor: a calculation method, which defaults to a multiple of the hourly rate, plus
 * a multiplier and a daily multiplier.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonFactor : CommonData, IDisposable
    {
        public CalculationMethod CalculationMethod { get; set; } = CalculationMethod.MultipleOfHourlyRate;

        public CommonFactor()
        { }

        public decimal Multiplier { get; set; }

        public decimal DailyMultiplier { get; set; }
    }
}
