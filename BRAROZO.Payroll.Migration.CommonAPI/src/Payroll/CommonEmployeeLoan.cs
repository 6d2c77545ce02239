/*
 * Describes an employee loan as CommonData: issue date, total loan, amount per period, amount
 * already repaid and a reference, with no logic.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonEmployeeLoan : CommonData
    {
        public DateTime IssueDate { get; set; }
        public decimal LoanAmount { get; set; }
        public decimal PeriodAmount { get; set; }
        public decimal PreviouslyPaid { get; set; }
        public string Reference { get; set; }
    }
}
