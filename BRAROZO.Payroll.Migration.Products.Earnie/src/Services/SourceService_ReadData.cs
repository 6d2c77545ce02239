/*
 * Reads employee-level payroll data from the source database through OleDb and copies it onto the
 * common migration objects. Each public Get method builds a SQL string, mostly over
 * EmployeeStandardAdjustments joined to CompanyAdjustments on AdjustmentNo. It then passes the
 * string to PopulateItems or PopulateItem with a per-row callback that reads named columns from
 * the OleDbDataReader and fills one common object. GetEmployees drives the main employee read, and
 * its row callback fans out to helpers for employment, bank, year-to-date, pension and holiday
 * data. Pension year-to-date totals are instead read as single values through the connection's
 * ReadValueQuery.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
using CommonAttachmentOrderType = BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType;


namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    public partial class SourceService
    {
        #region For Employees
    
        /// <summary>
        /// Sums ValueToDate for pension adjustments whose Type is non-zero and whose Category is
        /// outside (4,28), by calling SQLForPensionSumYTD with true and false. The query applies
        /// ABS to the sum, so any value that comes back is not negative.
        /// </summary>
        private Decimal EmployeePensionYTD(Int32 employeeId)
        {
            // the sql for the employee yearto date employee pension
            var SQL = SQLForPensionSumYTD(employeeId, true, false);

            // the employee pension YTD
            var employeeDeductionValueToDate = _connection.ReadValueQuery<Decimal>(SQL, "SumToDate");

            // return the employee pension YTD
            return employeeDeductionValueToDate;
        }
        
        /// <summary>
        /// Adds two separately queried totals: pension rows with a non-zero Type and Category in
        /// (4,28), plus pension rows with Type 0 and Category in (4,28). For example, 120.00 from
        /// the first query and 30.00 from the second gives 150.00. Each sum is made positive by ABS
        /// before the addition.
        /// </summary>
        private Decimal EmployerPensionYTD(Int32 employeeId)
        {
            // the sql for the employee yearto date employer pension
            var SQL = SQLForPensionSumYTD(employeeId, true, true);

            // the employer pension YTD
            var employerDeductionValueToDate = _connection.ReadValueQuery<Decimal>(SQL, "SumToDate");

            // the sql for the employee grpm yearto date pension
            SQL = SQLForPensionSumYTD(employeeId, false, true);

            // the grpm pension YTD
            var grpmDeductionValueToDate = _connection.ReadValueQuery<Decimal>(SQL, "SumToDate");

            // return the total
            return employerDeductionValueToDate + grpmDeductionValueToDate;
        }

        #endregion

        #region For Contribution Pensions

        /// <summary>
        /// Builds one aggregate query. isDeduction picks Type &lt;&gt; 0 when true and Type = 0
        /// when false, and erPension picks Category IN (4,28) when true and Category NOT IN (4,28)
        /// when false. Only rows whose CompanyAdjustments entry is flagged Pension are summed. The
        /// result column is named SumToDate, which both callers pass to ReadValueQuery, so the
        /// alias and the callers must change together.
        /// </summary>
        private String SQLForPensionSumYTD(Int32 employeeId, Boolean isDeduction, Boolean erPension)
        {
            var returnValue = String.Format( @"SELECT ABS(SUM(ValueToDate)) AS SumToDate
                            FROM EmployeeStandardAdjustments
                      INNER JOIN CompanyAdjustments 
                            ON (EmployeeStandardAdjustments.AdjustmentNo = CompanyAdjustments.AdjustmentNo)
                      WHERE Type {0}
                            AND Pension = True
                            AND Category {1} IN (4,28)
                            AND EmployeeNo = {2}",
                                 (isDeduction ? "<> 0" : "= 0"),
                                 erPension ? "" : "NOT",
                                 employeeId);

            return returnValue;
        }

        /// <summary>
        /// Row callback that sets the AVC percentage flag when the raw CalculationBasis equals 2,
        /// instead of going through IsPercentageBasis as the AE callbacks do. It copies Standard as
        /// the AVC amount whichever basis applies. A missing CalculationBasis reads as 0, so the
        /// flag is then false.
        /// </summary>
        private Boolean PopulateEmployeeAVCValue(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            // if the calculation basis is percentage then we need to use the percentage value
            pensionContribution.AdditionalVoluntaryContributionIsPercentage = dataReader.Read<Int32>("CalculationBasis", 0) == 2;

            // Get the Value for Employee AVC
            pensionContribution.AdditionalVoluntaryContribution =
                dataReader.Read<Decimal>("Standard", default(Decimal));

            return true;
        }
        
        /// <summary>
        /// Reads the employee's standard value for the adjustment that the employee's pension fund
        /// names as its employee adjustment. A fund number of zero or below means no fund, and the
        /// method returns without touching PensionContributions. The fund is looked up by its
        /// number in the company's PensionFunds list.
        /// </summary>
        private void PopulateEmployeeAEPensionValues(CommonEmployee commonEmployee)
        {
            // there is no AE Pension

            // Nothing to read if no pension fund
            if (commonEmployee.PensionDetails.PensionFundNo <= 0) return;

            // Get the Adjustment Id   
            var AdjustmentId = commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo).EmployeesAdjustmentId;

            // Get the sql for the pension values
            var SQL = SQLForPensionValues(commonEmployee.Id, AdjustmentId);

            // populate employee AE pension details
            PopulateItem(commonEmployee.PensionContributions, SQL, PopulateEmployeeAEPensionValue);
        }
        
        /// <summary>
        /// Exactly one of the percentage and flat fields carries Standard and the other is set to
        /// zero, so a value from the other basis cannot remain. For example, a percentage basis
        /// with Standard 5 gives percentage 5 and flat 0, while any other basis with Standard 25
        /// gives flat 25 and percentage 0.
        /// </summary>
        private Boolean PopulateEmployeeAEPensionValue(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            // get the calculation basis
            pensionContribution.EmployeeContributionIsPercentage = IsPercentageBasis((AdjustmentCalculationBasis)dataReader.Read<Int32>("CalculationBasis", 0));

            // if the calculation basis is percentage then we need to use the percentage value
            if (pensionContribution.EmployeeContributionIsPercentage)
            {
                pensionContribution.EmployeeContributionPercentageValue =
                    dataReader.Read<Decimal>("Standard", default(Decimal));

                pensionContribution.EmployeeContributionFlatValue = Decimal.Zero;
            }
            else
            {
                pensionContribution.EmployeeContributionPercentageValue = Decimal.Zero;
                pensionContribution.EmployeeContributionFlatValue = dataReader.Read<Decimal>("Standard", default(Decimal));
            }

            return true;
        }

        /// <summary>
        /// Mirrors the employee AE read but uses the fund's EmployersAdjustmentId and fills the
        /// employer fields of the same PensionContributions object. The employee and employer reads
        /// therefore set separate fields and do not overwrite each other.
        /// </summary>
        private void PopulateEmployerAEPensionValues(CommonEmployee commonEmployee)
        {
            // there is no AE Pension

            // Nothing to read if no pension fund
            if (commonEmployee.PensionDetails.PensionFundNo <= 0) return;

            // Get the Adjustment Id   
            var AdjustmentId = commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo).EmployersAdjustmentId;

            // Get the sql for the pension values
            var SQL = SQLForPensionValues(commonEmployee.Id, AdjustmentId);

            // populate employer AE pension details
            PopulateItem(commonEmployee.PensionContributions, SQL, PopulateEmployerAEPensionValue);
        }
        
        /// <summary>
        /// Uses the same split as the employee callback: the basis decides whether Standard lands
        /// in the employer percentage or the employer flat value, and the other field is zeroed.
        /// </summary>
        private Boolean PopulateEmployerAEPensionValue(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            // get the calculation basis
            pensionContribution.EmployerContributionIsPercentage = IsPercentageBasis((AdjustmentCalculationBasis)dataReader.Read<Int32>("CalculationBasis", 0));

            // if the calculation basis is percentage then we need to use the percentage value
            if (pensionContribution.EmployerContributionIsPercentage)
            {
                pensionContribution.EmployerContributionPercentageValue =
                    dataReader.Read<Decimal>("Standard", default(Decimal));

                pensionContribution.EmployerContributionFlatValue = Decimal.Zero;
            }
            else
            {
                pensionContribution.EmployerContributionPercentageValue = Decimal.Zero;
                pensionContribution.EmployerContributionFlatValue = dataReader.Read<Decimal>("Standard", default(Decimal));
            }

            return true;
        }

        /// <summary>
        /// Selects Standard and CalculationBasis for one employee and one adjustment. The column
        /// aliases are the names the AE callbacks read, so renaming either side breaks the read. If
        /// the employee has no row for that adjustment, the query returns no row.
        /// </summary>
        private String SQLForPensionValues(Int32 employeeId, Int32 adjustmentId)
        {
            var SQL = String.Format(@"SELECT EmployeeStandardAdjustments.Standard AS Standard, 
                                   CompanyAdjustments.CalculationBasis  AS CalculationBasis 
                                FROM EmployeeStandardAdjustments INNER JOIN 
                                     CompanyAdjustments ON (EmployeeStandardAdjustments.AdjustmentNo = CompanyAdjustments.AdjustmentNo)
                                WHERE EmployeeStandardAdjustments.EmployeeNo = {0} AND
                                      CompanyAdjustments.AdjustmentNo        = {1} ",
                                    employeeId,
                                    adjustmentId);

            return SQL;

        }

        #endregion

        #region For Attachments

        /// <summary>
        /// Selects every standard adjustment of the employee that is in the AEOCategories list, is
        /// flagged CSA or CSA60PEP, or has RangeSetting 9, and passes each row to the attachment
        /// callback. AEOCategories is placed directly after IN with no brackets around it, so it
        /// has to return a parenthesised list.
        /// </summary>
        public Boolean GetEmployeeAttachments(CommonEmployee commonEmployee)
        {
            var SQL =
                String.Format(@"SELECT CA.Description, 
                                   CA.Category, 
                                   CA.CSA,
                                   CA.CSA60PEP,
                                   CA.RangeSetting,
                                   ESA.EmployeeNo, 
                                   ESA.ValueToDate, 
                                   ESA.AEOIssueDate, 
                                   ESA.Standard, 
                                   ESA.AEOOutstandingBalance, 
                                   ESA.CarryOverValue,
                                   ESA.AgencyNo, 
                                   ESA.AEOOriginalValue, 
                                   ESA.HiLimit,
                                   ESA.CSARef
                          FROM EmployeeStandardAdjustments AS ESA INNER JOIN CompanyAdjustments AS CA ON ESA.AdjustmentNo = CA.AdjustmentNo
                          WHERE ESA.EmployeeNo = {0} 
                            AND (CA.Category IN {1} 
                            OR CA.CSA = True 
                            OR CA.CSA60PEP = True 
                            OR CA.RangeSetting = {2})", commonEmployee.Id, AEOCategories(), 9);

            return PopulateItems(commonEmployee, SQL, PopulateEmployeeAttachment);
        }

        /// <summary>
        /// Rows with nothing to migrate are skipped but still return true. A row is skipped when
        /// the outstanding balance is zero and either neither CSA flag is set or Standard is zero.
        /// For example, balance 0 with CSA set and Standard 40 is kept, while balance 0 with no CSA
        /// flag is skipped whatever Standard holds.
        /// </summary>
        private Boolean PopulateEmployeeAttachment(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // the outstanding balance
            var balance = dataReader.Read<Decimal>("AEOOutstandingBalance", default(Decimal));

            // the csa flag
            var isCSA = dataReader.Read<Boolean>("CSA", false) || dataReader.Read<Boolean>("CSA60PEP", false);

            // balance is zero AND either the CSA flag is not set or the standard is zero
            if (balance == Decimal.Zero && ((isCSA == false) || (dataReader.Read<Decimal>("Standard", default(Decimal)) == Decimal.Zero)))
                return true; // there is nothing to read

            // get a new commonEmployeeAttachment
            var commonEmployeeAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true);

            // Get the details
            commonEmployeeAttachment.Description = dataReader.Read<String>("Description");
            // The source Category is cast to the source attachment type and then mapped, together
            // with both CSA flags and RangeSetting, to the common type. Type must be set before
            // SetPreviouslyAndToPayValues, the payment-method choice and
            // PopulateProtectedEarningsIsPercentageAndAmount, because all three branch on it.
            commonEmployeeAttachment.Type = ((AttachmentOrderType)(dataReader.Read<Int32>("Category", default(Int32)))).ToAttachmentOrderType(
                dataReader.Read<Boolean>("CSA", false),
                dataReader.Read<Boolean>("CSA60PEP", false),
                dataReader.Read<Int32>("RangeSetting", default(Int32))
                );
            commonEmployeeAttachment.PayeeId = dataReader.Read<Int32>("AgencyNo", default(Int32));
            commonEmployeeAttachment.Deduction = dataReader.Read<Decimal>("Standard", default(Decimal));
            commonEmployeeAttachment.Shortfall = dataReader.Read<Decimal>("CarryOverValue", default(Decimal));

            // Set the Previously Paid and To Pay Values
            SetPreviouslyAndToPayValues(commonEmployeeAttachment, dataReader);

            // Get the date
            commonEmployeeAttachment.IssueDate = dataReader.Read<DateTime>("AEOIssueDate");
            // The issue date also serves as the apply-from date, because no separate start column
            // is read.
            commonEmployeeAttachment.ApplyFrom = dataReader.Read<DateTime>("AEOIssueDate");

            // CSA reference
            commonEmployeeAttachment.Reference = dataReader.Read<String>("CSARef");

            // set ChargeFee to false
            commonEmployeeAttachment.ChargeAdminFee = false;
            // Only the two CSA2007 no-offset percentage types pay by percentage. Every other type,
            // including the other CSA types, pays a fixed amount.
            commonEmployeeAttachment.DeductionPaymentMethod = (commonEmployeeAttachment.Type == CommonAttachmentOrderType.CSA2007NoOffsetPercentOfAboveMPIfOAwFive
                || commonEmployeeAttachment.Type == CommonAttachmentOrderType.CSA2007NoOffsetPercentOfAboveMPIfOAatFourteen) ? AttachmentPaymentMethod.Percentage : AttachmentPaymentMethod.FixedAmount;
            PopulateProtectedEarningsIsPercentageAndAmount(commonEmployeeAttachment);
            

            // return true
            return true;
        }

        /// <summary>
        /// The two CSAPolicy2003 pay-to types get zero for both the amount previously paid and the
        /// total to pay. Every other type derives both amounts from the original order value and
        /// the outstanding balance.
        /// </summary>
        private void SetPreviouslyAndToPayValues(CommonEmployeeAttachment commonEmployeeAttachment, OleDbDataReader dataReader)
        {
            // if person is due to be paid or has been paid then these values are zero
            switch (commonEmployeeAttachment.Type)
            {
                case CommonAttachmentOrderType.CSAPolicy2003PayToCredit:
                case CommonAttachmentOrderType.CSAPolicy2003PayToNTS:
                {
                    commonEmployeeAttachment.AmountPreviouslyPaid = Decimal.Zero;
                    commonEmployeeAttachment.TotalAmountToPay = Decimal.Zero;

                } break;

                // For an original value of 1000 and an outstanding balance of 400,
                // AmountPreviouslyPaid is 600 and TotalAmountToPay is 1000.
                default:
                {
                    // the values are to be told
                    commonEmployeeAttachment.AmountPreviouslyPaid =
                        dataReader.Read<Decimal>("AEOOriginalValue", default(Decimal)) -
                        dataReader.Read<Decimal>("AEOOutstandingBalance", default(Decimal));
                    commonEmployeeAttachment.TotalAmountToPay = dataReader.Read<Decimal>("AEOOriginalValue", default(Decimal));
                }
                    break;
            }


        }

        /// <summary>
        /// Five CSA types get protected earnings stored as a percentage with the value 60. For any
        /// other type both fields are left untouched, so they keep whatever the attachment already
        /// held.
        /// </summary>
        private void PopulateProtectedEarningsIsPercentageAndAmount(CommonEmployeeAttachment commonEmployeeAttachment)
        {

            switch (commonEmployeeAttachment.Type)
            {
                case CommonAttachmentOrderType.CSAPolicy2003PayToNTS:
                case CommonAttachmentOrderType.CSAPolicy2003StandardRate:
                case CommonAttachmentOrderType.CSA2007NoOffsetPercentOfAboveMPIfOAwFive:
                case CommonAttachmentOrderType.CSA2007NoOffsetPercentOfAboveMPIfOAatFourteen:
                case CommonAttachmentOrderType.CSA2007:
                    {
                        commonEmployeeAttachment.ProtectedEarningsIsPercentage = true;
                        commonEmployeeAttachment.ProtectedEarnings = 60;
                    }

                    break;

                default:
                {
                    // nothing to report here
                }
                    break;
            }
        }

        #endregion

        #region For Employee Benefits

        /// <summary>
        /// Reads the employee's benefit-in-kind adjustments, leaving out those flagged as car
        /// benefits, and passes each row to PopulateEmployeeBenefit.
        /// </summary>
        public Boolean GetEmployeeBenefits(CommonEmployee commonEmployee)
        {
            // CarBenefit
            var SQL =
                String.Format(@"SELECT CompanyAdjustments.Description, 
                         CompanyAdjustments.BenefitType, 
                         EmployeeStandardAdjustments.Standard,
                         EmployeeStandardAdjustments.ValueToDate
                  FROM  CompanyAdjustments INNER JOIN EmployeeStandardAdjustments ON CompanyAdjustments.AdjustmentNo = EmployeeStandardAdjustments.AdjustmentNo
                  WHERE CompanyAdjustments.BenefitInKind = True AND
                        CompanyAdjustments.CarBenefit = False AND
                        EmployeeStandardAdjustments.EmployeeNo = {0}", commonEmployee.Id);

            // Populate the employee benefits
            return PopulateItems(commonEmployee, SQL, PopulateEmployeeBenefit);
        }

        /// <summary>
        /// Standard becomes the benefit value and ValueToDate becomes the opening balance. TaxYear
        /// comes from the employee's Parent cast to CommonPayroll, so the employee has to sit under
        /// a CommonPayroll or the cast throws.
        /// </summary>
        private Boolean PopulateEmployeeBenefit(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // get a new commonEmployeeBenefit
            var commonEmployeeBenefit = commonEmployee.Benefits.Item(commonEmployee.Benefits.Count + 1, true);

            // Get the details
            commonEmployeeBenefit.Description = dataReader.Read<String>("Description");
            commonEmployeeBenefit.Value = dataReader.Read<Decimal>("Standard", default(Decimal));
            // BenefitType is read as the source enum and mapped to a common P11D category. A
            // missing value reads as 0 before the mapping.
            commonEmployeeBenefit.P11dCategory = ((E32_BenefitType)(dataReader.Read<Int32>("BenefitType", 0))).ToCommonP11DCategory();
            commonEmployeeBenefit.TaxYear = ((CommonPayroll)commonEmployee.Parent).Year;
            commonEmployeeBenefit.OpeningBalance = dataReader.Read<Decimal>("ValueToDate", default(Decimal));

            // return true
            return true;
        }

        #endregion

        #region For Employee Notes

        /// <summary>
        /// Reads the employee's CompanyDiary entries in Category 12 and passes each one to
        /// PopulateEmployeeNotes.
        /// </summary>
        public Boolean GetEmployeeNotes(CommonEmployee commonEmployee)
        {
            var SQL =
                String.Format(@"SELECT 
                  EntryDate,
                  Notes,
                  EmployeeNo
                  FROM
                  CompanyDiary 
                  WHERE Category = 12 
                  AND EmployeeNo = {0}", commonEmployee.Id);

            return PopulateItems(commonEmployee, SQL, PopulateEmployeeNotes);
        }

        /// <summary>
        /// Each entry becomes one note. EntryDate falls back to default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        private Boolean PopulateEmployeeNotes(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote
                {
                    NoteDate = dataReader.Read<DateTime>("EntryDate", default(DateTime)),
                    NoteText = dataReader.Read<String>("Notes")
                });

            return true;
        }


        #endregion

        #region For Employees


        /// <summary>
        /// A payroll not configured in the source is reported as success without reading anything.
        /// Otherwise the query is built in a fixed order: basic, bank and initial/previous fields,
        /// then the year-dependent extra fields, FROM, the Employees2 join and the frequency
        /// filter. The extra fields start with a comma, so they must follow the other select fields
        /// and come before FROM.
        /// </summary>
        public Boolean GetEmployees(CommonPayroll commonPayroll)
        {
            if (!commonPayroll.IsConfiguredInSource)
                return true;

            // SQL to get all employees for this frequency, (and more)

            var SQL = "SELECT " + EmployeeBasicFields() + ","
                      + EmployeeBankFields() + ","
                      + EmployeeInitialAndPreviousFields();

            // DatabaseYearVersion of the company decides which extra columns exist in the source,
            // so it is passed rather than a payroll value.
            SQL += EmployeeAdditionalFieldsForYear(commonPayroll.Company.DatabaseYearVersion);

            SQL += " FROM Employees";

            SQL += EmployeeJoinClause();

            SQL += EmployeeWhereClause(commonPayroll);

            // Populate the employees
            return PopulateItems(commonPayroll, SQL, PopulateEmployee);
        }

        /// <summary>
        /// The thresholds add up: a version at the higher threshold or above gets both field sets,
        /// a version between the two gets only the first set, and any lower version returns an
        /// empty string, so the select list is unchanged.
        /// </summary>
        private String EmployeeAdditionalFieldsForYear(Int32 taxYear)
        {
            String SQL = "";
            if (taxYear >= 2024)
            {
                SQL += AdditionalFieldsFor2024();
            }

            if (taxYear >= 2025)
            {
                SQL += AdditionalFieldsFor2025();
            }

            return SQL;
        }

        String AdditionalFieldsFor2024() => ", Employees2.WorkingInInvestmentZone ";

        String AdditionalFieldsFor2025() => ", Employees2.WorkplacePostcode, InitialSNCPYTD ";

        /// <summary>
        /// A left join keeps employees that have no Employees2 row. For those employees the
        /// Employees2 columns come back as null.
        /// </summary>
        String EmployeeJoinClause() => " LEFT JOIN Employees2 ON Employees.EmployeeNo = Employees2.EmployeeNo";

        /// <summary>
        /// Filters on the payroll's frequency converted to the source's pay-frequency text and
        /// wrapped in double quotes as a string literal.
        /// </summary>
        String EmployeeWhereClause(CommonPayroll commonPayroll) =>
            " WHERE CurrentPayFrequency = \"" + commonPayroll.Frequency.ToE32PayFrequency() + "\"";


        /// <summary>
        /// The employee is looked up by EmpNo in the payroll's Employees list. Code is trimmed, and
        /// it stays null when the column gives null. Bank fields come from the same row, so no
        /// second query is needed. PayBasis is always set to Monthly whatever the payroll
        /// frequency, and the adjusted-hours flag is cleared last.
        /// </summary>
        private Boolean PopulateEmployee(CommonPayroll commonPayroll, OleDbDataReader dataReader)
        {
            // Employee number
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<Int32>("EmpNo"), true);

            // Code
            commonEmployee.Code = dataReader.Read<String>("EmployeeCode", null)?.Trim();

            // Basic details
            PopulateEmployeeBasicDetails(commonEmployee, dataReader);

            // employemnt details
            PopulateEmployeeEmploymentDetails(commonPayroll.Company, commonEmployee, dataReader);

            // pay options
            PopulateEmployeePayOptions(commonEmployee, dataReader);

            // pay basis
            commonEmployee.PayBasis = PayBasis.Monthly;

            // bank account fields are present in same row!
            commonEmployee.BankAccount = EmployeeBankAccount(commonPayroll.Company.Banks, dataReader);

            // get the previous employment details
            PopulateEmployeePreviousEmployment(commonEmployee, dataReader);

            // get the year to dates
            PopulateEmployeeYearToDates(commonEmployee, dataReader);

            // AE details
            PopulateEmployeeAEDetails(commonEmployee);

            // holiday details
            PopulateEmployeeHolidaySetup(commonEmployee, dataReader);

            // EVC settings
            PopulateEmployeeEvcSettings(commonEmployee);

            commonEmployee.DefaultHoursWorkedInPeriodAdjusted = false;
            
            
            // return true
            return true;
        }

        /// <summary>
        /// Copies the previous-employment gross taxable pay and tax paid from the same employee
        /// row. Missing values become zero.
        /// </summary>
        private void PopulateEmployeePreviousEmployment(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            commonEmployee.PreviousEmploymentGrossTaxable =
                dataReader.Read<Decimal>("PreviousEmploymentGross", default(Decimal));
            commonEmployee.PreviousEmploymentTaxPaid =
                dataReader.Read<Decimal>("PreviousEmploymentTaxPaid", default(Decimal));
        }

        /// <summary>
        /// Builds the account from the row's bank columns and links the first bank whose SortCode
        /// equals BankSortCode. If no bank matches, Bank is null. The sort-code column is read
        /// again for each bank compared.
        /// </summary>
        private CommonBankAccount EmployeeBankAccount(CommonDataList<CommonBank, CommonCompany> banks, OleDbDataReader dataReader)
        {
            return new CommonBankAccount
                {
                    AccountName = dataReader.Read<String>("BankAccountName"),
                    AccountNo = dataReader.Read<String>("BankAccountNo"),
                    Reference1 = dataReader.Read<String>("BankSpare1"),
                    Reference2 = dataReader.Read<String>("BankSpare2"),
                    BuildingSocietyRollNumber = dataReader.Read<String>("BankReference"),
                    Bank = banks.FirstOrDefault(b => b.SortCode == dataReader.Read<String>("BankSortCode"))
                };
        }

        /// <summary>
        /// Runs the employment-related readers against the one employee row. The company is passed
        /// on to the this-employment and CIS readers.
        /// </summary>
        private void PopulateEmployeeEmploymentDetails(CommonCompany commonCompany, CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // this employment details
            PopulateEmployeeThisEmployment(commonCompany, commonEmployee, dataReader);

            // foreign details
            PopulateEmployeeForeignDetails(commonEmployee, dataReader);

            // working pattern
            PopulateEmployeeWorkingPattern(commonEmployee.WorkingPattern, dataReader);

            // starter declaration
            PopulateEmployeeStarterDeclaration(commonEmployee, dataReader);

            // directorship
            PopulateEmployeeDirectorship(commonEmployee, dataReader);
            
            // CIS Details
            PopulateEmployeeCISDetails(commonCompany, commonEmployee, dataReader);

        }

        #endregion
    }
}
