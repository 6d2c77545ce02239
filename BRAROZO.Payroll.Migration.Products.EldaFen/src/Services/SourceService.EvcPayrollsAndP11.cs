/*
 * Reads company, employee and payroll data from OleDb database tables and copies it onto the
 * shared Common* model objects. Most features come as a pair: one method builds a SQL string and
 * passes it to PopulateItems or PopulateItem with a per-row callback, and the callback maps one
 * reader row onto the model. PopulateCompanyEvcDetails is the exception: it opens its own
 * connection to the company configuration location and reads the row directly. Some calls depend
 * on earlier ones: GetNominalCodes can only match rows to adjustments already loaded into
 * CompanyAdjustments, and GetPayrollPeriods filters on the Year and Frequency that PopulatePayroll
 * sets. The payrollId counter is the only state the methods here share.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Xml.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
using Microsoft.Win32;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Builds the column list for a SELECT on EmployeePayments as one string, one column per
        /// line. ASPPYTD is the only renamed column and is returned under the alias ShPPYTD, so
        /// reader code must ask for that alias. The last column has no trailing comma but ends in a
        /// space, so text such as a FROM clause can be appended directly after it.
        /// </summary>
        private string EmployeePaymentsDefaultFields()
        {
            // The CRLF and indentation inside each literal only lay out the SQL text; Access
            // ignores them. Adding a column means adding a line with a trailing comma before
            // WorkerPaidERsNI, or the generated SQL breaks.
            return 
                "ActualPayTP,\r\n" +
                "                           ActualPayYTD,\r\n" +
                "                           AfterTaxAdditionsTP,\r\n" +
                "                           AfterTaxAdditionsYTD,\r\n" +
                "                           AfterTaxDeductionsTP,\r\n" +
                "                           AfterTaxDeductionsYTD,\r\n" +
                "                           ASPPCM,\r\n" +
                "                           ASPPCumulativeTotalDays,\r\n" +
                "                           ASPPPaidDaysTP,\r\n" +
                "                           ASPPPaidTP,\r\n" +
                "                           ASPPReducedDaysTP,\r\n" +
                "                           ASPPReducedWeeksTP,\r\n" +
                "                           ASPPYTD           AS ShPPYTD,\r\n" +
                "                           BeforeTaxAdditionsTP,\r\n" +
                "                           BeforeTaxAdditionsYTD,\r\n" +
                "                           BeforeTaxDeductionsTP,\r\n" +
                "                           BeforeTaxDeductionsYTD,\r\n" +
                "                           BenTaxedViaPayrollYTD,\r\n" +
                "                           Class1ANITP,\r\n" +
                "                           Class1ANIYTD,\r\n" +
                "                           ClockinSSP,\r\n" +
                "                           CostsProcessed,\r\n" +
                "                           Counter,\r\n" +
                "                           DateStamp,\r\n" +
                "                           DEANilDeductionReason,\r\n" +
                "                           DepartmentNo,\r\n" +
                "                           Director,\r\n" +
                "                           DirNormalNI,\r\n" +
                "                           EarningsAboveAUST,\r\n" +
                "                           EarningsAboveAUSTYTD,\r\n" +
                "                           EarningsAboveUST,\r\n" +
                "                           EarningsAboveUSTYTD,\r\n" +
                "                           EarningsST,\r\n" +
                "                           EarningsUST,\r\n" +
                "                           EmpePenConNOTPaidYTD,\r\n" +
                "                           EmpePenConPaidYTD,\r\n" +
                "                           EmployeeNITP,\r\n" +
                "                           EmployeeNIYTD,\r\n" +
                "                           EmployeeNo,\r\n" +
                "                           EmployerNITP,\r\n" +
                "                           EmployerNIYTD,\r\n" +
                "                           EmploymentStatus,\r\n" +
                "                           FreepayTP,  \r\n" +
                "                           FreepayYTD,\r\n" +
                "                           GrossNIableTP,\r\n" +
                "                           GrossNIableYTD,\r\n" +
                "                           GrossTaxableTP,\r\n" +
                "                           GrossTaxableYTD,\r\n" +
                "                           HolidayAccrued,\r\n" +
                "                           HolidayAccruedYTD,\r\n" +
                "                           HolidayEnteredValue,\r\n" +
                "                           HolidayLeftYTD,\r\n" +
                "                           HolidayPeriod,\r\n" +
                "                           HolidayRateTP,\r\n" +
                "                           HolidayTakenTP,\r\n" +
                "                           HolidayTakenYTD,\r\n" +
                "                           HolidayValueTP,\r\n" +
                "                           HolidayValueYTD,\r\n" +
                "                           illHealthLumpSum,\r\n" +
                "                           LastPaid,\r\n" +
                "                           LastPeriodWeeklyPaid,\r\n" +
                "                           LetterNo,\r\n" +
                "                           NeedsW2MRoutine,\r\n" +
                "                           NetPayTP,\r\n" +
                "                           NetPayYTD,\r\n" +
                "                           NIAdjEmployee,\r\n" +
                "                           NIAdjEmployer,\r\n" +
                "                           NIAdjPayBill,\r\n" +
                "                           NIAdjusted,\r\n" +
                "                           NICode,\r\n" +
                "                           NIEarnings1aTP,\r\n" +
                "                           NIEarnings1aYTD,\r\n" +
                "                           NIEarnings1bTP,\r\n" +
                "                           NIEarnings1bYTD,\r\n" +
                "                           NIEarnings1cTP,\r\n" +
                "                           NIEarnings1cYTD,\r\n" +
                "                           NIEarnings1dTP,\r\n" +
                "                           NIEarnings1dYTD,\r\n" +
                "                           NIEarnings1eTP,\r\n" +
                "                           NIHolidayExclCM,\r\n" +
                "                           NIHolidayPeriods,\r\n" +
                "                           NIHolidayStoredFull,\r\n" +
                "                           NIHolidayTotal,\r\n" +
                "                           NIPeriods,\r\n" +
                "                           NIRebateEETP,\r\n" +
                "                           NIRebateEEYTD,\r\n" +
                "                           NIRebateTP,\r\n" +
                "                           NIRebateYTD,\r\n" +
                "                           NotionalSalaryTP,\r\n" +
                "                           OffPayrollPayment,\r\n" +
                "                           OnStrike,\r\n" +
                "                           OvertimeHoursPayTP,\r\n" +
                "                           OvertimeHoursTP,\r\n" +
                "                           PaidUpTo,\r\n" +
                "                           PartialPaymentReason,\r\n" +
                "                           PayBillTP,\r\n" +
                "                           PayMethod,\r\n" +
                "                           PayNonIndividual,\r\n" +
                "                           PayrollDate,\r\n" +
                "                           PayrunPeriodNo,\r\n" +
                "                           PensionableEarningsTP,\r\n" +
                "                           PreviousEmploymentGrossTaxable,\r\n" +
                "                           PreviousEmploymentTaxPaid,\r\n" +
                "                           PreviousStudentLoanYTD,\r\n" +
                "                           QualifyingEarningsTP,\r\n" +
                "                           RandomString,\r\n" +
                "                           ReducedSAPWeeksTP,\r\n" +
                "                           ReduceSalaryByStatAmtTP,\r\n" +
                "                           RequestedZeroHours,\r\n" +
                "                           RoundingBFTP,\r\n" +
                "                           RoundingCFTP,\r\n" +
                "                           RTIField168,\r\n" +
                "                           RTIField171,\r\n" +
                "                           RTIField173,\r\n" +
                "                           RTIField174,\r\n" +
                "                           RTIField58A,\r\n" +
                "                           RTIField58B,\r\n" +
                "                           RTIField59,\r\n" +
                "                           RTIField60,\r\n" +
                "                           RTIField60A,\r\n" +
                "                           RTIField60B,\r\n" +
                "                           RTIField61,\r\n" +
                "                           RTIField62,\r\n" +
                "                           RTIField65,\r\n" +
                "                           SalaryPaidTP,\r\n" +
                "                           SalaryYTD,\r\n" +
                "                           SAPPaidTP,\r\n" +
                "                           SAPYTD,\r\n" +
                "                           SCONNo,\r\n" +
                "                           ShPPCumulativeHighWeeks,\r\n" +
                "                           ShPPCumulativeTotalWeeks,\r\n" +
                "                           ShPPHighWeeksTP,\r\n" +
                "                           ShPPPaidWeeksTP,\r\n" +
                "                           SickDaysPaidTP,\r\n" +
                "                           SMPCumulativeHighWeeks,\r\n" +
                "                           SMPCumulativeTotalWeeks,\r\n" +
                "                           SMPHighWeeksTP,\r\n" +
                "                           SMPPaidTP,\r\n" +
                "                           SMPPaidWeeksTP,\r\n" +
                "                           SMPYTD,\r\n" +
                "                           SplitNICode,\r\n" +
                "                           SplitNIPeriods,\r\n" +
                "                           SportingTestimonialPayTP,\r\n" +
                "                           SportingTestimonialPayYTD,\r\n" +
                "                           SPPPaidTP,\r\n" +
                "                           SPPYTD,\r\n" +
                "                           SSPEnteredValue,\r\n" +
                "                           SSPHoldingValue,\r\n" +
                "                           SSPPaidTP,\r\n" +
                "                           SSPPatternWeekNo,\r\n" +
                "                           SSPYTD,\r\n" +
                "                           StatutoryType,\r\n" +
                "                           StudentLoanEngaged,\r\n" +
                "                           StudentLoanPlanType,\r\n" +
                "                           StudentLoanRefund,\r\n" +
                "                           StudentLoanTP,\r\n" +
                "                           StudentLoanYTD,\r\n" +
                "                           TaxableEarningsYTD,\r\n" +
                "                           TaxableTP,\r\n" +
                "                           TaxCode,\r\n" +
                "                           TaxCreditDaysTP,\r\n" +
                "                           TaxCreditEngaged,\r\n" +
                "                           TaxCreditIDLastUsed,\r\n" +
                "                           TaxCreditPaidUpTo,\r\n" +
                "                           TaxCreditTP,\r\n" +
                "                           TaxCreditYTD,\r\n" +
                "                           TaxNiOverride,\r\n" +
                "                           TaxPaidTP,\r\n" +
                "                           TaxPaidYTD,\r\n" +
                "                           TaxPeriods,\r\n" +
                "                           TaxVersionNo,\r\n" +
                "                           TerminationPayTP,\r\n" +
                "                           TerminationPayYTD,\r\n" +
                "                           TNOverrideStatus,\r\n" +
                "                           TotalHoursPayTP,\r\n" +
                "                           TotalHoursPayYTD,\r\n" +
                "                           TotalHoursTP,\r\n" +
                "                           TotalNTP,\r\n" +
                "                           UseNotionalSalaryTP,\r\n" +
                "                           Week1,\r\n" +
                "                           WeeklyPay,\r\n" +
                "                           WeeklyPayFrequency,\r\n" +
                "                           WithholdSalaryTP,\r\n" +
                "                           WorkerPaidERsNI ";
        }
        /// <summary>
        /// Fills an employee's EVC settings from the employee's GUID and EVC rights row, filtering
        /// on commonEmployee.Id.
        /// </summary>
        private void PopulateEmployeeEvcSettings(CommonEmployee commonEmployee)
        {
            // Any exception while building the query or populating the settings is caught and
            // dropped. The method returns normally and EVCSettings keeps whatever values it held
            // before the call.
            try
            {
                // Both joins are LEFT JOINs, so the Employees row is still returned when there is
                // no Employees2 or EVCEmployeeRights row; the missing side's columns then come
                // back as nulls. Access needs the parentheses around the first join when chaining
                // two joins.
                var commandString = $@"SELECT Employees2.GUID, 
                                   EVCEmployeeRights.RightToRestrict, 
                                   EVCEmployeeRights.LastDeletionDate, 
                                   EVCEmployeeRights.LastRequestDate, 
                                   EVCEmployeeRights.LastRestrictionDate
                            FROM (Employees LEFT JOIN Employees2 ON Employees.EmployeeNo = Employees2.EmployeeNo) LEFT JOIN EVCEmployeeRights ON Employees.EmployeeNo = EVCEmployeeRights.EmployeeNo
                                WHERE Employees.EmployeeNo = {commonEmployee.Id} ";

                // PopulateItem passes the reader for this query to PopulateEmployeeEvcDetail,
                // which fills commonEmployee.EVCSettings.
                PopulateItem(commonEmployee.EVCSettings, commandString, PopulateEmployeeEvcDetail);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Maps one row of the EVC rights query onto the settings object. Only RightToRestrict has
        /// its own flag column; the delete and subject-access flags come from their dates.
        /// </summary>
        private bool PopulateEmployeeEvcDetail(CommonEmployeeEVCSettings commonEvcSettings, OleDbDataReader dataReader)
        {
            try
            {
                // The query selects Employees2.GUID, and this reads it by the name "Guid".
                commonEvcSettings.EvcId = dataReader.Read("Guid", default(string));
                commonEvcSettings.RightToRestrictLastActioned = dataReader.Read("LastRestrictionDate", default(DateTime)).ConvertToNullable();
                commonEvcSettings.RightToRestrict = dataReader.Read("RightToRestrict", false);
                commonEvcSettings.RightToDeleteLastActioned = dataReader.Read("LastDeletionDate", default(DateTime)).ConvertToNullable();
                // RightToDelete is true exactly when the converted LastDeletionDate has a value.
                // No separate column is read for it, so the flag and its date cannot disagree.
                commonEvcSettings.RightToDelete = commonEvcSettings.RightToDeleteLastActioned.HasValue;
                commonEvcSettings.RightToSARLastActioned = dataReader.Read("LastRequestDate", default(DateTime)).ConvertToNullable();
                // RightToSAR follows the same rule, using LastRequestDate.
                commonEvcSettings.RightToSAR = commonEvcSettings.RightToSARLastActioned.HasValue;
                return true;
            }
            catch (Exception ex)
            {

                // A failure part-way through still returns true, the same as success. Fields
                // assigned before the exception keep their new values and the rest keep their old
                // ones.
                return true;
            }
        }

        /// <summary>
        /// Reads the company's EVC opt-in status, external id and opt-in change date from the
        /// Companies table, matching on commonCompany.Id.
        /// </summary>
        private void PopulateCompanyEvcDetails(CommonCompany commonCompany)
        {
            try
            {
                var commandString = $@"SELECT EVCOptInStatus, CompanyExternalUId, EVCOptInLastChangedDate
                                FROM Companies
                                WHERE Id = {commonCompany.Id} ";

                // The connection is opened on _configuration.CompanyConfigLocation, not through
                // PopulateItems, so this method opens and closes its own connection and reader.
                OleDbConnection conn = null;

                if (OpenConnection(ref conn, _configuration.CompanyConfigLocation))
                {
                    OleDbDataReader dataReader = null;

                    // The three fields are assigned only when OpenReader returns true. Otherwise
                    // the company's EVCSettings are left unchanged.
                    if (conn.OpenReader(ref dataReader, commandString))
                    {
                        // CompanyExternalUId is stored as the company's EvcId.
                        commonCompany.EVCSettings.EvcId = dataReader.Read("CompanyExternalUId", default(string));
                        // OptIn is read with a default of true, unlike the boolean reads elsewhere
                        // here, which use false.
                        commonCompany.EVCSettings.OptIn = dataReader.Read("EVCOptInStatus", true);
                        commonCompany.EVCSettings.LastOptInStatusChanged =
                            dataReader.Read("EVCOptInLastChangedDate", default(DateTime)).ConvertToNullable();
                    }

                    // The reader is closed before the connection, the reverse of the order they
                    // were opened in.
                    dataReader.CloseReader();
                }

                conn.CloseConnection();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Loads the nominal code assigned to each pay element. Only CostNominals rows whose
        /// Element starts with 'P' and whose CostCentre is 0 are read, each joined to its
        /// NominalList entry through the list's ID.
        /// </summary>
        public Boolean GetNominalCodes(CommonCompany commonCompany)
        {
            return PopulateItems(commonCompany,
                @"SELECT CostNominals.Element,
                    CostNominals.CostCentre,
                    NominalList.Nominal,
                    NominalList.ID,
                    NominalList.NominalDescription
                FROM CostNominals 
                INNER JOIN NominalList ON CostNominals.Nominal = NominalList.ID
                WHERE LEFT(CostNominals.Element,1) = 'P' AND CostNominals.CostCentre = 0",
                PopulateNominalCode);
        }

        /// <summary>
        /// Links one pay element to its nominal code, provided the element matches a company
        /// adjustment. CompanyAdjustments must already be loaded, or no row can match and no
        /// nominal code is created.
        /// </summary>
        private bool PopulateNominalCode(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            int payCode;

            // Drops the leading 'P' and parses the rest as the adjustment id. For example, "P12"
            // gives 12. An element whose remainder is not a whole number, such as "PX", is
            // skipped.
            if (int.TryParse(dataReader.Read("element", default(string)).Remove(0, 1), out payCode))
            {
                var commonAdjustment =
                    commonCompany.CompanyAdjustments.FirstOrDefault(adj => adj.Id == payCode);

                var nominalName = dataReader.Read("Nominal", default(string));

                // A nominal code is only created when an adjustment with that id exists and the
                // Nominal text is not blank.
                if (commonAdjustment != null && !string.IsNullOrWhiteSpace(nominalName))
                {
                    // Entries are keyed by NominalList.ID, so every element that points to the
                    // same nominal ID updates the same entry. The last such row decides its
                    // PayCode.
                    var commonNominalCode = commonCompany.NominalCodes.Item(dataReader.Read("ID", default(int)));

                    // Name and Code both take the Nominal text, because the query selects no
                    // separate code column.
                    commonNominalCode.Name = nominalName;
                    commonNominalCode.Code = nominalName;
                    commonNominalCode.PayCode = commonAdjustment.Code;
                }
            }

            // Returns true for every row, including rows that were skipped.
            return true;
        }

        /// <summary>
        /// Loads recent P11 history rows for one employee from EmployeePayments. The filter uses
        /// EmployeeNo, while the EVC settings query uses Id.
        /// </summary>
        public Boolean GetP11Histories(CommonEmployee commonEmployee)
        {
            // The cutoff is today's date minus eight months, written as an Access #yyyy-MM-dd#
            // literal. A run on the 15th of a month takes payments dated on or after the 15th
            // eight months earlier, so the rows returned depend on the day the migration runs.
            string commandString = @"SELECT PayrunPeriodNo, PayrollDate, GrossNIableTP, WeeklyPay, WeeklyPayFrequency
                           FROM EmployeePayments
                            WHERE PayrollDate >= #" + DateTime.Today.AddMonths(-8).ToString("yyyy-MM-dd") + "# AND EmployeeNo = " +
                                       commonEmployee.EmployeeNo;

            return PopulateItems(commonEmployee, commandString, PopulateP11History);
        }

        /// <summary>
        /// Turns one payment row into a new P11 history entry.
        /// </summary>
        private bool PopulateP11History(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            var payrunPeriodNo = dataReader.Read("PayrunPeriodNo", default(int));

            // Each row gets the key Count + 1, so the entries are numbered 1, 2, 3 in the order
            // the rows are read. The query has no ORDER BY, so that order is whatever the database
            // returns.
            var commonP11History = commonEmployee.P11Histories.Item(commonEmployee.P11Histories.Count + 1, true, true);

            commonP11History.EmployeeNiableThisPeriod = dataReader.Read("GrossNIableTP", default(decimal));
            // Derives the frequency code from the two weekly columns in the row.
            commonP11History.PayFrequency = FrequencyFromPeriodDetails(dataReader.Read("WeeklyPay", default(bool)),
                dataReader.Read("WeeklyPayFrequency", default(int)));
            // PeriodNumber and TaxYear are both derived from PayrunPeriodNo by the extension
            // methods. No separate period or year column is read.
            commonP11History.PeriodNumber = payrunPeriodNo.PeriodNumberFromFullPayrollPeriodNumber();
            commonP11History.TaxYear = payrunPeriodNo.TaxYearFromFullPayrollPeriodNumber();
            commonP11History.PayDate = dataReader.Read("PayrollDate", default(DateTime));
            return true;
        }

        /// <summary>
        /// Turns the weekly flag and weekly frequency into a one-character frequency code.
        /// </summary>
        private string FrequencyFromPeriodDetails(bool weeklyPay, int weeklyPayFrequency)
        {
            // If the row is not weekly it is treated as monthly ("M"), whatever weeklyPayFrequency
            // holds.
            if (!weeklyPay) return "M";

            // For weekly rows, 2 gives "2" and 4 gives "4". Any other value, including 0, 1 or 3,
            // falls back to weekly "W".
            switch (weeklyPayFrequency)
            {
                case 2:
                    return "2";
                case 4:
                    return "4";
                default:
                    return "W";
            }
        }
        /// <summary>
        /// Loads payees from CompanyAgencies, reading only agencies whose AgencyType is 1.
        /// </summary>
        public Boolean GetPayees(CommonCompany commonCompany)
        {
            var commandString = @"SELECT  CompanyAgencies.Name, 
                                   CompanyAgencies.AgencyId,
                                   CompanyAgencies.BankName,
                                   CompanyAgencies.BankSortCode, 
                                   CompanyAgencies.BankAccountNo, 
                                   CompanyAgencies.BankAccountName, 
                                   CompanyAgencies.BankIncludeInBACS, 
                                   CompanyAgencies.BankRef1,
                                   CompanyAgencies.BankRef2
                        FROM CompanyAgencies 
                        WHERE CompanyAgencies.AgencyType = 1";
            return PopulateItems(commonCompany, commandString, PopulatePayees);
        }

        /// <summary>
        /// Copies one agency row onto a payee and its bank account, keyed by AgencyId.
        /// </summary>
        private bool PopulatePayees(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            var commonPayee = commonCompany.Payees.Item(dataReader.Read("AgencyId", default(int)));
            commonPayee.Name = dataReader.Read("Name", default(string));
            commonPayee.BankAccount.Bank.Name = dataReader.Read("BankName", default(string));
            commonPayee.BankAccount.Bank.SortCode = dataReader.Read("BankSortCode", default(string));
            commonPayee.BankAccount.AccountNo = dataReader.Read("BankAccountNo", default(string));
            commonPayee.BankAccount.AccountName = dataReader.Read("BankAccountName", default(string));
            // BankRef1 becomes Reference1, and BankRef2 is stored as the building society roll
            // number rather than a second reference.
            commonPayee.BankAccount.Reference1 = dataReader.Read("BankRef1", default(string));
            commonPayee.BankAccount.BuildingSocietyRollNumber = dataReader.Read("BankRef2", default(string));
            // IncludeBankDetails comes from the agency's BankIncludeInBACS column.
            commonPayee.IncludeBankDetails = dataReader.Read("BankIncludeInBACS", default(bool));

            return true;
        }

        /// <summary>
        /// Loads the calendar periods for one payroll. It relies on Year and Frequency having been
        /// set, which PopulatePayroll does.
        /// </summary>
        public Boolean GetPayrollPeriods(CommonPayroll commonPayroll)
        {
            // PeriodNo is filtered to a thousand-wide block based on the year. For example, Year 5
            // selects PeriodNo 5000 through 5999. Frequency is converted back to its stored text
            // and compared in double quotes, which Access accepts for string literals. ORDER BY
            // StartDate makes periods get added in start-date order.
            var commandString = $@"SELECT PayFrequency, 
                                  PeriodNo, 
                                  PayDate, 
                                  StartDate, 
                                  EndDate, 
                                  Calculated, 
                                  Finalised, 
                                  PeriodStart, 
                                  PeriodEnd
                            FROM PayrollCalendar
                            WHERE {commonPayroll.Year * 1000} <= PeriodNo AND
                                  PeriodNo <= {commonPayroll.Year * 1000 + 999} AND
                                  PayFrequency = ""{commonPayroll.Frequency.ToPayFrequency()}""
                            ORDER BY StartDate";

            // The result of PopulateItems is ignored, and the method returns true either way.
            PopulateItems(commonPayroll, commandString, PopulatePayrollPeriod);

            return true;
        }

        /// <summary>
        /// Builds a new period for each row and appends it, so running the load twice adds every
        /// period a second time.
        /// </summary>
        private bool PopulatePayrollPeriod(CommonPayroll commonPayroll, OleDbDataReader dataReader)
        {
            var commonPayrollPeriod = new CommonPayrollPeriod();

            commonPayrollPeriod.PayDate = dataReader.Read("PayDate", default(DateTime));
            // TaxDates uses StartDate and EndDate, and PeriodDates uses PeriodStart and PeriodEnd.
            // Each value is wrapped in a DateTime? that always has a value, so neither range has
            // an open end here.
            commonPayrollPeriod.TaxDates = new CommonDateRange(
                new DateTime?(dataReader.Read("StartDate", default(DateTime))),
                new DateTime?(dataReader.Read("EndDate", default(DateTime))));
            commonPayrollPeriod.PeriodDates = new CommonDateRange(
                new DateTime?(dataReader.Read("PeriodStart", default(DateTime))),
                new DateTime?(dataReader.Read("PeriodEnd", default(DateTime))));
            // Calculated and Finalised are copied as they are from the calendar row.
            commonPayrollPeriod.Calculated = dataReader.Read("Calculated", default(bool));
            commonPayrollPeriod.Finalised = dataReader.Read("Finalised", default(bool));
            commonPayroll.PayrollPeriods.Add(commonPayrollPeriod);

            return true;
        }

        public Boolean GetPayrolls(CommonCompany commonCompany)
        {
            // The calendar year depends on the company's year-end state. If the company is set to
            // the new tax year (None: that year is still incomplete), DatabaseYearVersion is used.
            // Otherwise the previous year's calendar is read.
            var year = commonCompany.TaxYearCompletionState == TaxYearCompletionState.None
                ? commonCompany.DatabaseYearVersion
                : commonCompany.DatabaseYearVersion - 1;

            // Company is cross-joined with PayrollCalendar so every calendar row carries
            // MonthlyCalPayDay. DISTINCT then gives one row for each different pair of
            // PayFrequency and MonthlyCalPayDay found in that year's period range.
            var commandString = $@"SELECT DISTINCT PayFrequency, MonthlyCalPayDay
                               FROM PayrollCalendar, Company
                               WHERE {year * 1000} <= PeriodNo AND 
                                     PeriodNo <= {year * 1000 + 999}";

            // PopulatePayroll runs once per distinct pair and creates one payroll each time.
            return PopulateItems(commonCompany, commandString, PopulatePayroll);
        }

        /// <summary>
        /// Creates a payroll from one frequency row, using the shared payrollId counter for its
        /// key.
        /// </summary>
        private bool PopulatePayroll(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // The counter is raised before use, so each payroll gets the next id after the last
            // one handed out. Because the counter lives on the service, ids keep rising across
            // calls instead of restarting.
            payrollId++;

            // The same PayFrequency text supplies both the display name and the frequency value.
            var commonPayroll = commonCompany.Payrolls.Item(payrollId, true, true);
            commonPayroll.Name = dataReader.Read("PayFrequency", default(string)).ToPayFrequencyDescription();
            commonPayroll.Frequency = dataReader.Read("PayFrequency", default(string)).ToPayFrequency();
            // Year is always DatabaseYearVersion, even when GetPayrolls read the previous year's
            // calendar. GetPayrollPeriods later builds its PeriodNo range from this Year.
            commonPayroll.Year = commonCompany.DatabaseYearVersion;

            // Only monthly payrolls get a PaymentDateType from MonthlyCalPayDay; for other
            // frequencies the column is ignored.
            if (commonPayroll.IsMonthly())
            {
                commonPayroll.PaymentDateType =
                    PaymentDateTypeFromBusiness(dataReader.Read("MonthlyCalPayDay", default(int)));
            }

            return true;
        }

        /// <summary>
        /// Maps the stored monthly pay-day setting to a PaymentDateType: 1 gives Following, 2
        /// Preceding and 3 SameDate.
        /// </summary>
        private PaymentDateType PaymentDateTypeFromBusiness(int monthlyCalendarPayDay)
        {
            switch (monthlyCalendarPayDay)
            {
                case 1:
                    return PaymentDateType.Following;
                case 2:
                    return PaymentDateType.Preceding;
                case 3:
                    return PaymentDateType.SameDate;
                default:
                    // Values 4 to 10 map to SameDateWorkingDay. Anything else, such as 0, a
                    // negative number or 11, falls back to SameDate, the same result as 3.
                    return (monthlyCalendarPayDay >= 4 && monthlyCalendarPayDay <= 10)
                        ? PaymentDateType.SameDateWorkingDay
                        : PaymentDateType.SameDate;
            }
        }
    }
}
