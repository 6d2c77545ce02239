using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Config;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    /// <summary>
    /// A class to process the fetching of information from the source location.
    /// </summary>
    [Serializable]
    public partial class SourceService
    {
        private dynamic _fpPayCodes;
        private FlexiPayConfig _config;
        private List<dynamic> _currentEmployees;
        private FlexiPayPayGroupSetup _flexiPayPayGroups;
        private int payrollId;
        private dynamic _fpCompany;
        private IConfig _configuration;
        private IAPIAuditUpgrade _commonAudit;
        
        /// <summary>
        /// Retrieve the analysis codes for the company.
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetAnalysisCodes(CommonCompany commonCompany)
        {
            // Always reports success without reading anything or changing commonCompany, so
            // callers treat analysis codes as handled.
            return true; //Not supported in API at the moment.
        }

        /// <summary>
        /// Retrieve the car allocations from the employee's cars and fuel benefits.
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <returns></returns>
        public bool GetCarAllocations(CommonEmployee commonEmployee)
        {
            // The lookup uses the common employee's Code as the payroll reference; a null result
            // means no matching source employee.
            var employee = FindEmployeeByPayrollRef(commonEmployee.Code);

            if(employee == null)
            {
                commonEmployee.WarningsToAdd.Add(new CommonMessage()
                {
                    Message = "Employee [{0}] unable to check for Car Allocations".FormatWith(commonEmployee.Code)
                });

                // A missing employee only adds a warning and still reports success, so the wider
                // migration carries on for this employee.
                return true; //This may not exist so we shouldn't throw an error.
            }

            List<dynamic> employeeBenefitsSetup = GetComplexNodeList(employee, "benefits");

            // Both a null list and an empty list mean the employee has no benefits, and the method
            // still returns true.
            if (employeeBenefitsSetup != null && employeeBenefitsSetup.Count > 0){

                foreach (var benefitSetup in employeeBenefitsSetup)
                {
                    // Only benefits whose template's p11d_section is "cars_and_fuel" become car
                    // allocations; other benefit types are skipped. The comparison ignores case
                    // but uses the current culture, and the cast assumes the template and section
                    // are always present with a string value.
                    if (((string)benefitSetup["benefit_template"]["p11d_section"].Value).Equals("cars_and_fuel", StringComparison.CurrentCultureIgnoreCase)){
                        // Each matching benefit is passed separately, so an employee with two car
                        // benefits is populated twice.
                        PopulateCarAllocationBenefit(commonEmployee, benefitSetup);
                    }
                }
            }

            return true;
        }
    }
}
