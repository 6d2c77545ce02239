/*
 * Copies the expatriate and director flags from a dynamic source employee record onto a
 * CommonEmployee. Each method writes fields only when its flag is true, so otherwise the target
 * keeps its existing values. Any exception is traced and added to the audit as an error, then
 * rethrown to the caller.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;


namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService {
        #region Populate CommonEmployee

        /// <summary>
        /// Populates the CommonEmployee Expatriate.
        /// </summary>
        /// <param name="commonEmployee">The common employee.</param>
        /// <param name="employee">The employee.</param>
        private void PopulateCommonEmployeeExpat(CommonEmployee commonEmployee, dynamic employee)
        {
            try
            {
                // A true value in either field is enough to mark the employee as seconded.
                if (employee["eea_citzen"].Value == true || employee["epm6_scheme"].Value == true)
                {
                    commonEmployee.Seconded = true;
                    commonEmployee.OverseasSecondmentStatus = OverseasSecondmentStatus.NotAvailable;
                    // The raw values are copied, so one of these two flags can still be false
                    // here.
                    commonEmployee.EEACitizen = employee["eea_citzen"].Value;
                    commonEmployee.EPM6Scheme = employee["epm6_scheme"].Value;
                }
            }
            catch (Exception ex)
            {
                (ex.Message + Environment.NewLine + ex.StackTrace).DoTrace(DateTime.Now);
                _commonAudit.Add(ex.Message + Environment.NewLine + ex.StackTrace, APIAuditLevel.Error);
                // Bare throw keeps the original stack trace.
                throw;
            }

        }

        #region Employee Directorship

        private void PopulateEmployeeDirectorship(CommonEmployee commonEmployee, dynamic employee)
        {
            try
            {
                // A null director value counts as not a director.
                if ((employee["director"].Value ?? false) == true)
                {
                    commonEmployee.IsDirector = true;
                    commonEmployee.IsAlternativeDirector = employee["alternative_director_ni_calculation"].Value ?? false;
                    // A missing start date becomes DateTime.MinValue rather than null.
                    commonEmployee.DirectorStartDate = employee["director_start_date"].Value ?? DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                (ex.Message + Environment.NewLine + ex.StackTrace).DoTrace(DateTime.Now);
                _commonAudit.Add(ex.Message + Environment.NewLine + ex.StackTrace, APIAuditLevel.Error);
                // The caller still sees the failure after it has been audited.
                throw;
            }
        }
        #endregion
        #endregion
    }
}
