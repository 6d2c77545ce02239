/*
 * Reads source payroll data into the common migration objects: employee bank details, diary notes
 * and working patterns, plus whole-client tables for pension duties, pay components and leave
 * defaults, and the company's payrolls and their current period. The public Get methods that query
 * build SQL and pass it to PopulateItems with a private Populate callback that fills the target
 * object from each row. The Load methods fill DataTable fields for the whole client in one query
 * each. PopulateWorkingPattern reads the two working-pattern tables, so
 * LoadEmployerAndEmployeeWorkingPattern must run before it. PopulatePayroll numbers payrolls from
 * the shared payrollId field, so ids keep climbing across calls.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using Microsoft.VisualBasic.FileIO;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        #region Employee Methods

        /// <summary>
        /// Populates an employees bank account details
        /// </summary>
        /// <param name="commonEmployee">The employee to populate</param>
        /// <param name="dataReader">The data reader containing the employees banking information</param>
        private void PopulateEmployeeBankAccount(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            // A new bank account replaces any existing one; the sort code is kept on the nested
            // bank object because the name lookup below is keyed on it.
            commonEmployee.BankAccount = new CommonBankAccount
            {
                Bank = new CommonBank { SortCode = dataReader.Read<string>("BankCode") },
                AccountNo = dataReader.Read<string>("BankAcNo"),
                AccountName = dataReader.Read<string>("BankAcName"),
                BuildingSocietyRollNumber = dataReader.Read<string>("BldgSocRef")
            };

            // The lookup runs for any non-null sort code, including an empty one; with a null sort
            // code the bank name and branch are left unset.
            if (commonEmployee.BankAccount.Bank.SortCode != null)
            {
                // The sort code is quoted through Utils.GetSqlStringForStringDataType and matched
                // against tblContacts.FirstName; the bank name comes from SecondName and the
                // branch from City.
                var bankQuery = "SELECT SecondName, City FROM tblContacts WHERE FirstName = " +
                                Utils.GetSqlStringForStringDataType(commonEmployee.BankAccount.Bank.SortCode);
                // Uses the shared _t2dataDBConnection and _t2dataDBReader fields rather than the
                // employee's data reader, and sets the bank name and branch only when OpenReader
                // returns true.
                if(_t2dataDBConnection.OpenReader(ref _t2dataDBReader, bankQuery, this._isSQLT2Data, true))
                {
                    commonEmployee.BankAccount.Bank.Name = _t2dataDBReader.Read<string>("SecondName");
                    commonEmployee.BankAccount.Bank.BranchName = _t2dataDBReader.Read<string>("City");
                }
            }
        }
        #endregion
        /// <summary>
        /// A fund number above zero counts as a pension being set, so 3 gives true while 0 or -1
        /// give false.
        /// </summary>
        private static bool IsEmployeePensionSet(int fundNo)
        {
            return fundNo > 0;
        }

        /// <summary>
        /// Gets the diary notes of the employee and loads them into the migration engine
        /// </summary>
        /// <param name="commonEmployee">The employee to populate</param>
        public bool GetEmployeeNotes(CommonEmployee commonEmployee)
        {
            // Only the detail text and date are selected, filtered by the employee's Id, which is
            // placed straight into the query text.
            var query = $@"SELECT [EeDiary].[Detail],
                    [EeDiary].[Date]
                    FROM [EeDiary]
                    WHERE [EeDiary].[EeID] = {commonEmployee.Id}";

            // Runs the query against the company's database type and calls PopulateEmployeeNotes
            // for each diary row; the result of PopulateItems is returned as is.
            return this.PopulateItems(commonEmployee, query, commonEmployee.Company.IsSQL, PopulateEmployeeNotes);
        }

        /// <summary>
        /// Adds a note to the employee when the diary entry has text
        /// </summary>
        /// <param name="commonEmployee">The employee to populate</param>
        /// <param name="dataReader">The data reader containing the diary entry</param>
        private bool PopulateEmployeeNotes(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            // Diary rows whose Detail is null, empty or whitespace are skipped and add no note.
            if (!string.IsNullOrWhiteSpace(dataReader.Read<string>("Detail")))
            {
                commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote
                {
                    NoteText = dataReader.Read<string>("Detail"),
                    NoteDate = dataReader.Read<DateTime>("Date")
                });
            }

            // Returns true whether or not a note was added, so a skipped row is not reported as a
            // failure.
            return true;
        }

        /// <summary>
        /// Loads nothing and always reports success, so the employee's benefits are left as they
        /// were.
        /// </summary>
        public bool GetEmployeeBenefits(CommonEmployee commonEmployee)
        {
            return true;
        }

        /// <summary>
        /// Loads nothing and always reports success, so non-statutory leave is left as it was.
        /// </summary>
        public bool GetEmployeeNonStatutoryLeaves(CommonEmployee commonEmployee)
        {
            return true;
        }

        /// <summary>
        /// Fills the work pattern from default employer settings and employee specific settings
        /// </summary>
        /// <param name="workingPattern">Working pattern object</param>
        /// <param name="commonEmployee">The employee the working pattern belongs to</param>
        private void PopulateWorkingPattern(CommonEmployeeWorkingPattern workingPattern, CommonEmployee commonEmployee)
        {
            // Select with no filter returns every row of the employer default pattern table.
            var defaultWorkingPatterns = _employerDefaultWorkingPatterns.Select();
            // Only a single employer row is used as the base pattern; zero or several rows fall
            // through to Monday to Friday.
            if (defaultWorkingPatterns.Count() == 1)
            {
                workingPattern.Monday = defaultWorkingPatterns[0]["Monday"].ReadDBValue<bool>();
                workingPattern.Tuesday = defaultWorkingPatterns[0]["Tuesday"].ReadDBValue<bool>();
                workingPattern.Wednesday = defaultWorkingPatterns[0]["Wednesday"].ReadDBValue<bool>();
                workingPattern.Thursday = defaultWorkingPatterns[0]["Thursday"].ReadDBValue<bool>();
                workingPattern.Friday = defaultWorkingPatterns[0]["Friday"].ReadDBValue<bool>();
                workingPattern.Saturday = defaultWorkingPatterns[0]["Saturday"].ReadDBValue<bool>();
                workingPattern.Sunday = defaultWorkingPatterns[0]["Sunday"].ReadDBValue<bool>();
            }
            else
            {
                // Zero rows take the Monday to Friday default without a warning; two or more rows
                // take it with a warning.
                if (defaultWorkingPatterns.Count() > 1)
                {
                    commonEmployee.WarningsToAdd.Add(new CommonMessage()
                    {
                        Message = "Multiple working patterns found for the employer, using Monday to Friday as the default."
                    });
                }

                workingPattern.Monday = true;
                workingPattern.Tuesday = true;
                workingPattern.Wednesday = true;
                workingPattern.Thursday = true;
                workingPattern.Friday = true;
                workingPattern.Saturday = false;
                workingPattern.Sunday = false;
            }

            // Filters the preloaded employee pattern table by EeID, so no query is run per
            // employee.
            var workingPatterns = _allEmployeeWorkingPatterns.Select($"EeID = {commonEmployee.Id}");
            if (workingPatterns.Count() > 0)
            {
                // With two or more rows for the employee, a warning is added and the employer or
                // default pattern set above is kept.
                if (workingPatterns.Count() > 1)
                {
                    commonEmployee.WarningsToAdd.Add(new CommonMessage()
                    {
                        Message = $"Multiple working patterns found for {commonEmployee.Forename} {commonEmployee.Middlenames} {commonEmployee.Surname}, employee reference: {commonEmployee.Code}, unable to migrate the working pattern."
                    });
                }
                else
                {
                    // A single row is applied only if its DateFrom is on or before the current
                    // time; a row starting tomorrow leaves the base pattern in place and adds the
                    // warning below.
                    if (workingPatterns[0]["DateFrom"].ReadDBValue<DateTime>() <= DateTime.Now)
                    {
                        workingPattern.Monday = workingPatterns[0]["Monday"].ReadDBValue<bool>();
                        workingPattern.Tuesday = workingPatterns[0]["Tuesday"].ReadDBValue<bool>();
                        workingPattern.Wednesday = workingPatterns[0]["Wednesday"].ReadDBValue<bool>();
                        workingPattern.Thursday = workingPatterns[0]["Thursday"].ReadDBValue<bool>();
                        workingPattern.Friday = workingPatterns[0]["Friday"].ReadDBValue<bool>();
                        workingPattern.Saturday = workingPatterns[0]["Saturday"].ReadDBValue<bool>();
                        workingPattern.Sunday = workingPatterns[0]["Sunday"].ReadDBValue<bool>();
                    }
                    else
                    {
                        commonEmployee.WarningsToAdd.Add(new CommonMessage()
                        {
                            Message = $"Working pattern for {commonEmployee.Name} {commonEmployee.Middlenames} {commonEmployee.Surname}, employee reference: {commonEmployee.Code}, is set to start on {workingPatterns[0]["DateFrom"].ReadDBValue<DateTime>()}, unable to migrate"
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Loads the employer default and employee working pattern tables for the whole client
        /// </summary>
        /// <param name="isSQL">If True, the DB type is MS SQL</param>
        private void LoadEmployerAndEmployeeWorkingPattern(bool isSQL)
        {
            // Both tables are loaded in full and replace the fields PopulateWorkingPattern reads,
            // so calling this again reloads all patterns.
            var query = "SELECT * FROM [ErAbsence_Pattern_Default]";
            _employerDefaultWorkingPatterns = Utils.LoadDataTable(query, "ErAbsence_Pattern_Default", _connection.ConnectionString.ToString(), isSQL);

            query = "SELECT * FROM [EeAbsence_Pattern]";
            _allEmployeeWorkingPatterns = Utils.LoadDataTable(query, "EeAbsence_Pattern", _connection.ConnectionString.ToString(), isSQL);
        }

        /// <summary>
        /// Gets the EeRun_Pension_Duty data table for the whole client
        /// </summary>
        /// <param name="isSQL">If True, the DB type is MS SQL</param>
        private void LoadEeRunPensionDuties(bool isSQL)
        {
            // Rows are ordered by RunID so that, for each employee, earlier runs come before later
            // ones in the loaded table.
            const string query = @"SELECT [EeRun_Pension_Duty].[EeRun_Pension_ID],
                            [EeRun_Pension_Duty].[EeID],
                            [EeRun_Pension_Duty].[RunID],
                            [EeRun_Pension_Duty].[OptIn_Enrolment_Date],
                            [EeRun_Pension_Duty].[Auto_Enrolment_Date],
                            [EeRun_Pension_Duty].[OptOut_Refund_Due_Date],
                            [EeRun_Pension_Duty].[Existing_Member_Join_Date],
                            [EeRun_Pension_Duty].[Non_Jobholder_Worker_Start_Date],
                            [EeRun_Pension_Duty].[Auto_Reenrolment_Date],
                            [EeRun_Pension_Duty].[Assessment_Date],
                            [EeRun_Pension_Duty].[Eligible_Jobholder],
                            [EeRun_Pension_Duty].[Non_Eligible_Jobholder],
                            [EeRun_Pension_Duty].[Non_Jobholder_Worker],
                            [EeRun_Pension_Duty].[Non_Reform_Worker],
                            [EeRun_Pension_Duty].[Auto_Enrolment_Ee_Pension_ID],
                            [EeRun_Pension_Duty].[OptIn_Enrolment_Ee_Pension_ID],
                            [EeRun_Pension_Duty].[OptOut_Refund_Due_Ee_Pension_ID],
                            [EeRun_Pension_Duty].[Active_Membership_Start_Ee_Pension_ID]
                            FROM[EeRun_Pension_Duty]
                            ORDER BY [EeRun_Pension_Duty].[RunID]"
                ;

            // The table is stored in _eeRunPensionDuties for the whole client.
            _eeRunPensionDuties = Utils.LoadDataTable(query, "EeRun_Pension_Duty", _connection.ConnectionString.ToString(), isSQL);
        }

        /// <summary>
        /// Loads the basic Ee_Components data table for the whole client
        /// </summary>
        /// <param name="isSQL">If True, the DB type is MS SQL</param>
        private void LoadBasicEeComponentDetails(bool isSQL)
        {
            // The inner join drops any EeComponents row with no matching PayComponents row, and
            // gives each remaining employee component the pay component's description and flags.
            const string query = @"SELECT [EeComponents].[EeID],
                            [EeComponents].[PCompID],
                            [EeComponents].[ECRate],
                            [EeComponents].[StandardHours],
                            [PayComponents].[PCDescr],
                            [PayComponents].[PCTaxable],
                            [PayComponents].[PCNIable],
                            [PayComponents].[PCDeduction],
                            [PayComponents].[PCUnitBased],
                            [PayComponents].[PCNetToGross],
                            [PayComponents].[PCBenefitInKind],
                            [PayComponents].[PCRateType]
                            FROM [EeComponents]
                            INNER JOIN [PayComponents] ON [EeComponents].[PCompID] = [PayComponents].[PCompID]";

            // The table is stored in _eeComponentsBasic for the whole client.
            _eeComponentsBasic = Utils.LoadDataTable(query, "EeComponents", _connection.ConnectionString.ToString(), isSQL);
        }

        #region Leaves 

        /// <summary>
        /// Loads the leave type related tables for the whole client
        /// </summary>
        /// <param name="isSQL">If True, the DB type is MS SQL</param>
        private void LoadLeaveTypeTables(bool isSQL)
        {
            // One row per employee, holding that employee's default method for each statutory
            // leave type.
            const string eeQuery = @"SELECT [EeSwitches].[EeID],
                    [EeSwitches].[DefaultSAP],
                    [EeSwitches].[DefaultSMP],
                    [EeSwitches].[DefaultSPPA],
                    [EeSwitches].[DefaultSPPB],
                    [EeSwitches].[DefaultSSP],
                    [EeSwitches].[Default_SHPP_A],
                    [EeSwitches].[Default_SHPP_B],
                    [EeSwitches].[Default_SPBP],
                    [EeSwitches].[Default_SNCP]
                    FROM [EeSwitches]";

            _eeSwitches = Utils.LoadDataTable(eeQuery, "EeSwitches", _connection.ConnectionString.ToString(), isSQL);

            // TOP 1 keeps a single employer default row; with no ORDER BY, the query does not fix
            // which row that is when the table has several.
            const string erQuery = @"SELECT TOP 1 [ErAbsence_Method_Default].[SAP],
                    [ErAbsence_Method_Default].[SMP],
                    [ErAbsence_Method_Default].[SPP_A],
                    [ErAbsence_Method_Default].[SPP_B],
                    [ErAbsence_Method_Default].[SSP],
                    [ErAbsence_Method_Default].[SHPP_A],
                    [ErAbsence_Method_Default].[SHPP_B],
                    [ErAbsence_Method_Default].[SPBP],
                    [ErAbsence_Method_Default].[SNCP]
                    FROM [ErAbsence_Method_Default]";

            _erAbsence_Method_Default = Utils.LoadDataTable(erQuery, "ErAbsence_Method_Default", _connection.ConnectionString.ToString(), isSQL);

        }
        #endregion

        #region Payrolls

        /// <summary>
        ///     Gets the payrolls within the company and loads them into the migration engine
        /// </summary>
        /// <param name="commonCompany">The company to populate</param>
        public bool GetPayrolls(CommonCompany commonCompany)
        {
            // Reads the four frequency flags from a single employer row; TOP 1 limits
            // PopulatePayroll to at most one call.
            const string Query = @"SELECT TOP 1 [Employer Details].[Weekly],
                    [Employer Details].[Fortnightly],
                    [Employer Details].[FourWeekly],
                    [Employer Details].[Monthly]
                   FROM [Employer Details]";

            // PopulatePayroll runs for the returned row and creates one payroll for each flag that
            // is set.
            return this.PopulateItems(commonCompany, Query, commonCompany.IsSQL, PopulatePayroll);
        }

        /// <summary>
        /// Populate the payroll objects in the migration engine
        /// </summary>
        /// <param name="commonCompany">The company to populate</param>
        /// <param name="dataReader">The data reader containing the company payroll data</param>
        private bool PopulatePayroll(CommonCompany commonCompany, DbDataReader dataReader)
        {
            // Flags are checked in the order weekly, fortnightly, four-weekly, monthly, which
            // fixes the ids: starting from payrollId 0 with Weekly and Monthly set, weekly gets 1
            // and monthly gets 2.
            if (dataReader.Read<bool>("Weekly", false))
            {
                // payrollId is a field rather than a local, so it is incremented before use and
                // the first payroll gets one more than its value at the start.
                payrollId++;
                // Item with create and add set makes a new payroll under this id and adds it to
                // the company's collection.
                var commonPayroll = commonCompany.Payrolls.Item(payrollId, create: true, add: true);
                // The codes W, 2, 4 and M set here are the frequency values PopulatePayrollPeriod
                // branches on.
                commonPayroll.Frequency = "W";
                // Every payroll takes the company's database year, which GetPayrollPeriods uses to
                // pick runs.
                commonPayroll.Year = commonCompany.DatabaseYearVersion;
            }

            if (dataReader.Read<bool>("Fortnightly", false))
            {
                payrollId++;
                var commonPayroll = commonCompany.Payrolls.Item(payrollId, create: true, add: true);
                commonPayroll.Frequency = "2";
                commonPayroll.Year = commonCompany.DatabaseYearVersion;
            }

            if (dataReader.Read<bool>("FourWeekly", false))
            {
                payrollId++;
                var commonPayroll = commonCompany.Payrolls.Item(payrollId, create: true, add: true);
                commonPayroll.Frequency = "4";
                commonPayroll.Year = commonCompany.DatabaseYearVersion;
            }

            if (dataReader.Read<bool>("Monthly", false))
            {
                payrollId++;
                var commonPayroll = commonCompany.Payrolls.Item(payrollId, create: true, add: true);
                commonPayroll.Frequency = "M";
                commonPayroll.Year = commonCompany.DatabaseYearVersion;
                // Only the monthly payroll gets a last-day payment date type; the other
                // frequencies leave it unchanged.
                commonPayroll.PaymentDateType = PaymentDateType.LastDay;
            }

            return true;
        }

        /// <summary>
        ///     Gets the payroll periods within the payroll and loads them into the migration engine
        /// </summary>
        /// <param name="commonPayroll">The payroll to populate</param>
        public bool GetPayrollPeriods(CommonPayroll commonPayroll)
        {
            // Picks the latest run for this payroll's year and frequency, converted with
            // ToIPPFrequency, by ordering on Period descending with TOP 1.
            var query = $@"SELECT TOP 1 [PayrollRuns].[Period],
                                [PayrollRuns].[RunDate],
                                [PayrollRuns].[Tax_Period_Start_Date],
                                [PayrollRuns].[Tax_Period_End_Date],
                                [PayrollRuns].[Period_Start_Date],
                                [PayrollRuns].[Period_End_Date]
                                FROM [PayrollRuns] 
                                WHERE [PayrollRuns].[PYear] = {commonPayroll.Year} AND [PayrollRuns].[Frequency] = {commonPayroll.Frequency.ToIPPFrequency()}
                                ORDER BY [PayrollRuns].[Period] DESC"
                ;

            // The result of PopulateItems is ignored, so this returns true even when no run is
            // found.
            this.PopulateItems(commonPayroll, query, commonPayroll.Company.IsSQL, PopulatePayrollPeriod);
            return true;
        }

        /// <summary>
        /// Populate the payroll period objects in the migration engine
        /// </summary>
        /// <param name="commonPayroll">The payroll to populate</param>
        /// <param name="dataReader">The data reader containing the payroll period data</param>
        private bool PopulatePayrollPeriod(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            // These defaults stay in place for any frequency outside both branches below: a
            // DateTime.MinValue pay date and date ranges with no ends.
            var payDate = new DateTime();
            var currentTaxPeriodDates = new CommonDateRange(null, null);
            var currentPeriodDates = new CommonDateRange(null, null);

            // Day-based frequencies project the next period from the last run by a fixed number of
            // days.
            if (commonPayroll.Frequency == "W" || commonPayroll.Frequency == "2" || commonPayroll.Frequency == "4")
            {
                // W adds 7, 2 adds 14 and 4 adds 28; a weekly last run on 29 Mar 2024 gives a pay
                // date of 5 Apr 2024, and the new tax period runs from the day after the old tax
                // period end to seven days after it.
                var addDays = commonPayroll.Frequency == "W" ? 7 : commonPayroll.Frequency == "2" ? 14 : 28;
                payDate = dataReader.Read<DateTime>("RunDate").AddDays(addDays);
                currentTaxPeriodDates = new CommonDateRange(dataReader.Read<DateTime>("Tax_Period_End_Date").AddDays(1), dataReader.Read<DateTime>("Tax_Period_End_Date").AddDays(addDays));
                currentPeriodDates = new CommonDateRange(dataReader.Read<DateTime>("Period_End_Date").AddDays(1), dataReader.Read<DateTime>("Period_End_Date").AddDays(addDays));
            }
            else if (commonPayroll.Frequency == "M" || commonPayroll.Frequency == "Q" || commonPayroll.Frequency == "B" || commonPayroll.Frequency == "A")
            {
                // Month-based frequencies add calendar months: M is 1, Q is 3, B is 6 and anything
                // else in this branch, A, is 12.
                var addMonths = commonPayroll.Frequency == "M" ? 1 : commonPayroll.Frequency == "Q" ? 3 : commonPayroll.Frequency == "B" ? 6 : 12;
                // AddMonths clamps to the month's last day, so a monthly run on 31 Jan 2024
                // projects to 29 Feb 2024.
                payDate = dataReader.Read<DateTime>("RunDate").AddMonths(addMonths);
                currentTaxPeriodDates = new CommonDateRange(dataReader.Read<DateTime>("Tax_Period_End_Date").AddDays(1), dataReader.Read<DateTime>("Tax_Period_End_Date").AddMonths(addMonths));
                currentPeriodDates = new CommonDateRange(dataReader.Read<DateTime>("Period_End_Date").AddDays(1), dataReader.Read<DateTime>("Period_End_Date").AddMonths(addMonths));
            }

            // The tax year cut-off is 5 April of the following calendar year, so Year 2023 gives 5
            // Apr 2024.
            var currentTaxYearCutOff = new DateTime(commonPayroll.Year + 1, 4, 5);

            // A new period is created and added under key Count + 1, so it follows any periods
            // already present.
            var payrollPeriod = commonPayroll.PayrollPeriods.Item(commonPayroll.PayrollPeriods.Count + 1, true, true);
            // If both the projected pay date and the projected tax period end fall within the tax
            // year, the next open period is recorded; otherwise the last run is stored as
            // finalised. For Year 2023 monthly with RunDate 28 Feb 2024, the pay date is 28 Mar
            // 2024, so period Period + 1 is open; with RunDate 28 Mar 2024 it is 28 Apr 2024, so
            // the last run is kept.
            if (payDate <= currentTaxYearCutOff && currentTaxPeriodDates.To <= currentTaxYearCutOff)
            {
                payrollPeriod.Finalised = false;
                payrollPeriod.Calculated = false;
                // The open period is numbered one past the last run and is neither calculated nor
                // finalised.
                payrollPeriod.Period = dataReader.Read<int>("Period") + 1;
                payrollPeriod.PayDate = payDate;
                payrollPeriod.TaxDates = currentTaxPeriodDates;
                payrollPeriod.PeriodDates = currentPeriodDates;
            }
            else
            {
                // When the next period would cross into the next tax year, the last run is kept
                // with its own stored number, dates and pay date, marked calculated and finalised.
                payrollPeriod.Finalised = true;
                payrollPeriod.Calculated = true;
                payrollPeriod.Period = dataReader.Read<int>("Period");
                payrollPeriod.PayDate = dataReader.Read<DateTime>("RunDate");
                payrollPeriod.TaxDates = new CommonDateRange(dataReader.Read<DateTime>("Tax_Period_Start_Date"),
                    dataReader.Read<DateTime>("Tax_Period_End_Date"));
                payrollPeriod.PeriodDates = new CommonDateRange(dataReader.Read<DateTime>("Period_Start_Date"),
                    dataReader.Read<DateTime>("Period_End_Date"));
            }

            return true;
        }
        #endregion
    }
}
