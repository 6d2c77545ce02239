/*
 * Fetches one employee record from a remote directory endpoint, parses the body into a dynamic
 * object and maps its fields onto a CommonEmployee held in the shared CommonPayroll. The parsed
 * record is also appended to the _currentEmployees list and added to a pay group through
 * _flexiPayPayGroups, both fields of this class. Bank account, directorship, starter declarations,
 * year-to-date and student loan data are filled by helper methods that receive the same employee
 * object. Any failure is traced, written to the audit at error level and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml.Serialization;

using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        #region Private Methods

        /// <summary>
        /// Returns true after mapping, or when the response status is not OK; every exception is
        /// rethrown, so the method never returns false.
        /// </summary>
        private bool PopulateEmployee(CommonPayroll commonPayroll, string directoryPath, string id)
        {
            try
            {
                var client = Client.Instance(_configuration.Token);
                var employeeResponse = client.GetResponse("directories/" + directoryPath + "/employees/" + id);
                // The body is parsed and stored in _currentEmployees before the status check, so
                // the body of a non-OK response is recorded too. The list is created on first use.
                dynamic employee = employeeResponse.Content.JConvert<dynamic>();
                if (_currentEmployees == null)
                    _currentEmployees = new List<dynamic>();

                _currentEmployees.Add(employee);
                client.Dispose();

                // With any status other than OK, no employee is created or changed in
                // commonPayroll.
                if (employeeResponse.StatusCode == HttpStatusCode.OK)
                {
                    _flexiPayPayGroups.AddEmployeeToPayGroup(employee);
                    // The payroll reference, converted to int, selects the employee in
                    // commonPayroll.Employees; the same string also fills Code and EmployeeNo.
                    CommonEmployee employeeData = commonPayroll.Employees.Item(FlexiPayExtensions.ConvertToSafe<int>(employee["payroll_ref"].ToString()), true);
                    employeeData.SourceProductPayGroup = employee["pay_group"].ToString();
                    employeeData.Code = employee["payroll_ref"].ToString();
                    employeeData.EmployeeNo = employee["payroll_ref"].ToString();
                    employeeData.Forename = employee["forename_1"].ToString();
                    employeeData.Middlenames = employee["forename_2"].ToString();
                    employeeData.Surname = employee["surname"].ToString();
                    employeeData.Title = employee["title"].ToString();
                    // Only "male" in any letter case sets IsMale; any other value, including an
                    // empty one, gives false.
                    employeeData.IsMale = employee["sex"].ToString().ToUpper() == "MALE";
                    employeeData.MaritalStatus = CommonAPI.MaritalStatus.Unknown;
                    // A null date of birth becomes DateTime.MinValue; null start and leave dates
                    // below are handled the same way.
                    employeeData.BirthDate = (DateTime?)employee["date_of_birth"].Value ?? DateTime.MinValue;
                    employeeData.Address.Line1 = employee["address"]["line_1"].ToString();
                    employeeData.Address.Line2 = employee["address"]["line_2"].ToString();
                    employeeData.Address.Line3 = employee["address"]["line_3"].ToString();
                    employeeData.Address.Line4 = employee["address"]["line_4"].ToString();
                    employeeData.Address.Postcode = employee["address"]["post_code"].ToString();
                    employeeData.Address.Country = employee["address"]["country"].ToString();
                    employeeData.Email = employee["email_address"].ToString();
                    employeeData.Payroll.Frequency = commonPayroll.Frequency;
                    employeeData.PayBasis = CommonAPI.PayBasis.Monthly;
                    // A null standard_salary is treated as 0 before conversion.
                    employeeData.PeriodSalary = FlexiPayExtensions.ConvertToSafe<decimal>(employee["standard_salary"].Value ?? 0);
                    employeeData.NINo = employee["ni_number"].ToString();
                    employeeData.NILetter = employee["ni_letter"].ToString().ToUpper();
                    employeeData.TaxCode = employee["tax_code"].ToString();
                    // Comparing with true turns a null flag into false; deceased, apprentice,
                    // irregular_payment and off_payroll_worker use the same pattern.
                    employeeData.IsWeek1Month1 = employee["is_week_1"].Value == true;
                    employeeData.PassportNo = employee["passport_number"].ToString();
                    employeeData.Deceased = employee["deceased"].Value == true;
                    employeeData.EmploymentDates.From = employee["start_date"].Value ?? DateTime.MinValue;
                    employeeData.EmploymentDates.To = employee["leave_date"].Value ?? DateTime.MinValue;

                    // A null or unconvertible department number falls back to 0, and Department
                    // stays null when no company department has a matching Id.
                    int deptNo = FlexiPayExtensions.ConvertToSafe<int?>(employee["department_number"].ToString()) ?? 0;
                    employeeData.Department = commonPayroll.Company.Departments.FirstOrDefault(dept => dept.Id == deptNo);

                    employeeData.Apprentice = employee["apprentice"].Value == true;
                    employeeData.Partner.Forename = employee["partner"]["forename_1"].ToString();
                    employeeData.Partner.Surname = employee["partner"]["surname"].ToString();
                    employeeData.Partner.NINo = employee["partner"]["ni_number"].ToString();

                    PopulateEmployeeBankAccount(employeeData, employee);
                    PopulateEmployeeDirectorship(employeeData, employee);
                    PopulateEmployeeStarterDeclarations(employeeData, employee);
                    PopulateAdditonalProperties(commonPayroll, employee, employeeData);
                    employeeData.PreviousEmploymentGrossTaxable = FlexiPayExtensions.ConvertToSafe<decimal>(employee["previous_employment_gross_taxable"].Value);
                    employeeData.PreviousEmploymentTaxPaid = FlexiPayExtensions.ConvertToSafe<decimal>(employee["previous_employment_tax_paid"].Value);
                    employeeData.IrregularPayment = employee["irregular_payment"].Value == true;
                    employeeData.OffPayrollWorker = employee["off_payroll_worker"].Value == true;
                    employeeData.PaymentMethod = FlexiPayExtensions.ToPaymentMethod(employee["payment_method"].ToString().ToLower());
                    employeeData.HoursNormallyWorked = FlexiPayExtensions.ToHoursWorked(employee["weekly_hours_worked"].ToString());
                    employeeData.AutoAdjustForLeave = false;

                    // The working pattern is built from employeeData's own WorkingPattern, not
                    // from the source record.
                    PopulateSSPWorkingPattern(employeeData.WorkingPattern);

                    PopulateEmployeeYearToDates(employeeData, employee);
                    PopulateEmployeeStudentLoans(employeeData, employee);

                    // The workplace postcode is mapped only when the company year is 2025 or
                    // later; for 2024 it is left unset.
                    if (employeeData.Company.Year >= 2025)
                        employeeData.WorkplacePostcode = employee["workplace_post_code"].ToString();
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace go to both the trace and the audit before the
                // original exception is rethrown to the caller.
                StringExtensions.DoTrace(ex.Message + Environment.NewLine + ex.StackTrace, DateTime.Now);
                _commonAudit.Add(ex.Message + Environment.NewLine + ex.StackTrace, APIAuditLevel.Error);
                throw;
            }
            return true;
        }
        #endregion
    }
}
