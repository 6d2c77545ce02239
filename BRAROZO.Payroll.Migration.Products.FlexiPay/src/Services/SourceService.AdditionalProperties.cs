/*
 * Copies extra employee fields from a dynamic source record onto a CommonEmployee: three
 * properties that are filled only when the company database year version is at least 2022, plus
 * expatriate details and the starter declaration. Each method writes any exception's message and
 * stack trace to the trace and to _commonAudit at error level, then rethrows it.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        private void PopulateAdditonalProperties(CommonPayroll commonPayroll, dynamic employee, CommonEmployee commonEmployee)
        {
            try
            {
                // Year versions below 2022 skip the call, so 2021 leaves all three properties at
                // whatever they held before.
                if (commonPayroll.Company.DatabaseYearVersion >= 2022)
                    PopulatePropertiesfor2022Onwards(commonEmployee, employee);
            }
            catch (Exception e)
            {
                (e.Message + Environment.NewLine + e.StackTrace).DoTrace(DateTime.Now);
                _commonAudit.Add(e.Message + Environment.NewLine + e.StackTrace, APIAuditLevel.Error);
                // The bare throw keeps the original stack trace; a failure raised in
                // PopulatePropertiesfor2022Onwards is traced and audited there and again here.
                throw;
            }
        }

        private void PopulatePropertiesfor2022Onwards(CommonEmployee commonEmployee, dynamic employee)
        {
            try
            {
                // A missing or null value falls back to a default: DateTime.MinValue for the date,
                // false for both flags.
                commonEmployee.FirstCivilianEmploymentDate = employee["first_civilian_employment_date"].Value ?? DateTime.MinValue;
                commonEmployee.IsWorkingInFreeport = employee["is_working_in_freeport"].Value ?? false;
                commonEmployee.IsVeteran = employee["is_veteran"].Value ?? false;
            }
            catch (Exception e)
            {
                (e.Message + Environment.NewLine + e.StackTrace).DoTrace(DateTime.Now);
                _commonAudit.Add(e.Message + Environment.NewLine + e.StackTrace, APIAuditLevel.Error);
                throw;
            }
        }
        private void PopulateEmployeeStarterDeclarations(CommonEmployee commonEmployee, dynamic employee)
        {
            try
            {
                // Expat details are set first, so if that call throws, StarterDeclaration stays
                // unassigned.
                this.PopulateCommonEmployeeExpat(commonEmployee, employee);
                commonEmployee.StarterDeclaration = employee["starter_declaration"].ToString();
            }
            catch (Exception e)
            {
                (e.Message + Environment.NewLine + e.StackTrace).DoTrace(DateTime.Now);
                _commonAudit.Add(e.Message + Environment.NewLine + e.StackTrace, APIAuditLevel.Error);
                throw;
            }
        }
    }
}
