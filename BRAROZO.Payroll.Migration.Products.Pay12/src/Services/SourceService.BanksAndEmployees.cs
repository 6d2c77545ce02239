/*
 * Maps rows from the source payroll database onto the common migration model: bank accounts onto
 * the company, and employees, with their tags, salary, dates and many sub-settings, onto the
 * payroll. GetBankAccounts and GetEmployees each hand a SELECT and a per-row callback to
 * PopulateItems, and the callback copies reader columns onto the item. PopulateEmployee fills the
 * simple fields first and then calls a fixed sequence of helpers, some of which depend on fields
 * set earlier in the same row. Pension fund output settings and tag codes are resolved through
 * extra single-value queries on the shared _connection and through the _tagCodes set kept across
 * rows.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Pay12.Services
{
    public partial class SourceService 
    {
        private void PopulateOutputFileFields(string fileType, CommonPensionFund commonPensionFund, OleDbDataReader dataReader)
        {
            // Spaces are removed and the text is upper-cased before matching, so "Standard Life"
            // and "standardlife" both hit the STANDARDLIFE case. A file type matching no case
            // leaves the fund unchanged.
            switch (fileType.Replace(" ", "").ToUpper())
            {
                case "NEST":
                case "STANDARDLIFE":
                case "STANDARDLIFEG2G":
                    commonPensionFund.RequiresWorkerGroups = true;
                    break;

                case "AVIVA":
                case "FRIENDSLIFE":
                    commonPensionFund.AccountNo = dataReader.Read<string>("PensionOutputFile1");
                    break;

                case "NOW":
                case "NOW1.3":
                    commonPensionFund.AccountNo = dataReader.Read<string>("PensionOutputFile1");
                    commonPensionFund.PapdisProviderId = dataReader.Read<string>("PensionOutputFile2");
                    // The employer id comes from the AEPaymentSource column of the Payroll table,
                    // not from this reader row.
                    commonPensionFund.PapdisEmployerId = GetDefaultAEDefaultFromPayroll("AEPaymentSource");
                    break;
                case "PEOPLESPENSION":
                case "PEOPLESPENSIONV8.1":
                    // PensionUniqueID is a member of this partial class, not a reader column, so
                    // the same value is used for every fund of this type. It is then copied into
                    // the provider id.
                    commonPensionFund.AccountNo = PensionUniqueID;
                    commonPensionFund.PapdisProviderId = commonPensionFund.AccountNo;
                    // The Payroll table's PensionOutputFile1 takes precedence over this row's
                    // PensionOutputFile1 (see GetAEWorkerGroup).
                    commonPensionFund.PapdisEmployerId = GetAEWorkerGroup(dataReader.Read<string>("PensionOutputFile1"));
                    break;

                case "SCOTTISHWIDOWS":
                case "SCOTTISHWIDOWSV3":
                    commonPensionFund.AccountNo = dataReader.Read<string>("PensionOutputFile1");
                    commonPensionFund.PapdisProviderId = commonPensionFund.AccountNo;
                    commonPensionFund.PapdisEmployerId = dataReader.Read<string>("PensionOutputFile2");
                    break;

                case "SMARTPENSIONSPAPDIS":
                    commonPensionFund.FundUniqueId = dataReader.Read<string>("PensionOutputFile1");
                    break;
            }
        }

        private string GetDefaultAEDefaultFromPayroll(string field)
        {
            // The field name is inserted directly as the column name, so callers must pass a real
            // Payroll column. TOP 1 without ORDER BY reads whichever row the database returns
            // first.
            return DataExtensions.SelectDBValue<string>(ref _connection, $"SELECT TOP 1 {field} FROM Payroll");
        }

        private string GetAEWorkerGroup(string aeWorkerGroupFromPayElementTable)
        {
            // Payroll-level setting wins when present. Only when it is blank does the value passed
            // from the pay element row get used.
            var aeDefaultDetails = GetDefaultAEDefaultFromPayroll("PensionOutputFile1");

            if (!aeDefaultDetails.IsBlank())
            {
                return aeDefaultDetails;
            }
            return aeWorkerGroupFromPayElementTable;
        }

        private PensionFundFileTypeInclude FileTypeInclude(string type)
        {
            // Matching is exact and case-sensitive, so "allemployees" or any unknown or null text
            // falls to None.
            switch (type)
            {
                case "AllEmployees":
                    return PensionFundFileTypeInclude.AllEmployees;
                case "ThisFundOnly":
                    return PensionFundFileTypeInclude.ThisFundOnly;
                case "ThisFundAndNoFund":
                    return PensionFundFileTypeInclude.ThisFundAndNoFund;
                default:
                    return PensionFundFileTypeInclude.None;
            }
        }

        public bool GetBankAccounts(CommonCompany commonCompany)
        {
            const string select = @"SELECT 
                AccountNumber,
                SortCode, 
                AccountName
            FROM BankAccount";

            // PopulateItems receives PopulateBankAccount as the per-row callback that writes each
            // row onto the company.
            return this.PopulateItems(commonCompany, select, PopulateBankAccount);
        }

        private bool PopulateBankAccount(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Every row asks for the same key 0, unlike employees, which are keyed by EmployeeID.
            var commonBankAccount = commonCompany.BankAccounts.Item(0, true, true);

            commonBankAccount.Bank.SortCode = dataReader.Read<string>("SortCode"); //Map this value to the SortCode property of the CommonBankAccount class
            commonBankAccount.AccountName = dataReader.Read<string>("AccountName");
            commonBankAccount.AccountNo = dataReader.Read<string>("AccountNumber");
            
            return true;
        }

        public bool GetBanks(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetEmployees(CommonPayroll commonPayroll)
        {
            // _tagCodes holds the tag codes made so far and is passed to CreateCode so new codes
            // stay unique. Clearing it here stops codes from an earlier run affecting this run.
            _tagCodes.Clear();
            return this.PopulateItems(commonPayroll, EmployeeSQLBuilder(commonPayroll), PopulateEmployee);
        }

        private bool PopulateEmployee(CommonPayroll commonPayroll, OleDbDataReader dataReader)
        {
            // Employees are keyed by the source EmployeeID.
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EmployeeID"), true, true);
            commonEmployee.Code = dataReader.Read<string>("EmployeeCode");
	        // Code and EmployeeNo both take EmployeeCode, so the two always match after migration.
	        commonEmployee.EmployeeNo = dataReader.Read<string>("EmployeeCode");
	        // The single Forenames column is split: the first name goes to Forename and the rest
	        // to Middlenames.
	        commonEmployee.Forename = dataReader.Read<string>("Forenames").GetFirstname();
            commonEmployee.Middlenames = dataReader.Read<string>("Forenames").GetMiddleNames();
            commonEmployee.Surname = dataReader.Read<string>("Surname");
            commonEmployee.Title = dataReader.Read<string>("Title");
            // A null Gender gives false through the null-conditional, as does any value other than
            // "M" in any case.
            commonEmployee.IsMale = dataReader.Read<string>("Gender")?.ToUpper() == "M";
            commonEmployee.MaritalStatus = dataReader.Read<string>("MaritalStatus").ToMaritalStatus();
            commonEmployee.BirthDate = dataReader.Read<DateTime>("DOB"); 
            commonEmployee.PreviousSurname = dataReader.Read<string>("PreviousName");
            commonEmployee.Address.Line1 = dataReader.Read<string>("Address1");
            commonEmployee.Address.Line2 = dataReader.Read<string>("Address2");
            commonEmployee.Address.Line3 = dataReader.Read<string>("Address3");
            commonEmployee.Address.Line4 = dataReader.Read<string>("Address4");
            commonEmployee.Address.Postcode = dataReader.Read<string>("Postcode");
            commonEmployee.Address.Country = dataReader.Read<string>("Country");
            commonEmployee.Telephone = dataReader.Read<string>("homePhone");
            commonEmployee.Mobile = dataReader.Read<string>("MobilePhone");
            commonEmployee.Email = dataReader.Read<string>("EMail");
            commonEmployee.NINo = dataReader.Read<string>("NINumber");
            commonEmployee.NILetter = dataReader.Read<string>("NITable");
            commonEmployee.TaxCode = dataReader.Read<string>("TaxCode");
            commonEmployee.PassportNo = dataReader.Read<string>("Passport")?.Trim();
	        // Payslip emailing is switched on only when an email address exists. PDF password
	        // protection below follows the same rule for ReportPassword.
	        commonEmployee.EmailPayslip = !commonEmployee.Email.IsBlank();
	        commonEmployee.PdfPassword = dataReader.Read<string>("ReportPassword");
	        commonEmployee.PasswordProtectPayslip = !commonEmployee.PdfPassword.IsBlank();
            commonEmployee.Partner.Forename = dataReader.Read<string>("PartnersForenames").GetFirstname();
            commonEmployee.Partner.Surname = dataReader.Read<string>("PartnersSurname");
            commonEmployee.Partner.Initials = dataReader.Read<string>("PartnersForenames").GetInitials();
            commonEmployee.Partner.NINo = dataReader.Read<string>("PartnersNINO");
            // Frequency must be set here, before GetPeriodSalary runs below, because the salary
            // conversion reads Payroll.Frequency.
            commonEmployee.Payroll.Frequency = dataReader.Read<string>("Frequency").ToFrequency();

            // Columns Tag1 to Tag4 are read in turn. Blank ones are skipped inside CreateTag.
            for (int num = 1; num <= 4; num++)
            {
                CreateTag(commonEmployee, dataReader.Read<string>("Tag" + num));
            }

            commonEmployee.JobTitle = dataReader.Read<string>("JobTitle");
            // Blank dates are skipped so EmploymentDates keeps its existing values instead of
            // receiving an empty date.
            if (!dataReader.Read<DateTime>("Joined").IsBlank())
            {
                commonEmployee.EmploymentDates.From = dataReader.Read<DateTime>("Joined"); 
            }
            if (!dataReader.Read<DateTime>("LeavingDate").IsBlank())
            {
                commonEmployee.EmploymentDates.To = dataReader.Read<DateTime>("LeavingDate"); 
            }

            commonEmployee.StarterDeclaration = dataReader.Read<string>("P46TickedOption");
            // Apprentice is derived from the NI letter as read, before
            // PopulateCommonEmployeePensionerPayroll may change it.
            commonEmployee.Apprentice = CommonUtils.IsApprenticeNILetter(commonEmployee.NILetter);
            // Any non-blank Died date marks the employee deceased. The date itself is not stored.
            commonEmployee.Deceased = !dataReader.Read<DateTime>("Died").IsBlank();

            // Departments are matched by exact name against those already loaded on the company.
            // No match leaves Department null.
            commonEmployee.Department = commonPayroll.Company.Departments.FirstOrDefault(dept => dept.Name == dataReader.Read<string>("Department"));

            commonEmployee.PayBasis = PayBasis.Monthly;
            // GetPeriodSalary queries FixedPayElement by commonEmployee.Id and also writes
            // PeriodSalary as an annual figure. This assignment then replaces that with the
            // per-period value it returns.
            commonEmployee.PeriodSalary = GetPeriodSalary(commonEmployee);
            commonEmployee.DefaultHoursWorkedInPeriodAdjusted = false;
            commonEmployee.DefaultHoursPayCode = "BASIC";
            commonEmployee.IsWeek1Month1 = dataReader.Read<bool>("TaxBasis");
            commonEmployee.IrregularPayment = dataReader.Read<bool>("Irregular");
            commonEmployee.OffPayrollWorker = dataReader.Read<bool>("OffPayroll");
	        commonEmployee.RTIPaymentnonIndividual = false;
            commonEmployee.PaymentMethod = dataReader.Read<string>("PaymentMethod").ToPaymentMethod();
            commonEmployee.HoursNormallyWorked = dataReader.Read<string>("RTIHours").ToHoursWorked();
	        commonEmployee.WithholdTaxRefundIfPayIsZero = dataReader.Read<bool>("PermitZeroGrossCalc");
	        var p45DateLeftPrevious = dataReader.Read<DateTime>("P45DateLeftPrevious");
	        // P45 figures are taken only when a leaving date exists and falls in the same tax year
	        // as the payroll. Previous-employment amounts from other years are ignored.
	        if (p45DateLeftPrevious.IsNotMinValue() && p45DateLeftPrevious.TaxYear() == commonEmployee.Payroll.Year)
	        {
		        commonEmployee.PreviousEmploymentGrossTaxable = dataReader.Read<decimal>("P45TaxablePay");
		        commonEmployee.PreviousEmploymentTaxPaid = dataReader.Read<decimal>("P45Tax");
	        }
			PopulateEmployeeBankAccount(commonEmployee, dataReader);
            PopulateCommonEmployeeExpat(commonEmployee, dataReader);
            // This runs before PopulateAdditonalProperties, so the veteran check there reads
            // NILetter after ChangePensionerNILetter has had its turn.
            PopulateCommonEmployeePensionerPayroll(commonEmployee, dataReader);
            PopulateCommonEmployeeCISSubcontractor(commonEmployee, dataReader);
            PopulateEmployeeDirectorship(commonEmployee, dataReader);
            PopulateAdditonalProperties(commonPayroll, dataReader, commonEmployee);
            PopulateSSPWorkingPattern(commonEmployee.WorkingPattern, dataReader);
            PopulateEmployeeHolidaySetUp(commonEmployee, dataReader);
            PopulateEmployeeEvcSettings(commonEmployee);
            PopulateEmployeeStudentLoans(commonEmployee, dataReader);
            PopulateEmployeeAEDetails(commonEmployee, dataReader);
            PopulateEmployeeYearToDates(commonEmployee);
            return true;
        }

        /// <summary>
        /// The first time a name appears, a unique code is made and the company tag is created.
        /// Later uses reuse the company tag's code, so CreateTagForCompany must add to
        /// Company.Tags, or a further company tag is created.
        /// </summary>
        private void CreateTag(CommonEmployee commonEmployee, string tagName)
        {
            // Blank tag names add nothing to the employee or the company.
            if (tagName.IsBlank()) return;

            var tagCode = "";
            // Lookup is by exact Name, so names differing only in case or spacing become separate
            // company tags.
            var existingTag = commonEmployee.Company.Tags.FirstOrDefault(t => t.Name == tagName);

            if (existingTag == null)
            {
                tagCode = tagName.CreateCode(_tagCodes);
                CreateTagForCompany(commonEmployee.Company, tagName, tagCode);
            }
            else
            {
                tagCode = existingTag.Code;
            }

            commonEmployee.Tags.Add(
                new CommonTag
                {
                    Code = tagCode, Name = tagName
                });
        }

        private bool PopulateEmployeeStudentLoans(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // The postgraduate flag is always written. Student loan settings are written only when
            // StudentLoan is true, and otherwise left as they were.
            commonEmployee.PostgraduateLoan.Enabled = dataReader.Read<bool>("PostgraduateLoan");

            if (dataReader.Read<bool>("StudentLoan"))
            {
                commonEmployee.StudentLoan.Enabled = true;
                commonEmployee.StudentLoan.PlanType = dataReader.Read<int>("PlanType");
            }

            return true;
        }

        private decimal GetPeriodSalary(CommonEmployee commonEmployee)
        {
            // Both queries take the first BASIC fixed pay element for this employee, first its
            // amount and then its payment frequency.
            var fixedPayValue = DataExtensions.SelectDBValue<decimal>(ref _connection,
                "SELECT TOP 1 Pay FROM FixedPayElement WHERE ElementCode = 'BASIC' AND EmployeeID = " + commonEmployee.Id);
            var paymentFrequency = DataExtensions.SelectDBValue<string>(ref _connection,
                "SELECT TOP 1 PaymentFreq FROM FixedPayElement WHERE ElementCode = 'BASIC' AND EmployeeID = " + commonEmployee.Id).ToPaymentFrequency();
            
            // This first converts the element amount to an annual figure in PeriodSalary. For
            // example, 2000 paid per Month gives 24000, and 300 per Week gives 15600.
            switch (paymentFrequency)
            {
                case PaymentFrequency.Month:
                    commonEmployee.PeriodSalary = fixedPayValue * 12;
                    break;
                case PaymentFrequency.Week:
                    commonEmployee.PeriodSalary = fixedPayValue * 52;
                    break;
                case PaymentFrequency.Year:
                    commonEmployee.PeriodSalary = fixedPayValue;
                    break;
                default:
                    // With an unrecognised element frequency, the annual figure uses the payroll
                    // frequency instead: 12 for monthly payrolls, otherwise 52, divided by the
                    // frequency multiplier. For example, 300 on a payroll with multiplier 1 that
                    // is not monthly gives 15600.
                    commonEmployee.PeriodSalary = fixedPayValue *
                                                  ((commonEmployee.Payroll.Frequency.IsMonthly()
                                                       ? 12
                                                       : 52) /
                                                   commonEmployee.Payroll.Frequency.ToMultiplier());
                    break;
            }
            
            return AnnualSalaryToPeriodSalary(commonEmployee);
        }

        private decimal AnnualSalaryToPeriodSalary(CommonEmployee commonEmployee)
        {
            // Converts the annual figure back to one pay period using the payroll frequency code.
            // For example, 24000 on "M" gives 2000, and on "4" gives about 1846.15. An unknown
            // code returns the annual figure unchanged.
            switch (commonEmployee.Payroll.Frequency)
            {
                case "M":
                    return commonEmployee.PeriodSalary / 12;
                case "W":
                    return commonEmployee.PeriodSalary / 52;
                case "2":
                    return commonEmployee.PeriodSalary / 26;
                case "4":
                    return commonEmployee.PeriodSalary / 13;
                case "Q":
                    return commonEmployee.PeriodSalary / 4;
                case "B":
                    return commonEmployee.PeriodSalary / 2;
                default:
                    return commonEmployee.PeriodSalary;
            }
        }

        private void PopulateAdditonalProperties(CommonPayroll commonPayroll, OleDbDataReader dataReader,
            CommonEmployee commonEmployee)
        {
            // The version checks add up: a 2022 or 2023 database gets only the 2022 fields, while
            // 2024 or later gets both sets.
            if (commonPayroll.Company.DatabaseYearVersion >= 2022)
            {
                PopulatePropertiesfor2022Onwards(dataReader, commonEmployee);
            }

            if (commonPayroll.Company.DatabaseYearVersion >= 2024)
            {
                PopulatePropertiesfor2024Onwards(dataReader, commonEmployee);
            }
        }

        private static void PopulatePropertiesfor2024Onwards(OleDbDataReader dataReader, CommonEmployee commonEmployee)
        {
            commonEmployee.IsWorkingInInvestmentZone = dataReader.Read<bool>("InvestmentZoneWorker");
        }

        private void PopulatePropertiesfor2022Onwards(OleDbDataReader dataReader, CommonEmployee commonEmployee)
        {
            commonEmployee.IsWorkingInFreeport = dataReader.Read<bool>("FreePortWorker");
            // Veteran status is derived from the NI letter, which must already be set on the
            // employee.
            commonEmployee.IsVeteran = CommonUtils.IsVeteranNILetter(commonEmployee.NILetter);
            if (commonEmployee.IsVeteran)
            {
                // A blank civil employment date is stored as DateTime.MinValue. Non-veterans keep
                // whatever FirstCivilianEmploymentDate they had.
                commonEmployee.FirstCivilianEmploymentDate = !dataReader.Read<DateTime>("VeteranCivilEmploymentDate").IsBlank() ? dataReader.Read<DateTime>("VeteranCivilEmploymentDate") : DateTime.MinValue;
            }
        }
        private void PopulateCommonEmployeePensionerPayroll(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // A new object replaces any existing pensioner settings for each row.
            commonEmployee.PensionerPayroll = new CommonEmployeePensionerPayroll
            {
                InReceiptOfPension = dataReader.Read<bool>("OccPension"),
                Bereaved = dataReader.Read<bool>("PensionBereaved")
            };

            if (commonEmployee.PensionerPayroll.InReceiptOfPension)
            {
                // The NI letter is only adjusted for employees flagged as receiving an
                // occupational pension.
                ChangePensionerNILetter(commonEmployee);
            }
        }
        
    }
}
