/*
 * A pair of From and To dates in which a missing end is held as DateTime.MinValue; it counts as
 * filled when either end is set.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.PayrollShared
{
    /// <summary>
    /// A span of dates; an unset end is DateTime.MinValue.
    /// </summary>
    [Serializable]
    public class CommonDateRange : CommonObject
    {
        public CommonDateRange() : this(null, null) { }

        public CommonDateRange(DateTime? from, DateTime? to)
        {
            // Both constructors end here, so a null end becomes DateTime.MinValue: new
            // CommonDateRange(someDate, null) has a start and no end.
            From = from ?? DateTime.MinValue;
            To = to ?? DateTime.MinValue;
        }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public override bool Populated => From.Populated() || To.Populated();
    }
}
