/*
 * Maps one source employee row, read through a DbDataReader, onto a CommonEmployee in the
 * CommonPayroll. PopulateEmployee is the entry point: it copies the direct columns first, then
 * hands the same reader to helpers for starter forms, CIS subcontractor details, directorship,
 * version-dependent fields, year-to-dates and bank account. Salary and normal hours come from the
 * in-memory _eeComponentsBasic table rather than the reader. Partner details and basic pay are
 * fetched with separate SQL queries for the employee's Id. PopulateStudentLoans handles a
 * different result set, where each row sets loan flags on an employee that already exists.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;

#endregion

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        #region Persons

        private bool PopulateEmployee(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            var commonEmployee = commonPayroll.Employees.Item(
                dataReader.Read<int>("EeID", 0), true, true);

            // EmployeeNo is the numeric EeID as text, while Code holds the separate EeRef
            // reference.
            commonEmployee.EmployeeNo = dataReader.Read<int>("EeID", 0).ToString();
            commonEmployee.Code = dataReader.Read<string>("EeRef", null)?.ToString();

            commonEmployee.Title = dataReader.Read<string>("Title", null);
            commonEmployee.Initials = dataReader.Read<string>("Initials", null);
            var temp = dataReader.Read<string>("Forename", null);
            // A null Forename column falls through to the else branch, leaving Forename null.
            if (temp != null && temp.Contains(" "))
            {                
                // Splits at the first space, so "Mary Ann" gives Forename "Mary" and Middlenames
                // "Ann". A leading space gives an empty Forename and puts the rest in Middlenames.
                commonEmployee.Forename = temp.Substring(0, temp.IndexOf(" "));
                commonEmployee.Middlenames = temp.Substring(commonEmployee.Forename.Length + 1);
            }
            else
            {
                commonEmployee.Forename = temp;
            }            
            commonEmployee.Surname = dataReader.Read<string>("Surname", null);
            commonEmployee.BirthDate = dataReader.Read<DateTime>("BirthDate", default(DateTime));
            // The source stores a Female flag, so a false or absent value maps to male.
            commonEmployee.IsMale = !dataReader.Read<bool>("Female", false);
            commonEmployee.MaritalStatus = dataReader.Read<int>("MaritalStatus", 0).ToMaritalStatus();
            commonEmployee.Email = dataReader.Read<string>("Email", null);
            commonEmployee.Address.Line1 = dataReader.Read<string>("EeAddr1", null);
            commonEmployee.Address.Line2 = dataReader.Read<string>("EeAddr2", null);
            commonEmployee.Address.Line3 = dataReader.Read<string>("EeAddr3", null);
            commonEmployee.Address.Line4 = dataReader.Read<string>("EeAddr4", null);
            commonEmployee.Address.Postcode = dataReader.Read<string>("Postcode", null);
            commonEmployee.Address.Country = dataReader.Read<string>("Country", null);
            commonEmployee.NINo = dataReader.Read<string>("NINumber", null);
            commonEmployee.PassportNo = dataReader.Read<string>("Passport_Number", null);

            commonEmployee.EmploymentDates.From = dataReader.Read<DateTime>("StartDate", default(DateTime));
            commonEmployee.EmploymentDates.To = dataReader.Read<DateTime>("LeaveDate", default(DateTime));

            commonEmployee.Deceased = dataReader.Read<bool>("Deceased", false);

            commonEmployee.P45Sent = dataReader.Read<bool>("IF_Submitted", false);
            commonEmployee.TaxCode = dataReader.Read<string>("TaxCode", null);
            commonEmployee.IsWeek1Month1 = dataReader.Read<bool>("Week1", false);
            commonEmployee.NILetter = dataReader.Read<string>("NILetter", null);

            commonEmployee.ForeignTaxCredit = dataReader.Read<bool>("Expat_Foreign_Tax_Credit", false);
            commonEmployee.ErsNINotPayable = dataReader.Read<bool>("ExPatExempt", false);

            // Pay basis is fixed to Monthly whatever the payroll frequency is.
            commonEmployee.PayBasis = PayBasis.Monthly;

            // Both values are derived from component rows keyed by the employee's Id, not from
            // this reader.
            commonEmployee.PeriodSalary = GetSalary(commonEmployee.Id);
            commonEmployee.HoursNormallyWorked = GetHoursWorked(commonEmployee.Id, commonPayroll.Frequency.ToIPPFrequency());
            commonEmployee.PaymentMethod = dataReader.Read<int>("PayMethod", 0).ToPaymentMethod();


            commonEmployee.OffPayrollWorker = dataReader.Read<bool>("OffPayrollWorker", false);
            commonEmployee.IrregularPayment = dataReader.Read<bool>("IrregularEmployment", false);

            commonEmployee.RTIPaymentnonIndividual = dataReader.Read<bool>("PaymentToANonIndividual", false);
            commonEmployee.OnHold = dataReader.Read<bool>("Suspended", false);

            // Apprentice status is worked out from the raw NILetter column, so a later forced
            // change to "X" for pensioners does not affect it.
            commonEmployee.Apprentice = CommonUtils.IsApprenticeNILetter(dataReader.Read<string>("NILetter", null));

            commonEmployee.PreviousEmploymentGrossTaxable= dataReader.Read<decimal>("PrevP45Pay", default(decimal));
            commonEmployee.PreviousEmploymentTaxPaid = dataReader.Read<decimal>("PrevP45Tax", default(decimal));


            commonEmployee.CISDetails.IsSubcontrator = false;                    
            // Department stays null when no company department has an Id equal to DeptID.
            commonEmployee.Department = commonPayroll.Company.Departments.FirstOrDefault(dept => dept.Id == dataReader.Read<int>("DeptID", 0));
            commonEmployee.WorkplacePostcode = dataReader.Read<string>("Workplace_Postcode", null);

            PopulateEmployeeStarterDeclarations(commonEmployee, dataReader);
            PopulateEmployeeSubcontractorDetails(commonEmployee, dataReader);
            PopulateEmployeeDirectorship(commonEmployee, commonPayroll.Year, dataReader);
            PopulateAdditonalProperties(commonPayroll, dataReader, commonEmployee);
            PopulateEmployeeYearToDates(commonEmployee, dataReader);
            PopulateEmployeeBankAccount(commonEmployee, dataReader);

            PopulateEmployeeEvcSettings(commonEmployee);

            PopulateWorkingPattern(commonEmployee.WorkingPattern, commonEmployee);
            GetPartnerDetails(commonEmployee);

            return true;
        }
        
        /// <summary>
        /// Acts only for SCStatus values 1 to 3 inclusive. In that case CISDetails is replaced with
        /// a new object, so nothing set on the earlier instance carries over.
        /// </summary>
        private void PopulateEmployeeSubcontractorDetails(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            if (dataReader.Read<int>("SCStatus", 0) >= 1 && dataReader.Read<int>("SCStatus", 0) <= 3)
            {
                commonEmployee.CISDetails = new CommonEmployeeCISDetails();
                commonEmployee.CISDetails.IsSubcontrator = true;
                // The trading name check compares against the converted type string, while the UTR
                // checks below compare the raw BusinessTypeID.
                commonEmployee.CISDetails.SubcontractorType =
                    dataReader.Read<int>("BusinessTypeID", 0).ToSubcontractorType();
              
                //Business Name
                if (commonEmployee.CISDetails.SubcontractorType == "Partnership")
                    commonEmployee.CISDetails.TradingName = dataReader.Read<string>("PartnershipName", null);
                else
                    commonEmployee.CISDetails.TradingName = dataReader.Read<string>("TradingName", null);
                //Company UTR
                if (dataReader.Read<int>("BusinessTypeID", 0) == (int)EeEmploy_Type.Partnership)
                    commonEmployee.CISDetails.CompanyUtr = dataReader.Read<string>("PartnershipUTR", null);
                //Subcontractor UTR
                if (dataReader.Read<int>("BusinessTypeID", 0) == (int)EeEmploy_Type.Company)
                    commonEmployee.CISDetails.CompanyUtr = dataReader.Read<string>("UTR", null);
                else
                    commonEmployee.CISDetails.Utr = dataReader.Read<string>("UTR", null);
                //Company Number
                commonEmployee.CISDetails.CompanyNumber = dataReader.Read<string>("CompanyRegNo", null);

                // A VerificationTypeID of 0 counts as manually entered. Tax status, verification
                // number and date are read only in that case.
                commonEmployee.CISDetails.ManuallyEntered = dataReader.Read<int>("VerificationTypeID", 0) == 0;

                if (commonEmployee.CISDetails.ManuallyEntered == true)
                {
                    commonEmployee.CISDetails.TaxStatus = dataReader.Read<int>("PaymentTypeID", 0).ToCISTaxStatus();
                    commonEmployee.CISDetails.Number = dataReader.Read<string>("VerificationRefNumber", null);

                    DateTime datetemp = dataReader.Read<DateTime>("VerificationDateTime", default(DateTime));
                    DateTime verifiedDate;
                    // The date is round-tripped through text. If parsing fails, or the column held
                    // the default, verifiedDate is 1/1/0001 and VerifiedDate is left unchanged.
                    DateTime.TryParse(datetemp.ToString(), out verifiedDate);
                    if (verifiedDate != new DateTime(1, 1, 1))
                        commonEmployee.CISDetails.VerifiedDate = verifiedDate;
                }
            }
        }

        /// <summary>
        /// Takes partner names from the employee's most recent absence record of type 9 or 10,
        /// where the highest AbsenceRecordID counts as most recent.
        /// </summary>
        private bool GetPartnerDetails(CommonEmployee commonEmployee)
        {
            var partnerDetailsSql = $@"SELECT TOP 1 [EeAbsence_Record].[PartnerForename],
                            [EeAbsence_Record].[PartnerSurname],
                            [EeAbsence_Record].[PartnerNINumber]
                            FROM [EeAbsence_Record]
                            WHERE ([EeAbsence_Record].[AbsenceTypeID] = 9 OR [EeAbsence_Record].[AbsenceTypeID] = 10)
                            AND [EeAbsence_Record].[EeID] = {commonEmployee.Id}
                            ORDER BY [EeAbsence_Record].[AbsenceRecordID] DESC";
            // The query runs against the SQL or OLE DB source chosen by Company.IsSQL, and each
            // returned row is handed to PopulatePartnerDetails.
            return PopulateItems(commonEmployee, partnerDetailsSql,
                commonEmployee.Company.IsSQL, PopulatePartnerDetails);
            
        }

        private bool PopulatePartnerDetails(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            commonEmployee.Partner.Forename = dataReader.Read<string>("PartnerForename", null);
            commonEmployee.Partner.Surname = dataReader.Read<string>("PartnerSurname", null);
            commonEmployee.Partner.NINo = dataReader.Read<string>("PartnerNINumber", null);
            return true;
        }

        /// <summary>
        /// Weeks per pay period, for example "M" gives 52/12 ≈ 4.333 and "2" gives 2.
        /// </summary>
        private decimal AverageTaxWeeksInPeriod(string payfrequency)
        {
            return new decimal(52) / PeriodsInYear(payfrequency);
        }

        private int PeriodsInYear(string payfrequency)
        {
            // Any code not listed, including null, is treated as weekly with 52 periods.
            switch (payfrequency)
            {
                case "2":
                    return 26;
                case "4":
                    return 13;
                case "M":
                    return 12;
                default:
                    return 52;
            }
        }

        /// <summary>
        /// Rows for EeIDs not already loaded are skipped. A postgraduate plan type only enables the
        /// postgraduate loan; any other value enables the student loan and stores the raw plan
        /// number.
        /// </summary>
        private bool PopulateStudentLoans(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID", 0), false, true);
            if (commonEmployee != null)
            {
                if (dataReader.Read<int>("PlanType", 0) == (int)AttachmentOrder_LoanType.PlanPlusPostgraduateLoan)
                {
                    
                    // Inside this branch the comparison is always true, so the flag is simply set.
                    commonEmployee.PostgraduateLoan.Enabled = (dataReader.Read<int>("PlanType", 0) == (int)AttachmentOrder_LoanType.PlanPlusPostgraduateLoan);
                    
                }
                else
                {
                    commonEmployee.StudentLoan.Enabled = true;

                    commonEmployee.StudentLoan.PlanType = dataReader.Read<int>("PlanType", 0);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a salary only when the _salaryIsTheOnlyPayComp flag is set. The rate is taken
        /// from the first matching row for the employee; otherwise it returns 0.
        /// </summary>
        private decimal GetSalary(int eeID)
        {
            if (_salaryIsTheOnlyPayComp)
            {
                // A matching row must be described as "salary" in any letter case and have PCompID
                // 1. It must also be taxable and NIable, use the standard rate type, and not be a
                // deduction, unit-based, net-to-gross or benefit-in-kind.
                var row = _eeComponentsBasic.AsEnumerable().Where(p =>
                        p.Field<int>("EeID") == eeID && p.Field<string>("PCDescr").ToLower() == "salary"
                                                     && p.Field<int>("PCompID") == 1 &&
                                                     p.Field<bool>("PCTaxable") &&
                                                     p.Field<bool>("PCNIable") &&
                                                     !p.Field<bool>("PCDeduction") &&
                                                     !p.Field<bool>("PCUnitBased") &&
                                                     !p.Field<bool>("PCNetToGross") &&
                                                     !p.Field<bool>("PCBenefitInKind") &&
                                                     p.Field<byte>("PCRateType") ==
                                                     (byte) CONE_EeRec_ValueType.EvRateType_Standard)
                    .FirstOrDefault();
                if (row != null)
                {
                    return row["ECRate"].ReadDBValue(0.0M);
                }
            }
            return 0;
        }

        private HoursNormallyWorked GetHoursWorked(int eeID, int frequencyIPP)
        {
            // Takes the largest StandardHours among the employee's component rows. Null sorts
            // lowest, so null is returned only when there are no rows or every row is null.
            var hours = _eeComponentsBasic.AsEnumerable().Where(p => p.Field<int>("EeID") == eeID)
                .OrderByDescending(p => p.Field<decimal?>("StandardHours"))
                .Select(p => p.Field<decimal?>("StandardHours"))
                .FirstOrDefault();
            if ((hours != null) && (hours != 0))
            {
                // Scales the hours by frequencyIPP over 52; for example 80 hours with frequencyIPP
                // 26 gives 40 before conversion.
                return (hours.Value * frequencyIPP / 52).ToHoursNormallyWorked();
            }
            // Zero hours or no hours both map to NotRegular.
            return HoursNormallyWorked.NotRegular;
        }
        #endregion Persons
        
        
        /// <summary>
        /// Reads PayAmt01 from the VAR table for the employee through the shared _connection, with
        /// 0 as the fallback.
        /// </summary>
        private decimal GetBasicPay(CommonEmployee commonEmployee)
        {
            return DataExtensions.SelectDBValue<decimal>(ref _connection,
                $"SELECT PayAmt01 FROM VAR WHERE EmpID = {commonEmployee.Id}", commonEmployee.Company.IsSQL,0);            
        }

        private void PopulateAdditonalProperties(CommonPayroll commonPayroll, DbDataReader dataReader,
            CommonEmployee commonEmployee)
        {
            // The checks add up: a 2024 or later database gets both the 2022 and the 2024 fields.
            if (commonPayroll.Company.DatabaseYearVersion >= 2022)
            {
                PopulatePropertiesfor2022Onwards(dataReader, commonEmployee);
            }

            if (commonPayroll.Company.DatabaseYearVersion >= 2024)
            {
                PopulatePropertiesfor2024Onwards(dataReader, commonEmployee);
            }
        }

        private void PopulatePropertiesfor2022Onwards(DbDataReader dataReader, CommonEmployee commonEmployee)
        {
            commonEmployee.IsWorkingInFreeport = dataReader.Read<bool>("Working_In_Freeport", false);
            // Veteran status, like apprentice status, comes from the NILetter column as read, not
            // from the employee's current letter.
            commonEmployee.IsVeteran = CommonUtils.IsVeteranNILetter(dataReader.Read<string>("NILetter", null));

            commonEmployee.FirstCivilianEmploymentDate = dataReader.Read<DateTime>("Veterans_First_Civilian_Employment", default(DateTime));
        }

        private void PopulatePropertiesfor2024Onwards(DbDataReader dataReader, CommonEmployee commonEmployee)
        {
            commonEmployee.IsWorkingInInvestmentZone = dataReader.Read<bool>("Working_In_Investment_Zone", false);
        }

        private static void PopulateEmployeeStarterDeclarations(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            commonEmployee.StarterDeclaration = dataReader.Read<int>("StartingDeclaration", 0).ToStarterDeclaration();
            // Only the pensioner and expat forms add extra data; any other SelectedForm value
            // leaves the employee as it is.
            var selectForm = (EeStarter_Type)dataReader.Read<int>("SelectedForm", 0);
            switch (selectForm)
            {
                case EeStarter_Type.P46_Pen:

                    PopulateCommonEmployeePensionerPayroll(commonEmployee, dataReader);

                    break;
                case EeStarter_Type.P46_Expat:
                    PopulateCommonEmployeeExpat(commonEmployee, dataReader);
                    break;
            }
        }

        private static void PopulateCommonEmployeePensionerPayroll(CommonEmployee commonEmployee,
            DbDataReader dataReader)
        {
            // A pensioner form always marks the employee as receiving a pension and then forces NI
            // letter X.
            commonEmployee.PensionerPayroll= new CommonEmployeePensionerPayroll{InReceiptOfPension = true};
            commonEmployee.PensionerPayroll.Amount = dataReader.Read<decimal>("AnnualPension", default(decimal));
            commonEmployee.PensionerPayroll.Bereaved = dataReader.Read<bool>("IsRecentlyBereaved", false);
            ChangePensionerNILetter(commonEmployee);
            
        }

        private static void ChangePensionerNILetter(CommonEmployee commonEmployee)
        {
            // ForcedNILetterChangeToX is set only when the letter actually changes, so an employee
            // already on "X" keeps the flag unset.
            if(commonEmployee.NILetter != "X")
            {
                commonEmployee.NILetter = "X";
                commonEmployee.PensionerPayroll.ForcedNILetterChangeToX = true;
            }
        }

        private static void PopulateCommonEmployeeExpat(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            // Any expat starter form marks the employee as seconded before the expat columns are
            // read.
            commonEmployee.Seconded = true;
            commonEmployee.EEACitizen = dataReader.Read<bool>("P46Expat_EEOCitizen", false);
            commonEmployee.EPM6Scheme = dataReader.Read<bool>("P46Expat_EPM6Scheme", false);
            commonEmployee.OverseasSecondmentStatus = dataReader.Read<int>("P46Expat_Class", 0).ToOverseasSecondmentStatus();
        }

        private void PopulateEmployeeDirectorship(CommonEmployee commonEmployee, int year, DbDataReader dataReader)
        {
            // Both ordinary and alternative directors count as directors; any other EmentStatus
            // leaves the director fields unset.
            if (dataReader.Read<int>("EmentStatus", 0) == (int)Employee_DirectorStatus.Director ||
                dataReader.Read<int>("EmentStatus", 0) == (int)Employee_DirectorStatus.AlternativeDirector)
            {
                commonEmployee.IsDirector = true;
                commonEmployee.IsAlternativeDirector = dataReader.Read<int>("EmentStatus", 0) ==
                                                       (int) Employee_DirectorStatus.AlternativeDirector;
                commonEmployee.DirectorStartDate = dataReader.Read<DateTime>("DirStartDate", default(DateTime));
                // The tax year starts on 6 April of the given year.
                var yearStart = new DateTime(year, 4, 6);
                // A warning is raised only when the director start date is after both the year
                // start and the employment start. For example, with year 2023, employment from
                // 2020 and a directorship from September 2023, a warning is added. A directorship
                // that starts on either date raises none.
                if (commonEmployee.DirectorStartDate > yearStart && commonEmployee.DirectorStartDate > commonEmployee.EmploymentDates.From)
                {
                    // ReplaceProductNames fills in the [NextGenName] placeholder before the
                    // warning is stored.
                    commonEmployee.WarningsToAdd.Add(new CommonMessage() { Message = $"Employee [{commonEmployee.Code}] became a director part way through the tax year. In [NextGenName] you must review the employees Opening balances for NIC Table Summaries, you need separate National Insurance records for those paid as an Employee and a Director.".ReplaceProductNames()
                });
                }
            }
        }
    }
}
