using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// One historic P11 period for an employee.
    /// </summary>
    public class CommonP11History : CommonData, IDisposable
    {
        /// <summary>
        ///     Stats of 6th April Current Year
        /// </summary>
        public int TaxYear { get; set; }

        /// <summary>
        ///     Weekly/Monthly/2Weekly etc.
        /// </summary>
        public string PayFrequency { get; set; }

        public int PeriodNumber { get; set; }

        /// <summary>
        ///     0 for NIL!
        /// </summary>
        public decimal EmployeeNiableThisPeriod { get; set; }

        public DateTime PayDate { get; set; }
    }
}
