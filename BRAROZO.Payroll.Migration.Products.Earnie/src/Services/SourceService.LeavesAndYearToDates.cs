/*
 * Loads one employee's bereavement, neonatal care and paternity leave from the Access source into
 * the employee's common statutory leave list, and reads the employee's initial year-to-date
 * figures. Each leave type runs a Jet SQL query filtered by employee number and, for most of them,
 * by the company tax year, then hands the query with a row callback to PopulateItems; the
 * callbacks add leave entries and set their dates, earnings and pay frequency. Leave counts as
 * current when its computed end falls after 5 April of Company.Year. Neonatal leave uses the
 * instance flag _neonatalOpeningBalanceAdded, which must be reset before each employee's rows are
 * read. Year-to-date values are filled from the employee reader and then passed to
 * OverwriteFromPayments.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
using System;
using System.Data.OleDb;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    public partial class SourceService
    {

        #region EmployeeBereavementLeave

        /// <summary>
        /// This will populate all records for Bereavement leave for you
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="dataReader"></param>
        private void PopulateEmployeeBereavementLeave(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Keeps a row when the first leave, NumberOfWeeksSPBP weeks on from its start, ends
            // after 5 April of the tax year, or when a second leave date is set and its one-week
            // span ends after that date. The SecondLeaveStartDate <> 0 test drops rows where Jet
            // holds the zero date in place of a second leave.
            string strSql = @"SELECT  DateOfChildsDeath,AverageWeeklyEarnings,FirstLeaveStartDate,NumberOfWeeksSPBP,SecondLeaveStartDate
                           FROM EmployeeSPBPEntries
                           WHERE EmployeeNo = {0} AND 
                                 (DateAdd('ww', NumberOfWeeksSPBP, FirstLeaveStartDate) > #{1}-04-05# OR
                                  (DateAdd('ww', 1, SecondLeaveStartDate) > #{2}-04-05# AND SecondLeaveStartDate <> 0))";

            // The year is passed twice because the template uses {1} and {2} separately, one for
            // each date test.
            string sql = string.Format(strSql, commonEmployee.Id.ToString(), commonEmployee.Company.Year, commonEmployee.Company.Year);
            // PopulateEmployeeBereavementLeaveData is the callback for the rows this query
            // returns; the dataReader parameter of this method is not used.
            PopulateItems(commonEmployee, sql, PopulateEmployeeBereavementLeaveData);
        }

        /// <summary>
        /// This will populate a Bereavement leave Data
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private Boolean PopulateEmployeeBereavementLeaveData(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {

            // Asks StatutoryLeaves for the index one past its current count, so each call here
            // aims at a slot after every existing leave.
            CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave =
                commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

            commonEmployeeStatutoryLeave.StatutoryLeaveType = StatutoryLeaveType.Bereavement;

            // A null or missing value falls back to new DateTime(), which is DateTime.MinValue.
            commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read("FirstLeaveStartDate", new DateTime());
            int weeksToPay = dataReader.Read("NumberOfWeeksSPBP", 0);

            // The end date is derived from the start and the stored week count through
            // AddWeeksOfAbsence. A week count of 0 (the fallback) gives whatever that extension
            // returns for zero weeks.
            commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddWeeksOfAbsence(weeksToPay);
            commonEmployeeStatutoryLeave.ChildDeathDate = dataReader.Read("DateOfChildsDeath", new DateTime());
            commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read("AverageWeeklyEarnings", 0m);
            commonEmployeeStatutoryLeave.Notes = string.Empty;
            commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
            
            // Called once per leave entry, so the first and second bereavement leaves each get
            // this treatment.
            PopulateEmployeeLeaveOpeningBalance(commonEmployee, commonEmployeeStatutoryLeave);
            
            DateTime secondLeaveStartDate = dataReader.Read("SecondLeaveStartDate", new DateTime());
            // A missing second date reads as DateTime.MinValue and the Jet zero date is 30 Dec
            // 1899. Both are below this threshold, so only a real second leave creates the extra
            // entry.
            if (secondLeaveStartDate > new DateTime(1900, 01, 01))
            {
                // The variable is reused; the first entry is already stored in the list, so
                // reassigning it here does not lose it.
                commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

                commonEmployeeStatutoryLeave.StatutoryLeaveType = StatutoryLeaveType.Bereavement;

                commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read("SecondLeaveStartDate", new DateTime());
                // The second bereavement leave is always one week long, whatever NumberOfWeeksSPBP
                // holds. This matches the one-week span used for it in the SQL filter.
                commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddWeeksOfAbsence(1);
                commonEmployeeStatutoryLeave.ChildDeathDate = dataReader.Read("DateOfChildsDeath", new DateTime());
                commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read("AverageWeeklyEarnings", 0m);
                commonEmployeeStatutoryLeave.Notes = string.Empty;
                commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;

                PopulateEmployeeLeaveOpeningBalance(commonEmployee, commonEmployeeStatutoryLeave);
            }

            // Returns true for every row; no outcome here signals failure.
            return true;
        }

        #endregion
        #region EmployeeNeonatalCareLeave

        /// <summary>
        /// This will populate all records for Neonatal Care leave for you
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="dataReader"></param>
        private void PopulateEmployeeNeonataCareLeave(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Chooses which start date to test by TierTwoOnly. Tier-one rows use
            // TierOneLeaveStartDate and tier-two-only rows use TierTwoLeaveStartDate, each pushed
            // forward by NoOfWeeks and compared with 5 April of the tax year.
            string strSql = @"SELECT  NeonatalCareDate, BirthDate, AverageWeeklyEarnings,TierOneLeaveStartDate,NoOfWeeks,TierTwoLeaveStartDate, TierTwoOnly
                           FROM EmployeeSNCPEntries
                           WHERE EmployeeNo = {0} AND 
                                 (TierTwoOnly = false AND DateAdd('ww', NoOfWeeks, TierOneLeaveStartDate) > #{1}-04-05# OR
                                  (TierTwoOnly = true AND DateAdd('ww', NoOfWeeks, TierTwoLeaveStartDate) > #{2}-04-05#))";
            string sql = string.Format(strSql, commonEmployee.Id.ToString(), commonEmployee.Company.Year, commonEmployee.Company.Year);
            // Reset before the rows are read so that the first neonatal entry of this employee,
            // and no later one, receives the summed opening balance. Without the reset, a previous
            // employee's true value would block it.
            _neonatalOpeningBalanceAdded = false;
            PopulateItems(commonEmployee, sql, PopulateEmployeeNeonatalCareLeaveData);
        }

        /// <summary>
        /// Shared between PopulateEmployeeNeonataCareLeave and the row callback. It records whether
        /// the current employee's neonatal opening balance has been placed yet.
        /// </summary>
        private bool _neonatalOpeningBalanceAdded;
        
        /// <summary>
        /// This will populate a Neonatal Care leave Data
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private Boolean PopulateEmployeeNeonatalCareLeaveData(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {

            CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave =
                commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

            // A missing TierTwoOnly value counts as tier one.
            bool tierTwo = dataReader.Read("TierTwoOnly", false);

            DateTime tierOneLeaveStartDate = dataReader.Read("TierOneLeaveStartDate", new DateTime());
            DateTime tierTwoLeaveStartDate = dataReader.Read("TierTwoLeaveStartDate", new DateTime());

            commonEmployeeStatutoryLeave.StatutoryLeaveType = StatutoryLeaveType.NeonatalCare;
            commonEmployeeStatutoryLeave.SncpPaymentTier = tierTwo ? 2 : 1;
            // A tier-two-only row starts at the tier-two date, otherwise at the tier-one date.
            // Either way the length comes from the same NoOfWeeks column.
            commonEmployeeStatutoryLeave.LeaveDates.From = tierTwo ? tierTwoLeaveStartDate : tierOneLeaveStartDate;

            commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddWeeksOfAbsence(dataReader.Read("NoOfWeeks", 0));
            commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read("BirthDate", new DateTime());
            commonEmployeeStatutoryLeave.NeonatalCareDate = dataReader.Read("NeonatalCareDate", new DateTime());
            commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read("AverageWeeklyEarnings", 0m);
            commonEmployeeStatutoryLeave.Notes = string.Empty;
            commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;

            // Add a pre-migration warning if the Tier one and Tier two leave start dates both exist
            if ( tierOneLeaveStartDate > DateTime.MinValue && tierTwoLeaveStartDate > DateTime.MinValue)
            {
                commonEmployee.Company.WarningsToAdd.Add(new CommonMessage() { Message = $"Employee [{commonEmployee.Code}] Neonatal Care leave Tier Two with start date {tierTwoLeaveStartDate.ToShortDateString()} could not be upgraded. Please check the end date of the Tier One leave created and add the Tier Two leave manually.", Level = APIAuditLevel.Warning });
            }


            // The employee total is held once, on the first neonatal leave record.
            if (!_neonatalOpeningBalanceAdded)
            {
                // The balance is the employee's summed SNCP payments, not a per-record figure.
                // Putting it on one entry only stops it being counted once per row.
                commonEmployeeStatutoryLeave.OpeningBalance = PopulateEmployeeNeonatalCareLeaveOpeningBalance(commonEmployee, commonEmployeeStatutoryLeave);
                _neonatalOpeningBalanceAdded = true;
            }

            return true;
        }

        /// <summary>
        /// Returns the employee's total SNCPPaidTP across EmployeePayments, provided the employee
        /// has at least one SNCP entry that passes the same tax-year test as the leave query. 0.00M
        /// is passed to SelectDBValue as the fallback value.
        /// </summary>
        private decimal PopulateEmployeeNeonatalCareLeaveOpeningBalance(CommonEmployee commonEmployee, CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave)
        {
            // The string is both interpolated and verbatim, so the placeholders are written {{0}},
            // {{1}} and {{2}}. They come out as {0}, {1} and {2} for the string.Format call below.
            // Single braces would be treated as interpolation holes and fail to compile. Grouping
            // by EmployeeNo yields one summed row for the one employee.
            string strSql = $@"SELECT Sum(EmployeePayments.SNCPPaidTP) as SNCPPaid

                              FROM (Employees INNER JOIN EmployeePayments ON Employees.EmployeeNo = EmployeePayments.EmployeeNo)
                           WHERE Employees.EmployeeNo = {{0}} AND EXISTS (SELECT EmployeeSNCPEntries.EmployeeNo FROM EmployeeSNCPEntries
                                 WHERE EmployeeSNCPEntries.EmployeeNo = Employees.EmployeeNo AND
                                 (EmployeeSNCPEntries.TierTwoOnly = false AND DateAdd('ww', EmployeeSNCPEntries.NoOfWeeks, EmployeeSNCPEntries.TierOneLeaveStartDate) > #{{1}}-04-05# OR
                                  (EmployeeSNCPEntries.TierTwoOnly = true AND DateAdd('ww', EmployeeSNCPEntries.NoOfWeeks, EmployeeSNCPEntries.TierTwoLeaveStartDate) > #{{2}}-04-05#)))
                              Group By Employees.EmployeeNo";                            

            string sql = string.Format(strSql, commonEmployee.Id.ToString(), commonEmployee.Company.Year, commonEmployee.Company.Year);

            return DataExtensions.SelectDBValue(ref _connection, sql, 0.00M);
        }
        #endregion

        #region Employee Paternity leave
        /// <summary>
        /// Is statutory leave period in the current tax year
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="weeksToPay"></param>
        /// <param name="startDate"></param>
        /// <returns></returns>
        private bool IsStatutoryLeaveInDate(CommonEmployee commonEmployee, int weeksToPay, DateTime startDate)
        {
            // The leave is current when its computed end is on or after 6 April of Company.Year,
            // the first day of that tax year. For example, with Year 2024 an end of 6 April 2024
            // passes and one of 5 April 2024 does not.
            return (startDate.AddWeeksOfAbsence(weeksToPay) >= new DateTime(commonEmployee.Company.Year, 4, 6));
        }

        /// <summary>
        /// This will process Paternity Leave for 2024 Onwards
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private bool GetEmployeePaternintyLeave2024Onwards(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Employees2 is LEFT JOINed so the employee row is still returned when no Employees2
            // row exists. In that case SPPSecondLeaveStartDate reads as null and falls back to
            // DateTime.MinValue.
            string strSql = @" SELECT SMPAveragePay,
                                    SMPEWC,
                                    SMPMaxPeriods,
                                    SMPStartDate,
                                    SPChildsDoB,
                                    StatutoryType,
                                    SPPSecondLeaveStartDate 
                              FROM (Employees LEFT JOIN Employees2 ON Employees.EmployeeNo = Employees2.EmployeeNo)
                              WHERE Employees.EmployeeNo = {0} AND (StatutoryType = {1} or StatutoryType = {2})";
            // The two StatutoryType values 3 and 4 are formatted into {1} and {2}; rows with any
            // other type are excluded.
            string sql = string.Format(strSql, commonEmployee.Id.ToString(), 3, 4);
            // The result of PopulateItems is passed back to the caller. This differs from the
            // bereavement and neonatal methods, which discard it.
            return PopulateItems(commonEmployee, sql, PopulateEmployeePaternintyLeave2024Onwards);
        }

        /// <summary>
        /// This will populate all Paternity Leave Data
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private bool PopulateEmployeePaternintyLeave2024Onwards(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // SMPMaxPeriods is the leave length in weeks for the main paternity leave. A leave
            // ending before the tax year adds nothing, and its second leave is then not examined
            // either.
            if (IsStatutoryLeaveInDate(commonEmployee, dataReader.Read("SMPMaxPeriods", 0), dataReader.Read("SMPStartDate", new DateTime())))
            {
                // add leave record
                var commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                // Both entries are filled by AddPaternityLeave, differing only in the start column
                // and the length.
                AddPaternityLeave(commonEmployeeStatutoryLeave, dataReader, "SMPStartDate", dataReader.Read("SMPMaxPeriods", 0));

                // [E200]
                PopulateEmployeeLeaveOpeningBalance(commonEmployee, commonEmployeeStatutoryLeave);


                //Process the second Paternity leave of one week, if it falls in the current tax year.
                if (IsStatutoryLeaveInDate(commonEmployee, 1, dataReader.Read("SPPSecondLeaveStartDate", new DateTime())))
                {
                    // The second leave is only looked at when the first one is current. A missing
                    // SPPSecondLeaveStartDate gives DateTime.MinValue, whose one-week end lies far
                    // before the tax year, so no entry is made.
                    var commonEmployeeStatutoryLeave2 = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    AddPaternityLeave(commonEmployeeStatutoryLeave2, dataReader, "SPPSecondLeaveStartDate", 1);
                    // Once a second leave exists, the first entry's end is reset to one week after
                    // its start, replacing the SMPMaxPeriods length set just above.
                    commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddWeeksOfAbsence(1);

                    // [E200]
                    if (commonEmployeeStatutoryLeave.OpeningBalance > 0.0M)
                    {
                        // Splits the opening balance between the two entries without losing a
                        // penny. With 100.01, Math.Round(50.005, 2) uses the default to-even
                        // rounding and gives 50.00, so the first entry keeps 50.00 and the second
                        // gets 50.01. The split runs only for a positive balance.
                        decimal holAdj = Math.Round(commonEmployeeStatutoryLeave.OpeningBalance / 2, 2);

                        decimal holAdjSecond = commonEmployeeStatutoryLeave.OpeningBalance - holAdj;
                        commonEmployeeStatutoryLeave.OpeningBalance = holAdj;

                        commonEmployeeStatutoryLeave2.OpeningBalance = holAdjSecond;

                        // The flag is set on the second entry only, after it receives its share.
                        commonEmployeeStatutoryLeave2.IsLeavePaySplit = true;

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Add paternity leave item
        /// </summary>
        /// <param name="commonEmployeeStatutoryLeave"></param>
        /// <param name="dataReader"></param>
        /// <param name="startDateFieldName"></param>
        /// <param name="leaveLength"></param>
        private void AddPaternityLeave(CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave, OleDbDataReader dataReader, string startDateFieldName, int leaveLength)
        {
            // The raw integer is cast straight to EarnieStatutoryLeaveTypes and then mapped to the
            // common leave type. A missing value reads as 0 before the cast.
            EarnieStatutoryLeaveTypes leaveType = (EarnieStatutoryLeaveTypes)dataReader.Read("StatutoryType", 0);
            commonEmployeeStatutoryLeave.StatutoryLeaveType = leaveType.ToCommonStatutoryLeaveType();
            commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read(startDateFieldName, new DateTime());
            commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddWeeksOfAbsence(leaveLength);
            // SMPEWC is stored as the due date for every type; for the adoption type it is also
            // reused as the matching date below.
            commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read("SMPEWC", new DateTime());
            commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read("SMPAveragePay", 0m);
            commonEmployeeStatutoryLeave.Notes = string.Empty;

            // Only the birth variant records SPChildsDOB as the baby's birth date.
            if (leaveType == EarnieStatutoryLeaveTypes.Paternity)
            {
                commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read("SPChildsDOB", new DateTime());
            }

            // For adoption, SPChildsDOB is taken as the placement date, and the expected placement
            // date is copied from it. The two dates are therefore always equal here.
            if (leaveType == EarnieStatutoryLeaveTypes.Paternity_Adoption)
            {
                commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read("SMPEWC", new DateTime());
                commonEmployeeStatutoryLeave.PlacementDate = dataReader.Read("SPChildsDOB", new DateTime());
                commonEmployeeStatutoryLeave.ExpectedPlacementDate = commonEmployeeStatutoryLeave.PlacementDate;
            }

            // Both paternity entries use the same weeks-in-period pay frequency as the other leave
            // types in this file.
            commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
        }
        #endregion

        #region EmployeeYearToDates

        /// <summary>
        /// This populates the employee YTDs and then overwrites them with the figures from the payment table (or creates new if one doesnt exist)
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="employeeReader"></param>
        private void PopulateEmployeeYearToDates(CommonEmployee commonEmployee, OleDbDataReader employeeReader)
        {

            // Creates the container only when absent, so an existing object is reused and filled
            // again rather than replaced.
            if (commonEmployee.YearToDateValues == null) commonEmployee.YearToDateValues = new CommonEmployeeYearToDateValues(commonEmployee);

            // Calls the overload taking the year-to-date object.
            PopulateEmployeeYearToDates(commonEmployee.YearToDateValues, employeeReader);

            // Runs after the reader values are set, so whatever OverwriteFromPayments writes is
            // applied last.
            OverwriteFromPayments(commonEmployee.YearToDateValues);

        }

        /// <summary>
        /// This populates the employee YTDs from the initial table
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="employeeReader"></param>
        private void PopulateEmployeeYearToDates(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            //statutory
            PopulateEmployeeStatutoryPayYTD(employeeYTD, employeeReader);

            //Student/Post Grad Loans
            PopulateEmployeeStudentLoansYTD(employeeYTD, employeeReader);

            //NI
            PopulateEmployeeNIYTD(employeeYTD, employeeReader);

            //Tax
            PopulateEmployeeTaxYTD(employeeYTD, employeeReader);

            //Sporting / Termination
            PopulateEmployeeSportingAndTerminationYTD(employeeYTD, employeeReader);

            //net pay
            employeeYTD.NetPay = employeeReader.Read("InitialNetPayYTD", 0m);
        }

        /// <summary>
        /// This populates the employees sporting + termination YTDs
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="employeeReader"></param>
        private void PopulateEmployeeSportingAndTerminationYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            // Missing values in either column read as 0.
            employeeYTD.TotalSportingTestimonial = employeeReader.Read("SportingTestimonialPayment", 0m);
            employeeYTD.TotalTermination = employeeReader.Read("TerminationPayment", 0m);
        }

        /// <summary>
        /// This populates the employees tax YTDs
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="employeeReader"></param>
        private void PopulateEmployeeTaxYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            //tax
            employeeYTD.TaxableGross = employeeReader.Read("InitialGrossTaxableYTD", 0m);
            // Both tax figures come straight from the reader, with 0 when null.
            employeeYTD.TaxPaid = employeeReader.Read("InitialTaxPaidYTD", 0m);
        }

        /// <summary>
        /// This populates employee NI YTDS
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="employeeReader"></param>
        private void PopulateEmployeeNIYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            //NI
            employeeYTD.NILetterYTDTotals = new System.Collections.Generic.List<CommonNILetterYTDTotals>();

            //letter 1 is the single letter ytd from this file
            var niLetterYTD = new CommonNILetterYTDTotals
            {
                LetterNo = 1,
                NILetter = employeeReader.Read("CurrentNIRate", string.Empty).Trim()
            };

            // Every NI amount on letter 1 comes from the Initial...YTD columns of this one reader
            // row. The NILetterYTDTotals list is rebuilt above, so only this single letter entry
            // exists after this method.
            niLetterYTD.NIEarnings1A = employeeReader.Read("InitialNIEarnings1aYTD", 0m);
            niLetterYTD.NIEarnings1B = employeeReader.Read("InitialNIEarnings1bYTD", 0m);
            niLetterYTD.NIEarnings1C = employeeReader.Read("InitialNIEarnings1cYTD", 0m);
            // The employee's PreviousEmploymentGrossTaxable is taken off the source NIable total.
            // For example, 30000 NIable with 5000 previous taxable gives 25000. The same
            // subtraction is repeated for the employee-level total below, so the two agree.
            niLetterYTD.GrossNIable = employeeReader.Read("InitialGrossNIableYTD", 0m) - employeeYTD.Employee.PreviousEmploymentGrossTaxable;
            niLetterYTD.NIEE = employeeReader.Read("InitialEmployeeNIYTD", 0m);
            niLetterYTD.NIER = employeeReader.Read("InitialEmployerNIYTD", 0m);

            employeeYTD.NILetterYTDTotals.Add(niLetterYTD);

            // Class1A is read from its own column; it is not part of the letter breakdown.
            employeeYTD.Class1A = employeeReader.Read("InitialClass1AYTD", 0m);

            // The employee and employer NI totals read the same columns as the letter-1 NIEE and
            // NIER values, so with a single letter the totals match it.
            employeeYTD.GrossEmployeesNIPaid = employeeReader.Read("InitialEmployeeNIYTD", 0m);
            employeeYTD.GrossEmployersNIPaid = employeeReader.Read("InitialEmployerNIYTD", 0m);
            // Same adjusted figure as the letter-1 GrossNIable, so the employee total equals the
            // single letter's.
            employeeYTD.GrossNIable = employeeReader.Read("InitialGrossNIableYTD", 0m) - employeeYTD.Employee.PreviousEmploymentGrossTaxable;
        }

        /// <summary>
        /// This populates the employee Loans YTDS
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="employeeReader"></param>
        private void PopulateEmployeeStudentLoansYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            // Student loan and postgraduate loan figures are both read with a 0 fallback; this
            // method does not touch NI or tax.
            employeeYTD.StudentLoan = employeeReader.Read("InitialStudentLoan", 0m);
            employeeYTD.PostgraduateLoan = employeeReader.Read("InitialPGL", 0m);
        }
        #endregion

    }
}
