using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        //class for grouping paygroup and its employees
        //need for avoiding duplicates (the company will contain employee from another company, because of paygroup)
        internal partial class FlexiPayPayGroup
        {
            /// <summary>
            /// When PayGroup is null the code is null, so that group never matches a non-null code.
            /// </summary>
            public string PayGroupCode => PayGroup?["group_ref"].ToString();
            public List<string> EmployeesCodesFromThisCompany { get; set; } //separately for comparing, because only by it can be checked if it's in the company
            public List<dynamic> Employees { get; set; } //for migration every employee with its data in current paygroup 

            public FlexiPayPayGroup()
            {
                EmployeesCodesFromThisCompany = new List<string>();
                Employees = new List<dynamic>();
            }
        }

        internal class FlexiPayPayGroupSetup : List<FlexiPayPayGroup>
        {
            public void AddEmployeeToPayGroup(dynamic employee)
            {
                // The employee's "pay_group" is compared as text with each group's "group_ref". If
                // two groups share a code, the first one added wins.
                FlexiPayPayGroup payGroup = this.FirstOrDefault(x => x.PayGroupCode == employee["pay_group"].ToString());
                payGroup.Employees.Add(employee);
            }

            public dynamic FindEmployee(string paygroupCode, string employeeCode)
            {
                // An unknown pay group code gives null, the same result as an unknown employee.
                var paygroup = this.FirstOrDefault(x => x.PayGroupCode == paygroupCode);
                // Employees can hold staff of another company that shares this pay group, so only
                // codes listed for this company are looked up. Anyone else gets null even when
                // present in Employees.
                if (paygroup != null && paygroup.EmployeesCodesFromThisCompany.Contains(employeeCode))
                {
                    return paygroup.Employees.Find(emp => emp["payroll_ref"].ToString() == employeeCode) ?? null;
                }

                return null;
            }
        }
    }
}
