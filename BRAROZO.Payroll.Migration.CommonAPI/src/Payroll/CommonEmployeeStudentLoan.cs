/*
 * A CommonDateRange for a student loan that adds an enabled flag and an integer plan type.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonEmployeeStudentLoan : CommonDateRange
    {
        public bool Enabled { get; set; }
        public int PlanType { get; set; }
    }
}
