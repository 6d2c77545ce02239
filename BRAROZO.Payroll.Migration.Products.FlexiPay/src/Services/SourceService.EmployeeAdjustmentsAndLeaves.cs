/*
 * Loads an employee's pay adjustments and statutory leaves from the source directory API and
 * attaches them to the employee. Adjustments come from a per-employee pay_codes request: the
 * addition, deduction and deduction-from-gross arrays are joined into one list, and each item
 * becomes an employee adjustment only if its short name matches a company adjustment already
 * loaded. Leaves are read from the employee record found by payroll reference. Each public method
 * returns true in every shown path; a missing employee record is reported through the employee's
 * warnings instead.
 */
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Config;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    using Newtonsoft.Json;

    public partial class SourceService
    {
        public bool GetEmployeeAdjustments(CommonEmployee commonEmployee)
        {
            // Returns before any request when the config is absent or pay codes are switched off,
            // so the employee gets no adjustments.
            if (_config == null || _config.SkipPayCodes) return true;
            Client ApiCalls = Client.Instance(_configuration.Token);
            var payCodes = ApiCalls.GetResponse("directories/" + _configuration.SourceApiDirectory + "/pay_codes?payroll_ref=" + commonEmployee.Code).Content.JConvert<dynamic>();
            ApiCalls.Dispose();
            // The fallback gives the later merges a non-null target even when the response has no
            // additions.
            JArray employeePayAdjustments = GetJArray(payCodes, "addition") ?? new JArray();
            MergeAnotherJArray(employeePayAdjustments, GetJArray(payCodes, "deduction"));
            MergeAnotherJArray(employeePayAdjustments, GetJArray(payCodes, "deduction-from-gross"));
            if (employeePayAdjustments != null && employeePayAdjustments.Count > 0)
            {
                foreach (var employeeaAddition in employeePayAdjustments)
                {
                    PopulateAdjustment(commonEmployee, employeeaAddition);
                }
            }
            return true;
        }
        private void MergeAnotherJArray(JArray employeePayAdjustments, JArray jarrayToAdd)
        {
            if (jarrayToAdd != null)
            {
                // Merge with default settings appends the items to the end of the target array in
                // place, so the order is additions, then deductions, then deductions from gross.
                employeePayAdjustments.Merge(jarrayToAdd);
            }
        }

        private void PopulateAdjustment(CommonEmployee commonEmployee, JToken employeeaAddition)
        {
            string code = employeeaAddition["period_value_field"]["short_name"].ToString();
            var adjustment = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Code == code);
            // Stays 0 when the item has no standard value field.
            decimal value = default(decimal);
            JToken standard_value_field = employeeaAddition["standard_value_field"];
            if (standard_value_field != null)
            {
                value = standard_value_field["employee_value"].Value<decimal>();
            }

            // Pay codes with no matching company adjustment are dropped without a warning; if
            // several company adjustments share a code, FirstOrDefault takes the first.
            if (adjustment != null)
            {
                CommonEmployeeAdjustment localEmployeeAdjustment = new CommonEmployeeAdjustment()
                {
                    Id = adjustment.Id,
                    Value =  value,
                    Code = adjustment.Code,
                    AdjustmentNo = adjustment.Id,
                    Adjustment = adjustment,
                };
                commonEmployee.EmployeeAdjustments.Add(localEmployeeAdjustment);
            }

        }

        public bool GetEmployeeLoans(CommonEmployee commonEmployee)
        {
            // No loans are read; the employee is left unchanged.
            return true;
        }

        
        public bool GetEmployeeStatutoryLeaves(CommonEmployee commonEmployee)
        {
            dynamic firstEmployeeItem = FindEmployeeByPayrollRef(commonEmployee.Code);
            // A missing record adds a warning but still returns true, so later steps continue for
            // this employee.
            if (firstEmployeeItem == null)
            {
                commonEmployee.WarningsToAdd.Add(new CommonMessage { Message = "Employee [" + commonEmployee.Code + "] unable to check for Statutory Leaves" });
                return true;
            }

            List<object> employeeStatutoryLeaves = GetComplexNodeList(firstEmployeeItem, "leave");
            if (employeeStatutoryLeaves != null && employeeStatutoryLeaves.Count > 0)
            {
                foreach (dynamic empleave in employeeStatutoryLeaves)
                {
                    PopulateEmployeeStatutoryLeaves(commonEmployee, empleave);
                }
            }
            return true;
        }
    }
}
