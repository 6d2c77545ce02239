/*
 * Maps employee records from a Quanelin export onto the common payroll model. The public
 * GetEmployees calls an overload with the company id and then reads the shared field
 * _quanelinGetEmployeeResponseEmployees, so that field must be filled by the time the overload
 * returns. For each exported employee, PopulateEmployees reads values by fixed position in
 * ExportVariableValues and hands the record to helper methods for starter declarations, extras,
 * working pattern, pension, year-to-date and EVC data. Some fields are derived from fields set
 * earlier in the same loop, so the order of assignments matters.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;

using BRAROZO.Payroll.Migration.CommonAPI;

#endregion

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services
{
    public partial class SourceService
    {
        public bool GetEmployees(CommonPayroll commonPayroll)
        {
            // The overload is called with the company id; what it stores in the shared field
            // decides whether any employees are populated.
            GetEmployees(commonPayroll.Company.Id, commonPayroll);
            // When the shared field is null, no employees are added, yet the method still returns
            // true.
            if (_quanelinGetEmployeeResponseEmployees != null) PopulateEmployees(commonPayroll);
            return true;
        }

        /// <summary>
        /// Returns true on every path that completes, so failures appear only as exceptions, such
        /// as an export row with fewer values than the highest index read.
        /// </summary>
        private bool PopulateEmployees(CommonPayroll commonPayroll)
        {
            foreach (var employee in _quanelinGetEmployeeResponseEmployees.GetEmployeesExport)
            {
                // Each employee is looked up in the payroll's collection by the integer at index
                // 0; the next lines overwrite that entry's fields.
                var commonEmployee = commonPayroll.Employees.Item(employee.ExportVariableValues[0].Value.ToInt(0), true, true);
                commonEmployee.Code = employee.ExportVariableValues[1].Value;
                // The value at index 1 fills both Code and EmployeeNo.
                commonEmployee.EmployeeNo = employee.ExportVariableValues[1].Value;
                commonEmployee.Forename = employee.ExportVariableValues[3].Value;
                // Index 2 holds the full forename-plus-middle-names string and index 3 the
                // forename alone, so stripping the forename's length from the front leaves the
                // middle names. This assumes index 2 starts with the forename; if index 2 is
                // no longer than the forename, no middle names are set.
                var buf = employee.ExportVariableValues[2].Value.Length > commonEmployee.Forename.Length ? employee.ExportVariableValues[2].Value.Remove(0, commonEmployee.Forename.Length) : string.Empty;
                // For example, a full name of "Jo Ann" with forename "Jo" leaves " Ann" after
                // Remove, and Trim reduces it to "Ann".
                buf = buf.Trim();
                if (buf.Length > 0) commonEmployee.Middlenames = buf;
                commonEmployee.Surname = employee.ExportVariableValues[4].Value;
                commonEmployee.Title = employee.ExportVariableValues[5].Value;
                commonEmployee.EmploymentDates.From = employee.ExportVariableValues[11].Value.ToDateTime();
                commonEmployee.NILetter = employee.ExportVariableValues[7].Value;

                // String.Contains finds substrings, so an empty NI letter is excluded before the
                // investment zone flag is set.
                commonEmployee.IsWorkingInInvestmentZone = !string.IsNullOrEmpty(commonEmployee.NILetter) && "NEKD".Contains(commonEmployee.NILetter);

                var gender = employee.ExportVariableValues[8].Value;
                // Only an exact "M" counts as male; any other value, including lower case or
                // empty, sets IsMale to false.
                commonEmployee.IsMale = gender == "M";
                
                commonEmployee.MaritalStatus = employee.ExportVariableValues[9].Value.ToMaritalStatus();
                commonEmployee.BirthDate = employee.ExportVariableValues[10].Value.ToDateTime();
                
                commonEmployee.Address.Line1 = employee.ExportVariableValues[12].Value;
                commonEmployee.Address.Line2 = employee.ExportVariableValues[13].Value;
                commonEmployee.Address.Line3 = employee.ExportVariableValues[14].Value;
                commonEmployee.Address.Line4 = employee.ExportVariableValues[15].Value;
                commonEmployee.Address.Postcode = employee.ExportVariableValues[16].Value;
                commonEmployee.Address.Country = employee.ExportVariableValues[17].Value;
                //Workplace Address Postcode
                commonEmployee.WorkplacePostcode = employee.ExportVariableValues[376].Value;
                commonEmployee.Email = employee.ExportVariableValues[18].Value;
                
                commonEmployee.PayBasis = employee.ExportVariableValues[19].Value.ToCommonPayBasis();
                commonEmployee.PeriodSalary = employee.ExportVariableValues[20].Value.ToDecimal();
                commonEmployee.DefaultHourlyAmount = employee.ExportVariableValues[21].Value.ToDecimal();
                commonEmployee.DefaultHoursWorkedInPeriod = employee.ExportVariableValues[22].Value.ToDecimal();
                commonEmployee.DefaultHoursWorkedInPeriodAdjusted = false;
                // Every employee gets the fixed pay code "BASIC" for default hours.
                commonEmployee.DefaultHoursPayCode = "BASIC";
                // A value starting with "TN" is skipped, leaving NINo as it was before this loop.
                if (!employee.ExportVariableValues[23].Value.StartsWith("TN"))
                    commonEmployee.NINo = employee.ExportVariableValues[23].Value;
                
                commonEmployee.TaxCode = employee.ExportVariableValues[24].Value;
                commonEmployee.IsWeek1Month1 = employee.ExportVariableValues[25].Value.ToBool();
                commonEmployee.PassportNo = employee.ExportVariableValues[26].Value;
                var deceasedDate = employee.ExportVariableValues[27].Value.ToDateTime();
                // DateTime.MinValue is the "no date" value here, so any other parsed date marks
                // the employee as deceased.
                commonEmployee.Deceased = deceasedDate != DateTime.MinValue;
                commonEmployee.EmploymentDates.To = employee.ExportVariableValues[28].Value.ToDateTime();
                // Any non-zero amount at index 30 turns on PayAfterLeaving.
                commonEmployee.PayAfterLeaving = employee.ExportVariableValues[30].Value.ToDecimal() != decimal.Zero;

                // The department is matched by id within the company's departments; when no id
                // matches, Department becomes null.
                commonEmployee.Department = commonPayroll.Company.Departments.FirstOrDefault(dept => dept.Id == employee.ExportVariableValues[29].Value.ToInt(0));

                // This depends on NILetter having been set from index 7 earlier in the loop.
                commonEmployee.Apprentice = CommonUtils.IsApprenticeNILetter(commonEmployee.NILetter);
                commonEmployee.BankAccount = new CommonBankAccount
                {
                    Bank = new CommonBank
                    {
                        Name = employee.ExportVariableValues[31].Value,
                        BranchName = employee.ExportVariableValues[32].Value,
                        SortCode = employee.ExportVariableValues[33].Value
                    },
                    AccountNo = employee.ExportVariableValues[34].Value,
                    AccountName = employee.ExportVariableValues[35].Value,
                    Reference1 = employee.ExportVariableValues[36].Value
                };

                commonEmployee.IsDirector = employee.ExportVariableValues[37].Value.ToBool();
                // Director dates are read only when the flag is set; otherwise they keep their
                // previous values.
                if (commonEmployee.IsDirector)
                {
                    commonEmployee.DirectorStartDate = employee.ExportVariableValues[38].Value.ToDateTime();
                    commonEmployee.DirectorEndDate = employee.ExportVariableValues[39].Value.ToDateTime();
                }

                //Start Starter Declaration Info

                PopulateEmployeeStarterDeclarations(commonEmployee, employee);

                //End Starter Declaration Info

                //Start Optional Extras

                PopulateAdditonalProperties(commonPayroll, employee, commonEmployee);

                //End Optional Extras

                //Start P45

                commonEmployee.PreviousEmploymentGrossTaxable = employee.ExportVariableValues[51].Value.ToDecimal();
                // Previous-employment pay and tax come from indexes 51 and 52 as decimals.
                commonEmployee.PreviousEmploymentTaxPaid = employee.ExportVariableValues[52].Value.ToDecimal();

                // End P45

                commonEmployee.IrregularPayment = employee.ExportVariableValues[53].Value.ToBool();
                commonEmployee.OffPayrollWorker = employee.ExportVariableValues[54].Value.ToBool();
                commonEmployee.RTIPaymentnonIndividual = employee.ExportVariableValues[55].Value.ToBool();

                commonEmployee.PaymentMethod = employee.ExportVariableValues[56].Value.ToPaymentMethod();
                // This is derived from DefaultHoursWorkedInPeriod, so it must come after that
                // value is set from index 22.
                commonEmployee.HoursNormallyWorked = commonEmployee.DefaultHoursWorkedInPeriod.ToHoursWorked();
                commonEmployee.WithholdTaxRefundIfPayIsZero = employee.ExportVariableValues[57].Value.ToBool();
                var holAllowance = employee.ExportVariableValues[58].Value.ToDecimal();
                // A zero allowance at index 58 falls back to the company default, while the
                // holiday period always comes from the company.
                commonEmployee.EmployeeHolidaySettings = new CommonEmployeeHolidaySettings
                {
                    HolidayAllowance = holAllowance != 0M ? holAllowance : commonEmployee.Payroll.Company.DefaultHolidayAllowance,
                    HolidayPeriod = commonEmployee.Payroll.Company.DefaultHolidayPeriod
                };
                // HolidayLeft is set after the settings object is built, because building it
                // replaces any earlier settings.
                commonEmployee.EmployeeHolidaySettings.HolidayLeft = employee.ExportVariableValues[59].Value.ToDecimal();

                PopulateSSPWorkingPattern(commonEmployee.WorkingPattern, employee.ExportVariableValues[60].Value);

                // Auto-enrolment details receive the payroll's company, then contributions are
                // filled for the same employee.
                PopulateEmployeeAEDetails(commonEmployee.PensionDetails, commonPayroll.Company, employee);
                PopulateEmployeePensionContributions(commonEmployee, employee);



                // ***** YTDs & SLC loan

                PopulateEmployeeYearToDates(commonEmployee, employee);

                var sl1 = employee.ExportVariableValues[252].Value.ToDateTime();
                var sl2 = employee.ExportVariableValues[253].Value.ToDateTime();
                commonEmployee.StudentLoan.From = sl1;
                commonEmployee.StudentLoan.To = sl2;
                // The loan is switched on only when a start date exists and is already past, and
                // the end date is either absent or still in the future. For example, a start date
                // a year ago with no end date enables it. Enabled is never set to false here.
                if (sl1 != DateTime.MinValue && sl1 < System.DateTime.Now)
                    if (sl2 == DateTime.MinValue || (sl2 != DateTime.MinValue && sl2 > DateTime.Now))
                        commonEmployee.StudentLoan.Enabled = true;

                // The plan type is the integer at index 254.
                commonEmployee.StudentLoan.PlanType = employee.ExportVariableValues[254].Value.ToInt(0);

                var pg1 = employee.ExportVariableValues[255].Value.ToDateTime();
                var pg2 = employee.ExportVariableValues[256].Value.ToDateTime();
                commonEmployee.PostgraduateLoan.From = pg1;
                commonEmployee.PostgraduateLoan.To = pg2;
                // The postgraduate loan uses the same rule as the student loan, with dates from
                // indexes 255 and 256.
                if (pg1 != DateTime.MinValue && pg1 < System.DateTime.Now)
                    if (pg2 == DateTime.MinValue || (pg2 != DateTime.MinValue && pg2 > DateTime.Now))
                        commonEmployee.PostgraduateLoan.Enabled = true;

                // EVC settings are filled last, after all other employee fields.
                PopulateEmployeeEvcSettings(commonEmployee, employee);
            }

            // Reached after every exported employee has been processed.
            return true;
        }
    }
}
