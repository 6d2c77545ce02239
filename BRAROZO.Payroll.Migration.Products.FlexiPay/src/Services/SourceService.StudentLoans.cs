/*
 * Fills in a common employee's student loan and then postgraduate loan details from the same
 * source employee record, and returns true once both calls finish.
 */
using System;
using FP = BRAROZO.Payroll.Migration.Products.FlexiPay;
using System.Resources;
using CMN = BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        private Boolean PopulateEmployeeStudentLoans(CMN.Payroll.CommonEmployee commonEmployee, dynamic fpemployee)
        {
            PopulateEmployeeStudentLoan(commonEmployee, fpemployee);
            PopulateEmployeePostGraduateLoan(commonEmployee, fpemployee);

            return true;
        }
    }
}
