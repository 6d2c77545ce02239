/*
 * Reads bank and employee data from the GarnoTec source databases into the common company and
 * payroll model. Bank account fields are first copied from a datafile row. The bank name and
 * branch are then looked up by sort code in tblContacts. GetEmployees connects to the T2 data
 * store, using SQL Server credentials from _t2s when _isSQLT2Data is set and the company config
 * location otherwise. It loads lookup tables, then runs a fixed sequence of queries, each handed
 * to PopulateItems with its own per-row callback; the main employee query is processed before
 * PopulateNiEarnings walks commonPayroll.Employees. The T2 connection and reader live in the
 * shared fields _t2dataDBConnection and _t2dataDBReader, which are closed in a finally block.
 */
using System;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System.Data.Common;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using System.Windows.Forms;


namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        #region BankAccounts

        /// <summary>
        /// The company's first bank account, made when missing, receives the sort code, account
        /// name, number and BACS reference.
        /// </summary>
        private bool PopulateBankAccountDatafileDetails(CommonCompany commonCompany, DbDataReader dataReader)
        {
            // Each column below is read with null as the fallback passed to Read, so a missing
            // value clears the field rather than keeping an earlier one.
            var commonBankAccount = commonCompany.BankAccounts.Item(1, true, true);

            // The sort code set here is the key PopulateBankAccountT2DataDetails uses; if it stays
            // null, that lookup is skipped.
            commonBankAccount.Bank.SortCode = dataReader.Read<string>("BankCode", null);
            commonBankAccount.AccountName = dataReader.Read<string>("ACName", null);
            commonBankAccount.AccountNo = dataReader.Read<string>("ACNum", null);
            commonBankAccount.Reference1 = dataReader.Read<string>("BACS No", null);

            // There is no failure path here; any exception from the reader propagates to the
            // caller.
            return true;
        }

        /// <summary>
        /// Looks up the bank name and branch from tblContacts using the sort code as FirstName;
        /// nothing is queried when there is no bank account or its sort code is null.
        /// </summary>
        private bool PopulateBankAccountT2DataDetails(CommonCompany commonCompany)
        {
            // Both start as null so the finally block closes only what was actually opened.
            DbConnection dbConnection = null;
            DbDataReader dbDataReader = null;

            try
            {
                // Unlike PopulateBankAccountDatafileDetails, this calls Item(1) without the extra
                // arguments, and the null-conditional check covers the case where no account is
                // returned.
                var commonBankAccount = commonCompany.BankAccounts.Item(1);
                if (commonBankAccount?.Bank.SortCode != null)
                {
                    // The sort code is turned into a SQL string literal by
                    // Utils.GetSqlStringForStringDataType and matched against FirstName.
                    // SecondName becomes the bank name and City becomes the branch.
                    var sqlcommand = "SELECT SecondName, City FROM tblContacts WHERE FirstName = " + Utils.GetSqlStringForStringDataType(commonBankAccount.Bank.SortCode);

                    // The credential values stay empty for the file-based source, where only the
                    // database name is filled in.
                    var databaseName = string.Empty;
                    var loginName = string.Empty;
                    var loginPassword = string.Empty;
                    var serverName = string.Empty;
                    var portNumber = string.Empty;

                    if (_isSQLT2Data)
                    {
                        databaseName = _t2s.DatabaseName;
                        loginName = _t2s.LoginName;
                        loginPassword = _t2s.LoginPassword;
                        serverName = _t2s.ServerName;
                        portNumber = _t2s.PortNumber;
                    }
                    else
                    {
                        // For a non-SQL source, the company config location serves as the database
                        // name passed to OpenConnection.
                        databaseName = _configuration.CompanyConfigLocation;
                    }

                    // Because of the short-circuit &&, OpenReader runs only after a successful
                    // OpenConnection. If either call fails, the bank keeps its existing name and
                    // branch, and the method still returns true.
                    if (OpenConnection(ref dbConnection, databaseName, _isSQLT2Data, loginName, loginPassword, serverName, portNumber, false) &&
                       dbConnection.OpenReader(ref dbDataReader, sqlcommand, _isSQLT2Data, true))
                    {
                        commonBankAccount.Bank.Name = dbDataReader.Read<string>("SecondName", null);
                        commonBankAccount.Bank.BranchName = dbDataReader.Read<string>("City", null);
                    }
                }
            }
            catch
            {
                // Any exception from the lookup turns into false; the finally block still runs and
                // closes whatever was opened.
                return false;
            }
            finally
            {
                // The reader is closed before its connection.
                if (dbDataReader != null)
                {
                    dbDataReader.CloseReader();
                }
                if (dbConnection != null)
                {
                    dbConnection.CloseConnection();
                }
            }

            // Also reached when there is no bank account or no sort code, so true does not mean a
            // lookup took place.
            return true;
        }

        #endregion

        #region Banks

        public bool GetBanks(CommonCompany commonCompany)
        {
            return true;
        }

        #endregion

        #region Employees

        
        /// <summary>
        /// GetEmployees
        /// </summary>
        public bool GetEmployees(CommonPayroll commonPayroll)
        {
            // Any exception is traced and written to the audit as an error, and the method then
            // returns false.
            try
            {
                // These shared fields are cleared first, so the finally block only closes a
                // connection or reader opened by this call.
                _t2dataDBConnection = null;
                _t2dataDBReader = null;

                string databaseName = string.Empty;
                string loginName = string.Empty;
                string loginPassword = string.Empty;
                string serverName = string.Empty;
                string portNumber = string.Empty;

                if (_isSQLT2Data)
                {
                    databaseName = _t2s.DatabaseName;
                    loginName = _t2s.LoginName;
                    loginPassword = _t2s.LoginPassword;
                    serverName = _t2s.ServerName;
                    portNumber = _t2s.PortNumber;
                }
                else
                {
                    databaseName = _configuration.CompanyConfigLocation;
                }

                // These lookup loads use Company.IsSQL rather than _isSQLT2Data. They run before
                // the T2 connection is opened, so they happen even if that connection later fails.
                LoadEmployerAndEmployeeWorkingPattern(commonPayroll.Company.IsSQL);
                LoadEeRunPensionDuties(commonPayroll.Company.IsSQL);
                LoadBasicEeComponentDetails(commonPayroll.Company.IsSQL);
                LoadLeaveTypeTables(commonPayroll.Company.IsSQL);

                // If the connection cannot be opened, none of the queries run and the method falls
                // through to return false.
                if (OpenConnection(ref _t2dataDBConnection, databaseName, _isSQLT2Data, loginName, loginPassword, serverName, portNumber, false))
                {
                    // Create the Sql to fetch  Employees
                    var sql = @"SELECT [EeDetails].[EeID],
                            [EeDetails].[EeRef],
                            [EeDetails].[Title],
                            [EeDetails].[Initials],
                            [EeDetails].[Forename],
                            [EeDetails].[Surname],
                            [EeDetails].[BirthDate],
                            [EeDetails].[Female],
                            [EeDetails].[MaritalStatus],
                            [EeDetails].[Email],
                            [EeDetails].[EeAddr1],
                            [EeDetails].[EeAddr2],
                            [EeDetails].[EeAddr3],
                            [EeDetails].[EeAddr4],
                            [EeDetails].[Postcode],
                            [EeDetails].[Country],
                            [EeDetails].[NINumber],
                            [EeDetails].[Passport_Number],
                            [EeDetails].[BldgSocRef],
                            [EeDetails].[BankAcName],
                            [EeDetails].[BankAcNo],
                            [EeDetails].[BankCode],
                            [EeDetails].[StartDate],
                            [EeDetails].[SCStatus],
                            [EeDetails].[EmentStatus],
                            [EeDetails].[DirStartDate],
                            [EeDetails].[Veterans_First_Civilian_Employment],
                            [EeDetails].[LeaveDate],
                            [EeDetails].[Deceased],
                            [EeDetails].[StartingDeclaration],
                            [EeDetails].[DeptID],
                            [EeDetails].[ExpatWorkerTypeID],
                            [EeDetails].[PayMethod],
                            [EeDetails].[OffPayrollWorker],
                            [EeDetails].[IrregularEmployment],
                            [EeDetails].[PaymentToANonIndividual],
                            [EeBals].[Suspended],
                            [EeBals].[NILetter],
                            [EeBals].[Working_In_Freeport],
                            [EeBals].[PayTDThisEmt],
                            [EeBals].[TaxTDThisEmt],
                            [EeBals].[PrevP45Pay],
                            [EeBals].[PrevP45Tax],
                            [EeBals].[AddSMPYTD],
                            [EeBals].[OffsetSMPYTD],
                            [EeBals].[AddSPPAYTD],
                            [EeBals].[AddSPPBYTD],
                            [EeBals].[OffsetSPPAYTD],
                            [EeBals].[OffsetSPPBYTD],
                            [EeBals].[AddSAPYTD],
                            [EeBals].[OffsetSAPYTD],
                            [EeBals].[Add_SHPP_A_YTD],
                            [EeBals].[Add_SHPP_B_YTD],
                            [EeBals].[Offset_SHPP_A_YTD],
                            [EeBals].[Offset_SHPP_B_YTD],
                            [EeBals].[Add_SPBP_YTD],
                            [EeBals].[Offset_SPBP_YTD],
                            [EeBals].[Add_SNCP_YTD],
                            [EeBals].[Offset_SNCP_YTD],
                            [EeBals].[PenPreTaxEeYTD],
                            [EeBals].[Pen_Pre_NI_Ee_YTD],
                            [EeBals].[PenPostTaxEeYTD],
                            [EeBals].[NetPayTD],
                            [EeBals].[TaxCode],
                            [EeBals].[Week1],
                            [EeBals].[ExPatExempt],
                            [EeBals].[Expat_Foreign_Tax_Credit],
                            [EeStarter].[SelectedForm],
                            [EeStarter].[P46Expat_EEOCitizen],
                            [EeStarter].[P46Expat_EPM6Scheme],
                            [EeStarter].[P46Expat_Class],
                            [EeStarter].[AnnualPension],
                            [EeStarter].[IsRecentlyBereaved],
                            [EeCIS].[BusinessTypeID],
                            [EeCIS].[UTR],
                            [EeCIS].[PartnershipUTR],
                            [EeCIS].[TradingName],
                            [EeCIS].[PartnershipName],
                            [EeCIS].[CompanyRegNo],
                            [EeCIS].[VerificationTypeID],
                            [EeCIS].[PaymentTypeID],
                            [EeCIS].[VerificationRefNumber],
                            [EeCIS].[VerificationDateTime],
                            [EeLeaver].[IF_Submitted],
                            [Er_Workplace_Postcode].[Workplace_Postcode]";

                    // The year-dependent columns are appended to the SELECT list before FROM, each
                    // starting with its own comma. For example, DatabaseYearVersion 2024 adds
                    // ",[EeBals].[Working_In_Investment_Zone]", while 2023 adds nothing.
                    sql += AddtionalEmployeeFieldsByYear(commonPayroll.Company.DatabaseYearVersion);

                    // The nested parentheses around each join follow the Access/Jet syntax for
                    // several joins. The INNER JOIN on EeBals keeps only employees with a balance
                    // row for this PYear. The LEFT JOINs keep employees without starter, CIS,
                    // leaver or workplace postcode rows, leaving those columns null.
                    sql += string.Format(@"FROM ((((([EeDetails]
                            INNER JOIN [EeBals] ON [EeDetails].[EeID] = [EeBals].[EeID])
                            LEFT JOIN [EeStarter] ON [EeDetails].[EeID] = [EeStarter].[EeID])
                            LEFT JOIN [EeCIS] ON [EeDetails].[EeID] = [EeCIS].[EeID])
                            LEFT JOIN [EeLeaver] ON [EeDetails].[EeID] = [EeLeaver].[EeID])
                            LEFT JOIN [Er_Workplace_Postcode] ON [EeBals].[Workplace_Postcode_ID] = [Er_Workplace_Postcode].[Workplace_Postcode_ID])
                            WHERE [EeDetails].[Frequency] = {0}
                            AND [EeBals].[PYear] = {1}", commonPayroll.Frequency.ToIPPFrequency(), commonPayroll.Year);

                    // The same query text is run twice. The second pass, with
                    // PopulateExpatDetails, reads the expat-related columns after the first pass
                    // has been processed.
                    this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateEmployee);

                    //populate expat details
                    this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateExpatDetails);

                    // The return value is ignored here, so a failed NI lookup does not change the
                    // result of GetEmployees.
                    PopulateNiEarnings(commonPayroll);

                    //Student Loans YTD
                    sql = string.Format(@"SELECT [EeBals_Student_Loans].[EeID],
                            [EeBals_Student_Loans].[PlanType],
                            [EeBals_Student_Loans].[Deducted]
                            FROM [EeBals_Student_Loans]
                            INNER JOIN [EeDetails] ON [EeBals_Student_Loans].[EeID] = [EeDetails].[EeID]
                            WHERE [EeBals_Student_Loans].[PYear] = {0}
                            AND [EeDetails].[Frequency] = {1}", commonPayroll.Year, commonPayroll.Frequency.ToIPPFrequency());

                    // EeBals_Student_Loans can hold several rows per employee for the year, one
                    // per stored plan row, each passed to the callback separately.
                    this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateEmployeeStudentLoanDeductionYearToDates);

                    // Termination Class 1A NICs and earnings are summed across all of the year's
                    // runs, giving one row per employee.
                    sql = string.Format(@"SELECT [EeRun_Class_1A].[EeID],
                            SUM([EeRun_Class_1A].[Termination_Class_1A_NICs]) AS TotalClass1ANICs,
                            SUM([EeRun_Class_1A].[Termination_Class_1A_Earnings]) AS TotalClass1AEarnings
                            FROM [EeRun_Class_1A]
                            INNER JOIN [EeDetails] ON [EeRun_Class_1A].[EeID] = [EeDetails].[EeID]
                            WHERE [EeRun_Class_1A].[PYear] = {0}
                            AND [EeDetails].[Frequency] = {1}
                            GROUP BY [EeRun_Class_1A].[EeID]", commonPayroll.Year, commonPayroll.Frequency.ToIPPFrequency());

                    this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateEmployeeClass1AYearToDates);

                    // Car and free fuel cash equivalents are summed across all of an employee's
                    // car rows for the year.
                    sql = string.Format(@"SELECT [EeDetails].[EeID],
                            SUM([EeBals_BIK_Car].[Car_Cash_Equivalent_Payrolled_TD]) AS CarCashTotal,
                            SUM([EeBals_BIK_Car].[Free_Fuel_Cash_Equivalent_Payrolled_TD]) AS FreeFuelTotal
                            FROM [EeDetails]
                            INNER JOIN [EeBals_BIK_Car] ON [EeDetails].[EeID] = [EeBals_BIK_Car].[EeID]
                            WHERE [EeDetails].[Frequency] = {0}
                            AND [EeBals_BIK_Car].[PYear] = {1}
                            GROUP BY [EeDetails].[EeID]", commonPayroll.Frequency.ToIPPFrequency(), commonPayroll.Year);

                    // PopulateEmployeeBenefitsYearToDates is used here and again below with a
                    // different result shape, so this one callback serves both column sets.
                    this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateEmployeeBenefitsYearToDates);

                    // The LEFT JOINs with "PYear IS NULL" let employees without runs through the
                    // WHERE clause. HAVING then drops any employee whose total is zero or null,
                    // because a NULL sum never satisfies <> 0.
                    sql = string.Format(@"SELECT [EeDetails].[EeID],
                            SUM([EeRun_Components_Totals].[Benefit_In_Kind_Taxable_Payment]) AS BIKTaxablePaymentTotal
                            FROM (([EeDetails]
                            LEFT JOIN [EeRun_Components_Totals] ON [EeDetails].[EeID] = [EeRun_Components_Totals].[EeID])
                            LEFT JOIN [PayrollRuns] ON [EeRun_Components_Totals].[RunID] = [PayrollRuns].[RunID])
                            WHERE ([PayrollRuns].[PYear] = {0} OR [PayrollRuns].[PYear] IS NULL)
                            AND [EeDetails].[Frequency] = {1}
                            GROUP BY [EeDetails].[EeID]
                            HAVING SUM([EeRun_Components_Totals].[Benefit_In_Kind_Taxable_Payment]) <> 0", commonPayroll.Year, commonPayroll.Frequency.ToIPPFrequency());

                    this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateEmployeeBenefitsYearToDates);

                    //Pension Deferral Date                    
                    sql = string.Format(@"SELECT [EePension_Duty].[EeID],
                            [EePension_Duty].[Worker_Subject_To_Deferral_End]
                            FROM [EePension_Duty]
                            INNER JOIN [EeDetails] ON [EePension_Duty].[EeID] = [EeDetails].[EeID]
                            WHERE [EeDetails].[Frequency] = {0}", commonPayroll.Frequency.ToIPPFrequency());

                    // This query is not filtered by year, so every deferral row for employees of
                    // this frequency is passed on.
                    this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateEmployeeDeferralDate);

                    // Only memberships of auto-enrolment policies that have a join date and no
                    // leave date are selected. Rows arrive newest EePension_ID first. The boolean
                    // is rendered through GetSqlStringForBooleanDataType to match the SQL or
                    // non-SQL dialect.
                    sql = string.Format(@"SELECT [EePensions].[EeID],
                            [EePensions].[PolicyID],
                            [EePensions].[EePension_ID],
                            [EePensions].[Join date],
                            [EePensions].[PolicyNumber],
                            [EePensions].[VariableErPension],
                            [EePensions].[VariableEePension],
                            [EePensions].[FixedErPension],
                            [EePensions].[FixedEePension],
                            [EePensions].[Duty_Qualifying_Pension_Terminated]
                            FROM (([EePensions]
                            INNER JOIN [EeDetails] ON [EePensions].[EeID] = [EeDetails].[EeID])
                            INNER JOIN [PensionPolicies] ON [EePensions].[PolicyID] = [PensionPolicies].[PolicyID])
                            WHERE [EeDetails].[Frequency] = {0}
                            AND [PensionPolicies].[IsAuto_Enrolment] = {1}
                            AND [EePensions].[Join date] IS NOT NULL
                            AND [EePensions].[LeaveDate] IS NULL
                            ORDER BY [EePensions].[EePension_ID] DESC", commonPayroll.Frequency.ToIPPFrequency(), true.GetSqlStringForBooleanDataType(commonPayroll.Company.IsSQL));

                    // The result of this step becomes the return value of GetEmployees when
                    // nothing throws.
                    var aeDetailsPopulated = this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateEmployeeAEDetails);

                    // Student Loan Plan Types
                    sql = string.Format(@"SELECT [EeBals_Student_Loans].[EeID],
                            [EeBals_Student_Loans].[PlanType]
                            FROM [EeBals_Student_Loans] INNER JOIN [EeDetails] ON [EeBals_Student_Loans].[EeID] = [EeDetails].[EeID]
                            WHERE [EeDetails].[Frequency] = {0}
                            AND [EeBals_Student_Loans].[PYear] = {1}
                            AND [EeBals_Student_Loans].[StopDate] IS NULL", commonPayroll.Frequency.ToIPPFrequency(), commonPayroll.Year);

                    // Only plans without a StopDate are passed on. The result of this call does
                    // not affect the return value.
                    this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateStudentLoans);

                    return aeDetailsPopulated;
                }
            }
            catch (Exception ex)
            {
                (ex.Message + Environment.NewLine + ex.StackTrace).DoTrace(DateTime.Now);
                // The message and stack trace go to both the trace output and the company audit.
                _commonAudit.Add(ex.Message + Environment.NewLine + ex.StackTrace, APIAuditLevel.Error);
            }
            finally
            {
                // These run on every exit, including the return inside the try, so the shared T2
                // connection never stays open after this method.
                _t2dataDBReader?.CloseReader();
                _t2dataDBConnection?.CloseConnection();
            }
            // Reached when the connection could not be opened or an exception was caught.
            return false;
        }

        /// <summary>
        /// Runs up to two queries for each employee already in commonPayroll.Employees, so its cost
        /// grows with the number of employees. Its result is false if any employee's totals could
        /// not be populated.
        /// </summary>
        private bool PopulateNiEarnings(CommonPayroll commonPayroll)
        {
            var returnVal = true;

            foreach (CommonEmployee commonEmployee in commonPayroll.Employees)
            {
                // TOP 1 with ORDER BY SubmissionID DESC picks the highest matching submission ID
                // for this tax year and employee. EeID is compared with the employee's EmployeeNo.
                var sql = string.Format(@"SELECT TOP 1 [IF_Submission].[SubmissionID]
                                FROM([IF_Submission] INNER JOIN [IF_RTI_FPS] ON [IF_Submission].[SubmissionID] = [IF_RTI_FPS].[SubmissionID])
                                WHERE [IF_Submission].[TaxYear] = {0} AND [IF_Submission].[SubmissionTypeID] = 8 AND 
                                    [IF_Submission].[SubmissionStatusTypeID] = 3 AND [IF_RTI_FPS].[EeID] = {1}
                                ORDER BY [IF_Submission].[SubmissionID] DESC",
                                commonPayroll.Year, commonEmployee.EmployeeNo);

                // This query uses the connection string of _connection rather than the T2
                // connection opened by GetEmployees. Select() with no filter returns every row of
                // the loaded table as an array.
                var dtSubmission = Utils.LoadDataTable(sql, "IF_Submission", _connection.ConnectionString.ToString(), commonPayroll.Company.IsSQL).Select();

                // An employee with no matching submission is skipped and does not change the
                // result.
                if (dtSubmission.Count() == 1)
                {
                    // ReadDBValue(0) supplies 0 as the fallback when the ID cannot be read.
                    var submissionID = dtSubmission[0]["SubmissionID"].ReadDBValue(0);

                    // Grouping by NILetter and Directors_NIC yields one row per NI letter recorded
                    // in that submission for the employee, each with summed year-to-date NIC
                    // bands.
                    sql = string.Format(@"SELECT[IF_RTI_FPS].[EeID], [IF_RTI_FPS_NIC].[NILetter],
                                    SUM([IF_RTI_FPS_NIC].[Gross_Earnings_For_NICs_YTD]) AS GrossEarningsNICsYTD,
                                    SUM([IF_RTI_FPS_NIC].[At_LEL_YTD]) AS AtLELYTD,
                                    SUM([IF_RTI_FPS_NIC].[LEL_To_PT_YTD]) AS LELToPTYTD,
                                    SUM([IF_RTI_FPS_NIC].[PT_To_UEL_YTD]) AS PTToUELYTD,
                                    SUM([IF_RTI_FPS_NIC].[Total_Employers_NIC_YTD]) AS TotalEmployersNICYTD,
                                    SUM([IF_RTI_FPS_NIC].[Total_Employees_NIC_YTD]) AS TotalEmployeesNICYTD,
                                    [IF_RTI_FPS].[Directors_NIC]
                                    FROM ([IF_RTI_FPS] INNER JOIN [IF_RTI_FPS_NIC] ON ([IF_RTI_FPS].[SubmissionID] = [IF_RTI_FPS_NIC].[SubmissionID] AND [IF_RTI_FPS].[EeID] = [IF_RTI_FPS_NIC].[EeID]))
                                    WHERE [IF_RTI_FPS_NIC].[SubmissionID] = {0} AND [IF_RTI_FPS_NIC].[EeID] = {1}
                                    GROUP BY[IF_RTI_FPS].[EeID], [IF_RTI_FPS_NIC].[NILetter], [IF_RTI_FPS].[Directors_NIC]",
                                    submissionID, commonEmployee.EmployeeNo);

                    // A failure for one employee sets the overall result to false, but the loop
                    // carries on with the remaining employees.
                    if (!this.PopulateItems(commonPayroll, sql, commonPayroll.Company.IsSQL, PopulateEmployeeNILetterTotals))
                    {
                        returnVal = false;
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Returns an empty string for tax years before 2024, so the base SELECT list is used
        /// unchanged.
        /// </summary>
        private string AddtionalEmployeeFieldsByYear(int taxYear)
        {
            var sql = "";
            if(taxYear >= 2024)
            {
                sql += AdditionalFieldsFor2024();
            }

            return sql;
        }

        /// <summary>
        /// The leading comma lets this text follow the last column of the base SELECT list
        /// directly.
        /// </summary>
        private string AdditionalFieldsFor2024()
        {
            return ",[EeBals].[Working_In_Investment_Zone]";
        }

        #endregion
    }
}
