/*
 * Reads one employee's statutory leave records and year-to-date totals from an Access-style
 * database over OleDb and copies them into the common payroll model. Each step builds SQL text
 * from the employee number and a company year, then hands it to PopulateItem or PopulateItems
 * together with a callback overload that reads the returned row and sets model properties. Each
 * leave row appends a new entry to StatutoryLeaves, and its opening balance comes from summed
 * payment columns; two paternity blocks can share one balance between them. Year-to-date values
 * are created on first use, filled from the employee reader and from small per-value queries, and
 * then passed to OverwriteFromPayments.
 */
#region Libraries

using System;
using System.Data.OleDb;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;

#endregion

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    public partial class SourceService
    {
        #region Private Methods

        #region Statutory Services

        private void PopulateEmployeeLeaveOpeningBalance(CommonEmployee commonEmployee, CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave)
        {
            // Sums the four paid-to-date columns over payments made on or after the leave start.
            // The employee qualifies if either a leave started from SMPStartDate or one started
            // from ShPPStartDate runs past 5 April of the given year. The "<> 0" tests drop start
            // dates stored as zero, so unset leaves do not match.
            const string leaveDebtsSQLFormat =
                @"SELECT Employees.EmployeeNo,
                              Sum(EmployeePayments.SMPPaidTP) as SMPPaid,
                              Sum(EmployeePayments.SAPPaidTP) as SAPPaid,
                              Sum(EmployeePayments.SPPPaidTP) as SPPPaid,
                              Sum(EmployeePayments.ASPPPaidTP) as ASPPPaid
                              FROM Employees INNER JOIN EmployeePayments ON Employees.EmployeeNo = EmployeePayments.EmployeeNo
                              WHERE Employees.EmployeeNo = {0} 
                                    AND ((DateAdd('ww', Employees.SMPMaxPeriods, Employees.SMPStartDate) > #{1}-04-05# AND EmployeePayments.PayrollDate >= Employees.SMPStartDate AND Employees.SMPStartDate <> 0 ) 
                                            Or (DateAdd('ww', Employees.ShppMaxWeeks, Employees.ShPPStartDate) > #{2}-04-05# AND EmployeePayments.PayrollDate >= Employees.ShPPStartDate AND Employees.ShPPStartDate <> 0)) 
                              Group By Employees.EmployeeNo";

            var employeeId = commonEmployee.Id;
            // The year fills both {1} and {2}, so each leave branch is tested against the same 5
            // April cut-off; e.g. year 2024 gives the date literal #2024-04-05#.
            var sqlString = string.Format(leaveDebtsSQLFormat, employeeId.ToString(), commonEmployee.Company.Year, commonEmployee.Company.Year);

            // The reader overload below is the callback, so the summed columns land on the leave
            // passed in.
            PopulateItem(commonEmployeeStatutoryLeave, sqlString, PopulateEmployeeLeaveOpeningBalance);
        }

        /// <summary>
        /// Picks the one summed column that matches the leave's type. Any other type, such as
        /// Bereavement or NeonatalCare, leaves OpeningBalance unchanged. Always returns true.
        /// </summary>
        private bool PopulateEmployeeLeaveOpeningBalance(CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave, OleDbDataReader dataReader)
        {
            switch (commonEmployeeStatutoryLeave.StatutoryLeaveType)
            {
                case StatutoryLeaveType.Maternity:
                    commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("SMPPaid");
                    break;
                case StatutoryLeaveType.Adoption:
                    commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("SAPPaid");
                    break;
                case StatutoryLeaveType.Paternity:
                    commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("SPPPaid");
                    break;
                case StatutoryLeaveType.PaternityAdoption:
                    commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("ASPPPaid");
                    break;
            }
            return true;
        }

        private void PopulateEmployeeBereavementLeave(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Groups by bereavement and leave id, so each leave gives one row. SPBPPaid sums every
            // statutory payment value whose payrun period appears in that leave's payment rows.
            // Only leaves whose paid weeks end after 5 April of the company year are returned.
            const string employeeBereavementLeaveSqlFormat =
               @"SELECT  BLP.BereavementId,
                                    BLP.LeaveId,
                                    Max(BLP.PayrunPeriodNo) AS LastPayrunPeriodNo,
                                    B.DeathDate, 
                                    B.InitialAveragePay5DP, 
                                    BL.StartDate, 
                                    DateAdd('ww', BL.WeeksToPay, BL.StartDate) as EndDate, 
                                    BL.WeeksToPay, 
                                    BL.WeeksPaid,
                                    Sum(ESP.SPBPPaidTP) AS SPBPPaid
                               FROM ((Bereavements B INNER JOIN BereavementLeaves BL ON B.EmployeeNo = BL.EmployeeNo AND B.BereavementId = BL.BereavementId) 
                                    INNER JOIN BereavementLeavePayments BLP ON BL.EmployeeNo = BLP.EmployeeNo And BL.BereavementId = BLP.BereavementId And BL.LeaveId = BLP.LeaveId) 
                                    INNER JOIN EmployeeStatPaymentsValues ESP On BLP.EmployeeNo = ESP.EmployeeNo And BLP.PayrunPeriodNo = ESP.PayrunPeriodNo
                               WHERE B.EmployeeNo = {0} AND DateAdd('ww', BL.WeeksToPay, BL.StartDate) > #{1}-04-05#
                               GROUP BY BLP.BereavementId, BLP.LeaveId, B.DeathDate, B.InitialAveragePay5DP, BL.StartDate, BL.WeeksToPay, BL.WeeksPaid";

            var employeeId = commonEmployee.Id;
            var sqlString = string.Format(employeeBereavementLeaveSqlFormat, employeeId.ToString(), commonEmployee.Company.Year);

            // Each returned row adds one leave; payment rows are summed per leave, so each leave
            // yields one entry.
            PopulateItems(commonEmployee, sqlString, PopulateEmployeeBereavementLeaveData);
        }

        private bool PopulateEmployeeBereavementLeaveData(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Asks for the item one past the current count, so every call works on a fresh entry
            // after those already added.
            var employeeBereavementLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

            var weeksToPay = dataReader.Read("WeeksToPay", 0);
            var startDate = dataReader.Read("StartDate", DateTime.MinValue);
            var deathDate = dataReader.Read("DeathDate", DateTime.MinValue);

            employeeBereavementLeave.StatutoryLeaveType = StatutoryLeaveType.Bereavement;
            employeeBereavementLeave.LeaveDates.From = startDate;
            // The end date is worked out here from the start date and WeeksToPay, not taken from
            // the query's EndDate column.
            employeeBereavementLeave.LeaveDates.To = employeeBereavementLeave.LeaveDates.From.AddWeeksOfAbsence(weeksToPay);
            employeeBereavementLeave.ChildDeathDate = deathDate;
            employeeBereavementLeave.AverageEarnings = dataReader.Read<decimal>("InitialAveragePay5DP");
            employeeBereavementLeave.Notes = string.Empty;
            employeeBereavementLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
            // The bereavement balance is set from the grouped SPBPPaid sum before the shared
            // opening-balance lookup runs on this entry.
            employeeBereavementLeave.OpeningBalance = dataReader.Read<decimal>("SPBPPaid");

            PopulateEmployeeLeaveOpeningBalance(commonEmployee, employeeBereavementLeave);

            return true;
        }

        private void PopulateEmployeeNeonatalCareLeave(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Returns every neonatal care leave for the employee, one row per leave, whose paid
            // weeks end after 5 April. The year used here is DatabaseYearVersion, not
            // Company.Year.
            const string employeeNeonatalCareLeaveSqlFormat =
                @"SELECT NC.NeonatalCareDate,                                     
                               NC.BirthDate, 
                               NC.ExpectedDate, 
                               NC.InitialAveragePay5DP, 
                               NCL.StartDate, 
                               NCL.WeeksToPay, 
                               NCL.WeeksPaid,
                               NCL.Tier,
                               NCL.LeaveId
                            FROM NeonatalCares NC INNER JOIN NeonatalCareLeaves NCL ON NC.EmployeeNo = NCL.EmployeeNo
                            WHERE NC.EmployeeNo = {0} AND DateAdd('ww', NCL.WeeksToPay, NCL.StartDate) > #{1}-04-05#";

            var employeeId = commonEmployee.Id;
            var sqlString = string.Format(employeeNeonatalCareLeaveSqlFormat, employeeId.ToString(), commonEmployee.Company.DatabaseYearVersion);

            PopulateItems(commonEmployee, sqlString, PopulateEmployeeNeonatalCareLeaveData);

            // Takes every neonatal care leave on the employee with a tier above zero, including
            // any that were added earlier.
            var multipleTierNeonatalCare = commonEmployee.StatutoryLeaves
                .FindAll(l => l.StatutoryLeaveType == StatutoryLeaveType.NeonatalCare && l.SncpPaymentTier > 0);

            // Flags pay as split only when the tiers differ. For example, tiers 1 and 2 give two
            // distinct values, so both leaves are flagged. Tiers 1 and 1 give one distinct value,
            // so neither is flagged.
            if (multipleTierNeonatalCare.Select(ncl => ncl.SncpPaymentTier).Distinct().Count() > 1)
            {
                multipleTierNeonatalCare.ForEach(ncl => ncl.IsLeavePaySplit = true);
            }
        }

        private bool PopulateEmployeeNeonatalCareLeaveData(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            var employeeNeonatalCareLeaveData = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

            var weeksToPay = dataReader.Read("WeeksToPay", 0);
            var startDate = dataReader.Read("StartDate", DateTime.MinValue);
            employeeNeonatalCareLeaveData.StatutoryLeaveType = StatutoryLeaveType.NeonatalCare;
            employeeNeonatalCareLeaveData.LeaveDates.From = startDate;
            employeeNeonatalCareLeaveData.LeaveDates.To = employeeNeonatalCareLeaveData.LeaveDates.From.AddWeeksOfAbsence(weeksToPay);
            employeeNeonatalCareLeaveData.NeonatalCareDate = dataReader.Read("NeonatalCareDate", DateTime.MinValue);
            employeeNeonatalCareLeaveData.BabyBornDate = dataReader.Read("Birthdate", DateTime.MinValue);
            employeeNeonatalCareLeaveData.BabyDueDate = dataReader.Read("ExpectedDate", DateTime.MinValue);
            employeeNeonatalCareLeaveData.AverageEarnings = dataReader.Read<decimal>("InitialAveragePay5DP");
            employeeNeonatalCareLeaveData.Notes = string.Empty;
            employeeNeonatalCareLeaveData.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
            // The tier is stored so the split check in PopulateEmployeeNeonatalCareLeave can
            // compare tiers once all rows are read.
            employeeNeonatalCareLeaveData.SncpPaymentTier = dataReader.Read("Tier", 0);
            // Runs a separate query for each leave row, keyed by the row's LeaveId, instead of
            // summing inside the main query.
            employeeNeonatalCareLeaveData.OpeningBalance = GetNeonatalCareLeaveOpeningBalance(commonEmployee.Id, dataReader.Read("LeaveId", 0));

            return true;
        }

        private decimal GetNeonatalCareLeaveOpeningBalance(int employeeNo, int leaveId)
        {
            // Adds up SNCPPaidTP across the statutory payment values whose payrun periods appear
            // in this leave's payment rows.
            var sql = string.Format(@"SELECT SUM(ESP.SNCPPaidTP) as TotalPaid
                        FROM NeonatalCareLeavePayments NCLP 
                            INNER JOIN EmployeeStatPaymentsValues ESP On NCLP.EmployeeNo = ESP.EmployeeNo And NCLP.PayrunPeriodNo = ESP.PayrunPeriodNo
                        WHERE  NCLP.EmployeeNo = {0} and NCLP.LeaveId = {1}", employeeNo, leaveId);

            // Passes 0 as the fallback value to SelectDBValue.
            return DataExtensions.SelectDBValue<decimal>(ref _connection, sql, 0);
        }

        private bool IsStatutoryLeaveInDate(CommonEmployee commonEmployee, int weeksToPay, DateTime startDate)
        {
            var endDate = startDate.AddWeeksOfAbsence(weeksToPay);

            // A leave counts as in date when it ends on or after 6 April of the company year. With
            // Year 2024, an end on 2024-04-06 passes and one on 2024-04-05 does not. This matches
            // the "> 5 April" test the SQL queries use for whole dates.
            return endDate >= new DateTime(commonEmployee.Company.Year, 4, 6);
        }

        private bool PopulateEmployeePaternintyLeave2024Onwards(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Reads both paternity blocks from one employee row: the first from the SMP columns
            // and the second from the SPPSecondLeave columns.
            const string employeePaternityLeaveSqlFormat =
                @" SELECT SMPAveragePay,
                                    SMPEWC,
                                    SMPMaxPeriods,
                                    SMPStartDate,
                                    SPChildsDoB,
                                    StatutoryType,
                                    SPPSecondLeaveStartDate,
                                    SPPSecondLeaveWeeks
                              FROM (Employees LEFT JOIN Employees2 ON Employees.EmployeeNo = Employees2.EmployeeNo)
                              WHERE Employees.EmployeeNo = {0} AND (StatutoryType = {1} or StatutoryType = {2})";

            var employeeId = commonEmployee.Id;
            // The enum values are cast to int, so the filter compares StatutoryType with their
            // numeric codes.
            var sqlString = string.Format(employeePaternityLeaveSqlFormat, employeeId.ToString(), (int)BusinessStatutoryLeaveTypes.Paternity, (int)BusinessStatutoryLeaveTypes.Paternity_Adoption);

            return PopulateItems(commonEmployee, sqlString, PopulateEmployeePaternintyLeave2024OnwardsData);
        }

        private bool PopulateEmployeePaternintyLeave2024OnwardsData(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            CommonEmployeeStatutoryLeave employeePlanedParentalLeave = null;
            // A missing start date reads as DateTime's default value, and missing weeks read as 0.
            if (IsStatutoryLeaveInDate(commonEmployee, dataReader.Read("SMPMaxPeriods", 0), dataReader.Read("SMPStartDate", new DateTime())))
            {
                // The first block is added only if it is in date, and only that block goes through
                // the shared opening-balance lookup.
                employeePlanedParentalLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                AddParternityLeave(employeePlanedParentalLeave, dataReader, "SMPStartDate", "SMPMaxPeriods");
                PopulateEmployeeLeaveOpeningBalance(commonEmployee, employeePlanedParentalLeave);
            }

            // A second leave block is considered whether or not the first one is still in date,
            // and it is checked against the same tax-year cut-off of 6 April.
            if (IsStatutoryLeaveInDate(commonEmployee, dataReader.Read("SPPSecondLeaveWeeks", 0), dataReader.Read("SPPSecondLeaveStartDate", new DateTime())))
            {
                var employeePaternityLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                AddParternityLeave(employeePaternityLeave, dataReader, "SPPSecondLeaveStartDate", "SPPSecondLeaveWeeks");

                // The split runs only when the first block exists and has a positive balance.
                // Otherwise the second block keeps whatever balance it was given.
                if (employeePlanedParentalLeave != null && employeePlanedParentalLeave.OpeningBalance > 0)
                {
                    var planedOpeningBalance = employeePlanedParentalLeave.OpeningBalance;
                    // The first block keeps half, rounded to 2 places. Math.Round on a decimal
                    // rounds midpoints to even, so 100.01 gives 50.005, which rounds to 50.00.
                    employeePlanedParentalLeave.OpeningBalance = Math.Round(planedOpeningBalance / 2, 2);
                    // The second block takes the remainder, so together the two still equal the
                    // original balance. In the 100.01 example it gets 50.01. Only this second
                    // block is marked as split.
                    employeePaternityLeave.OpeningBalance = planedOpeningBalance - employeePlanedParentalLeave.OpeningBalance;
                    employeePaternityLeave.IsLeavePaySplit = true;
                }
            }

            return true;
        }

        private void AddParternityLeave(CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave, OleDbDataReader dataReader, string startDateFieldName, string leaveLengthFieldName)
        {
            // The raw StatutoryType code decides both the common leave type and which date fields
            // are filled in below.
            var statutoryLeaveType = (BusinessStatutoryLeaveTypes)dataReader.Read("StatutoryType", 0);

            commonEmployeeStatutoryLeave.StatutoryLeaveType = statutoryLeaveType.ToCommonStatutoryLeaveType();
            commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read(startDateFieldName, DateTime.MinValue);

            var weeksToPay = dataReader.Read(leaveLengthFieldName, 0);
            commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddWeeksOfAbsence(weeksToPay);
            // SMPEWC fills BabyDueDate for both types. For adoption it also becomes the
            // MatchingDate.
            commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read("SMPEWC", DateTime.MinValue);
            commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read<decimal>("SMPAveragePay");
            commonEmployeeStatutoryLeave.Notes = string.Empty;

            if (statutoryLeaveType == BusinessStatutoryLeaveTypes.Paternity)
            {
                commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read("SPChildsDOB", DateTime.MinValue);
            }

            if (statutoryLeaveType == BusinessStatutoryLeaveTypes.Paternity_Adoption)
            {
                commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read("SMPEWC", DateTime.MinValue);
                // For adoption, SPChildsDOB is read as the placement date, and the expected
                // placement date is set to the same value.
                commonEmployeeStatutoryLeave.PlacementDate = dataReader.Read("SPChildsDOB", DateTime.MinValue);
                commonEmployeeStatutoryLeave.ExpectedPlacementDate = commonEmployeeStatutoryLeave.PlacementDate;
            }

            commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
        }

        #endregion

        #region Year to Date Services

        /// <summary>
        /// Creates the year-to-date holder only when none exists, so any existing holder is filled
        /// in place.
        /// </summary>
        private void PopulateEmployeeYearToDates(CommonEmployee commonEmployee, OleDbDataReader employeeReader)
        {
            if (commonEmployee.YearToDateValues == null)
            {
                commonEmployee.YearToDateValues = new CommonEmployeeYearToDateValues(commonEmployee);
            }

            PopulateEmployeeYearToDates(commonEmployee.YearToDateValues, employeeReader);
            // Runs after every reader-based value is set, so anything it assigns becomes the final
            // value.
            OverwriteFromPayments(commonEmployee.YearToDateValues);
        }

        /// <summary>
        /// The statutory, NI and tax steps and the net pay read from the current employee row. The
        /// student loan, termination and sporting steps take no reader and run their own queries.
        /// </summary>
        private void PopulateEmployeeYearToDates(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            PopulateEmployeeStatutoryPayYTD(employeeYTD, employeeReader);
            PopulateEmployeeStudentLoansYTD(employeeYTD);
            PopulateEmployeeNIYTD(employeeYTD, employeeReader);
            PopulateEmployeeTaxYTD(employeeYTD, employeeReader);
            PopulateEmployeeTerminationYTD(employeeYTD);
            PopulateEmployeeSportingYTD(employeeYTD);
            employeeYTD.NetPay = employeeReader.Read<decimal>("InitialActualPayYTD");
        }

        private void PopulateEmployeeSportingYTD(CommonEmployeeYearToDateValues employeeYTD)
        {
            // Gets the sporting testimonial total from the PaymentDeductionValues row of that type
            // for this employee.
            var sportingSql = PaymentDeductionValuesSQL(employeeYTD.Employee.Id, PaymentDeductionValueType.SportingTestimonial);

            PopulateItem(employeeYTD, sportingSql, PopulateEmployeeSportingYTD);
        }

        private bool PopulateEmployeeSportingYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader sportingReader)
        {
            // The single Value column becomes the year's sporting testimonial total.
            employeeYTD.TotalSportingTestimonial = sportingReader.Read<decimal>("Value");
            return true;
        }

        private void PopulateEmployeeTerminationYTD(CommonEmployeeYearToDateValues employeeYTD)
        {
            var terminationSql = PaymentDeductionValuesSQL(employeeYTD.Employee.Id, PaymentDeductionValueType.Termination);

            PopulateItem(employeeYTD, terminationSql, PopulateEmployeeTerminationYTD);
        }

        private string PaymentDeductionValuesSQL(int employeeId, PaymentDeductionValueType valueType)
        {
            // Formatting the enum writes its member name, so the filter compares PaymentType with,
            // for example, the text "Termination", in a double-quoted string literal.
            return string.Format(@"SELECT Value
                                FROM PaymentDeductionValues
                                WHERE EmployeeNo  = {0} AND
                                      PaymentType = ""{1}""", employeeId, valueType);
        }

        private bool PopulateEmployeeTerminationYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader terminationReader)
        {
            // The single Value column becomes the year's termination total.
            employeeYTD.TotalTermination = terminationReader.Read<decimal>("Value");
            return true;
        }

        private void PopulateEmployeeTaxYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            // Taxable gross and tax paid both come straight from the initial YTD columns of the
            // employee row already being read.
            employeeYTD.TaxableGross = employeeReader.Read<decimal>("InitialGrossTaxableYTD");
            employeeYTD.TaxPaid = employeeReader.Read<decimal>("InitialTaxPaidYTD");
        }

        #endregion

        #endregion
    }
}
