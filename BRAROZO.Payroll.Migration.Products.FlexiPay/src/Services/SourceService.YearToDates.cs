/*
 * Copies an employee's year-to-date pay figures, read by key from the dynamic source record's
 * year_to_dates collection, onto the common employee model. Taxable gross and tax paid add
 * previous-employment figures, other values are copied as converted, and NI totals are filled last
 * by PopulateNIYTDTotals. Any failure is audited with its stack trace and rethrown.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Returns true whenever it completes, because every failure leaves as an exception instead
        /// of a false result.
        /// </summary>
        private bool PopulateEmployeeYearToDates(CommonEmployee commonEmployee, dynamic fpemployee)
        {
            try
            {
                // Previous-employment amounts are added to the source values, so 10,000 from the
                // source plus 5,000 prior gives 15,000.
                commonEmployee.YearToDateValues.TaxableGross = (decimal)(FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["gross_pay"].Value) + commonEmployee.PreviousEmploymentGrossTaxable);
                commonEmployee.YearToDateValues.TaxPaid = (decimal)(FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["tax_paid"].Value) + commonEmployee.PreviousEmploymentTaxPaid);
                commonEmployee.YearToDateValues.ShPP = (decimal)FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["shpp"].Value);
                commonEmployee.YearToDateValues.SAP = (decimal)FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["sap"].Value);
                commonEmployee.YearToDateValues.SMP = (decimal)FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["smp"].Value);
                commonEmployee.YearToDateValues.SPP = (decimal)FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["spp"].Value);
                commonEmployee.YearToDateValues.SPBP = (decimal)FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["spbp"].Value);
                commonEmployee.YearToDateValues.StudentLoan = (decimal)FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["student_loan"].Value);
                commonEmployee.YearToDateValues.PostgraduateLoan = (decimal)FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["post_graduate_loan"].Value);
                // SNCP is read only for company years 2025 and later, and a null conversion
                // becomes 0; for earlier years the field is left as it was.
                if (commonEmployee.Company.Year >= 2025)
                {
                    commonEmployee.YearToDateValues.SNCP = FlexiPayExtensions.ConvertToSafe<decimal>(fpemployee.year_to_dates["sncp"].Value) ?? 0m;
                }
                PopulateNIYTDTotals(commonEmployee, fpemployee);
            }
            catch (Exception ex)
            {
                _commonAudit.Add(ex.Message + Environment.NewLine + ex.StackTrace, APIAuditLevel.Error);
                // A bare throw after auditing keeps the original stack trace for the caller.
                throw;
            }
            return true;
        }
    }
}
