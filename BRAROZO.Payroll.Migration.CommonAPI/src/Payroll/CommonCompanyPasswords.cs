/*
 * Holds a company's password and an SQL password as two plain string properties on a CommonData
 * record.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonCompanyPasswords : CommonData
    {
        public string CompanyPassword { get; set; }
        public string SQLPassword { get; set; }
    }
}
