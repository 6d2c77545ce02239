/*
 * Reads FlexiPay source data to fill in employee benefits and to build the company's payrolls from
 * pay groups. GetPayrolls resets the shared pay-group setup, the employee cache and the payroll
 * counter, loads pay groups from the API, then loads employees, and only then creates payrolls for
 * pay groups that have employees from this company. GetEmployeeBenefits finds its employee in
 * _currentEmployees, the cache that GetPayrolls resets before loading employees. Benefits whose
 * template's p11d_section is cars_and_fuel are skipped; every other benefit goes to
 * PopulateEmployeeBenefit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using System.Dynamic;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        public bool GetEmployeeBenefits(CommonEmployee commonEmployee)
        {

            dynamic employee = FindEmployeeByPayrollRef(commonEmployee.Code);

            // An employee not in the cache gets a warning but the method still returns true, so
            // the caller carries on.
            if (employee == null)
            {
                commonEmployee.WarningsToAdd.Add(new CommonMessage
                {
                    Message = $"Employee [{commonEmployee.Code}] unable to check for Employee Benefits"
                });
                return true;
            }

            List<dynamic> benefits = GetComplexNodeList(employee, "benefits");

            if (benefits != null && benefits.Count > 0)
            {
                foreach (var benefit in benefits)
                {
                    // The check ignores case, so a section of "Cars_And_Fuel" is skipped too.
                    if (!((string)benefit["benefit_template"]["p11d_section"].Value).Equals("cars_and_fuel", StringComparison.CurrentCultureIgnoreCase))
                    {
                        PopulateEmployeeBenefit(commonEmployee, benefit);
                    }
                }
            }

            return true;
        }
        
        private object FindEmployeeByPayrollRef(string commonEmployeeCode)
        {
            try
            {
                // Matching ignores case, so a payroll_ref of "ab12" finds employee "AB12". Any
                // record without a payroll_ref is skipped; any exception, such as a null code, returns null.
                return _currentEmployees.FirstOrDefault(x => ((string)((dynamic)x)["payroll_ref"]?.Value)?.ToLower() == commonEmployeeCode.ToLower());
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool GetEmployeeNonStatutoryLeaves(CommonEmployee commonEmployee)
        {

            return true;
        }
        
        /// <summary>
        /// Sets Monday to Friday as working days; Saturday and Sunday are left as they were.
        /// </summary>
        private static void PopulateSSPWorkingPattern(CommonEmployeeWorkingPattern workingPattern)
        {
			workingPattern.Monday = true;
			workingPattern.Tuesday = true;
			workingPattern.Wednesday = true;
			workingPattern.Thursday = true;
            workingPattern.Friday = true;
        }

        public bool GetPayrolls(CommonCompany commonCompany)
        {
            // Payroll numbering restarts at 1 on each call.
            payrollId = 0;
			
			_flexiPayPayGroups = new FlexiPayPayGroupSetup();

            _currentEmployees = new List<object>();

            var client = Client.Instance(_configuration.Token);

            LoadPayGroupsFromFlexiPayApi(client);

            LoadEmployeesForPayGroups(commonCompany, client);

            foreach (var payGroupSetup in _flexiPayPayGroups)
            {
                if (payGroupSetup.EmployeesCodesFromThisCompany.Any())
                {
                    // The counter only advances for pay groups with employees, so groups A
                    // (empty), B and C become payrolls 1 and 2.
                    payrollId++;

                    var payroll = commonCompany.Payrolls.Item(payrollId, true, true);
                    payroll.Frequency = FlexiPayExtensions.ToPayFrequency(payGroupSetup.PayGroup["pay_period"].ToString());
                    payroll.Name = payGroupSetup.PayGroup["description"].ToString();
                    payroll.Code = payGroupSetup.PayGroupCode;
                    // Counts the company's payrolls whose Frequency equals this payroll's.
                    payroll.OccurenceOfFrequency =
                        commonCompany.Payrolls
                            .Where(p => p.Frequency == payroll.Frequency).Count();
                    payroll.Year =
                        commonCompany.DatabaseYearVersion;
                }
            }



            return true;
        }

        private void LoadPayGroupsFromFlexiPayApi(Client client)
        {
            // The content is parsed as a JSON list, and each element is wrapped in a
            // FlexiPayPayGroup and added in the order the API returned it.
            var response = client.GetResponse("directories/" + _configuration.SourceApiDirectory + "/pay_groups").Content;

            response.JConvert<List<dynamic>>().ForEach(pg =>
            {
                _flexiPayPayGroups.Add(new FlexiPayPayGroup {PayGroup = pg});
            });
        }
    }
}
