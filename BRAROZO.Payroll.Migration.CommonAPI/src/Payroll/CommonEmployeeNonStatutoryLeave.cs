using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Non-statutory leave for one employee, held as a child of that employee.
    /// </summary>
    [Serializable]
    public class CommonEmployeeNonStatutoryLeave : CommonData, IDisposable
    {
        /// <summary>
        /// LeaveDates starts as an empty range, so callers can set From and To without a null
        /// check.
        /// </summary>
        public CommonEmployeeNonStatutoryLeave()
        {
            LeaveDates = new CommonDateRange();
        }

        /// <summary>
        /// Left out of JSON because it walks back to the parent; serialising it would loop back
        /// through the employee.
        /// </summary>
        [JsonIgnore]
        public CommonEmployee Employee => this.GetParent<CommonEmployee>();

        public CommonDateRange LeaveDates { get; set; }
        public string Notes { get; set; }

        /// <summary>
        ///     When using <see cref="Employee" />'s <see cref="EmployeeHolidaySettings.HolidayPeriod" /> set to Days, set this
        ///     value to .5
        ///     for half day accural and entitlement.
        ///     Having a value of 5 will imply they work 10 days a year for the spesified
        ///     <see cref="Employee" /> regardless of the <see cref="CommonPeriod" /> of
        ///     <see cref="LeaveDates" /> stating when the leave period starts.
        /// </summary>
        public decimal WorkingDays { get; set; }

        /// <summary>
        /// True only for exactly 0.5 working days when holiday is counted in days. It reads the
        /// parent employee, so it needs a parent to be set.
        /// </summary>
        public bool IsHalfDay => WorkingDays == .5m && Employee.EmployeeHolidaySettings.HolidayPeriod == HolidayPeriodType.Days;

        public NonStatutoryType NonStatutoryLeaveType { get; set; }
    }
}
