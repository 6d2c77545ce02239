/*
 * Copies a source employee's student loan and postgraduate loan settings from a dynamic record
 * onto the common employee model. Each method reads the enabled flag and the start and end dates,
 * turning missing dates into DateTime.MinValue. It writes them only when the loan is enabled or
 * either date falls on or after 6 April of the payroll year. Any failure is traced, added to the
 * shared audit as an error and rethrown.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Gets the Employee's Student Loan details.
        /// </summary>
        private void PopulateEmployeeStudentLoan(CommonEmployee commonEmployee, dynamic fpemployee)
        {
            try
            {
                var sl = fpemployee["student_loan"];
                // The flag is compared as lowercase text, so any value whose string form is not
                // "true", such as "yes", counts as disabled.
                bool isEnabled = sl["enabled"].ToString().ToLower() == "true";
                // A null date becomes DateTime.MinValue, which can never pass the 6 April checks
                // below.
                var slf = (sl["start_date"].Value ?? DateTime.MinValue);
                var slt = (sl["end_date"].Value ?? DateTime.MinValue);

                DateTime from = slf;
                DateTime to = slt;
                string slpt = sl["plan_type"].ToString().ToLower();

                // A disabled plan with both dates before 6 April of the payroll year copies
                // nothing, so the employee's existing student loan values stay unchanged.
                if (isEnabled || from >= new DateTime(commonEmployee.Payroll.Year, 04, 06) || to >= new DateTime(commonEmployee.Payroll.Year, 04, 06))
                {
                    commonEmployee.StudentLoan.Enabled = isEnabled;
                    commonEmployee.StudentLoan.From = from;
                    commonEmployee.StudentLoan.To = to;
                    commonEmployee.StudentLoan.PlanType = slpt.ToStudentLoanPlanType();
                }
            }
            catch (Exception ex)
            {
                (ex.Message + Environment.NewLine + ex.StackTrace).DoTrace(DateTime.Now);
                _commonAudit.Add(ex.Message + Environment.NewLine + ex.StackTrace, APIAuditLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Gets the Employee's Post Graduate Loan details.
        /// </summary>
        private void PopulateEmployeePostGraduateLoan(CommonEmployee commonEmployee, dynamic fpemployee)
        {
            try
            {
                var pgl = fpemployee["post_graduate_loan"];
                // Unlike the student loan flag, the raw value is cast, so null means disabled and
                // a non-boolean value throws into the catch below.
                bool isEnabled = (bool)(pgl["enabled"].Value ?? false);
                var pglf = (pgl["start_date"].Value ?? DateTime.MinValue);
                var pglt = (pgl["end_date"].Value ?? DateTime.MinValue);

                DateTime from = pglf;
                DateTime to = pglt;

                if (isEnabled || from >= new DateTime(commonEmployee.Payroll.Year, 04, 06) || to >= new DateTime(commonEmployee.Payroll.Year, 04, 06))
                {
                    commonEmployee.PostgraduateLoan.Enabled = isEnabled;
                    commonEmployee.PostgraduateLoan.From = from;
                    commonEmployee.PostgraduateLoan.To = to;
                }
            }
            catch (Exception ex)
            {
                (ex.Message + Environment.NewLine + ex.StackTrace).DoTrace(DateTime.Now);
                _commonAudit.Add(ex.Message + Environment.NewLine + ex.StackTrace, APIAuditLevel.Error);
                // Rethrowing after auditing still lets the caller see the failure.
                throw;
            }
        }
    }
}
