using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Holiday settings for one employee. The two initialisers below give the defaults whenever the
    /// source omits those values.
    /// </summary>
    public class CommonEmployeeHolidaySettings
    {
        /// <summary>
        /// The allowance and the amount left are in the units chosen by HolidayPeriod, for example
        /// days or hours.
        /// </summary>
        public decimal HolidayAllowance { get; set; }
        public decimal HolidayLeft { get; set; }
        public HolidayPeriodType HolidayPeriod { get; set; }
        public decimal AccruePaymentInLieuRate { get; set; }
        public DateTime AllowanceResetDate { get; set; }
        public decimal AccruedPaymentAdjustment { get; set; }
        public decimal HolidayContractualRate { get; set; }
        public decimal HolidayEnhancedRate { get; set; }

        /// <summary>
        ///     Used for hourly paid employees without timesheets.
        /// </summary>
        /// <remarks>
        ///     Each holiday diary entry taken will subtract these <see cref="HolidayDaysRepresentedByDiaryEntry" /> days from
        ///     holiday left.
        ///     Ignored if hours or hours and decimals is set.
        /// </remarks>
        public decimal HolidayDaysRepresentedByDiaryEntry { get; set; } = 1;

        /// <summary>
        ///     Whether to adjust on creation of the diary entry.
        /// </summary>
        /// <remarks>
        ///     Default is true. Set to false when the diary represents historical holibobs taken during
        ///     migration
        /// </remarks>
        public bool AdjustHolidayRemaining { get; set; } = true;
    }
}
