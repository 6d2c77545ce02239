using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Represents a pay period.
    /// </summary>
    [Serializable]
    public class CommonPayrollPeriod : CommonPeriod, IDisposable
    {
        public CommonPayrollPeriod()
        {
            // MinValue marks the pay date as unset. Populated stays false until a real date and
            // the tax dates have been filled in.
            PayDate = DateTime.MinValue;
            // Both ranges start open at each end, so callers can set From and To directly without
            // creating the range first.
            TaxDates = new CommonDateRange(null, null);
            PeriodDates = new CommonDateRange(null, null);
        }

        #region Parent

        [JsonIgnore]
        public CommonPayroll Payroll { get => this.GetParent<CommonPayroll>(); }

        #endregion

        #region Properties

        /// <summary>
        /// The date on which the employees will be paid.
        /// </summary>
        public DateTime PayDate { get; set; }

        /// <summary>
        /// Derive tax week/month from pay date (must already be populate for <see cref="PayDate"/>)
        /// Relates to gov.uk HMRC date (eg. 06/04/2016 – 17/07/2016) based on weekly/monthly periods.
        /// </summary>
        public CommonDateRange TaxDates { get; set; }

        /// <summary>
        /// Gets or sets he relevant range for the period, allowing some flexibility for timesheets etc. (beyond the tax dates).
        /// We cannot include anything to do with payment schedule as the period is used for anything else, such as reporting. 
        /// </summary>
        public CommonDateRange PeriodDates { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this periods calculations have been performed.
        /// </summary>
        public bool Calculated { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this period has been finalised.
        /// </summary>
        public bool Finalised { get; set; }

        /// <summary>
        /// Gets a value indicating whether the current instance is populated.
        /// </summary>
        public override bool Populated => PayDate.Populated() && TaxDates.Populated;

        #endregion
    }
}
