/*
 * Reads payroll data into common company and employee objects. The company-level narrative,
 * default and cost-centre steps read nothing and report success. The attachment step finds the
 * employee by payroll code and hands each "aoes" child node to PopulateEmployeeAttachment.
 */
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Returns true without reading or changing anything, as do the next two methods.
        /// </summary>
        public bool GetNarratives(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetEmployeeDefaults(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetCostCentres(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetEmployeeAttachments(CommonEmployee commonEmployee)
        {
            dynamic employee = FindEmployeeByPayrollRef(commonEmployee.Code);
            // An employee who cannot be found only adds a warning, and the method still returns
            // true.
            if (employee == null)
            {
                commonEmployee.WarningsToAdd.Add(new CommonAPI.Audit.CommonMessage
                {
                    Message = "Employee [" + commonEmployee.Code + "] unable to check for Employee Attachments"
                });
                return true;
            }

            List<dynamic> employeeAttachments = GetComplexNodeList(employee, "aoes");
            // A null or empty list adds no attachments.
            if (employeeAttachments != null && employeeAttachments.Count > 0)
            {
                foreach (var employeeAttachment in employeeAttachments)
                {
                    PopulateEmployeeAttachment(commonEmployee, employeeAttachment);
                }
            }
            
            return true;
        }
    }
}
