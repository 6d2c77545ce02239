/*
 * Builds SQL Server queries that load one employee's statutory leave qualification rows and maps
 * the resulting rows onto new entries in that employee's StatutoryLeaves collection. Each query
 * turns stored week counts into inclusive end dates and sums the payments already made against the
 * leave into AmountPaid. It also sets HasContra to 1 when the employee has a standard adjustment
 * whose definition has How = 5, and keeps only leaves ending after 5 April of the company's Year.
 * The GetEmployee methods pair a query builder with a row mapper and pass both to PopulateItems.
 * The paternity-adoption mapper can split one row into two leave entries, dividing the paid amount
 * between them.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;
using System;
using System.Data.SqlClient;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Returns true without querying when the company database year version is below 2025, so
        /// the caller sees success and the employee gets no entries from this source. Otherwise it
        /// returns whatever PopulateItems returns for the query and the PopulateEmployeeSncpLeaves
        /// row mapper.
        /// </summary>
        private bool GetEmployeeSncpLeaves(CommonEmployee commonEmployee)
        {
            if (commonEmployee.Company.DatabaseYearVersion < 2025)
            {
                return true;
            }

            var selectClause = GetSncpSql(commonEmployee);

            return PopulateItems(commonEmployee, selectClause, PopulateEmployeeSncpLeaves);
        }

        /// <summary>
        /// Unlike the method above, this has no database-version gate, so the query always runs and
        /// the result of PopulateItems is returned as is.
        /// </summary>
        private bool GetEmployeeSppLeaves(CommonEmployee commonEmployee)
        {
            var selectClause = GetSppSql(commonEmployee);

            return PopulateItems(commonEmployee, selectClause, PopulateEmployeeSppLeaves);
        }

        /// <summary>
        /// The employee Id and Company.Year are placed directly into the SQL text by string.Format,
        /// so {0} and {1} must stay the only placeholders. The row mapper reads the aliases
        /// StartDate, EndDate, AveragePay, MatchingDate, PlacementDate, AmountPaid and HasContra,
        /// so renaming any of them here breaks that mapping.
        /// </summary>
        private string GetSapSql(CommonEmployee commonEmployee)
        {
            // EndDate is inclusive: it is StartDate plus TotalWeeks*7-1 days, so 2 weeks from a
            // Monday ends on the second Sunday (+13 days). When TotalWeeks is 0 or less, EndDate
            // equals StartDate. Payments are found through diary entries of type 12 that lie
            // inside the leave, then matched by period number. SUM gives NULL when nothing
            // matches. DISTINCT in the contra subquery keeps one row per employee, so the join
            // does not repeat payment rows inside the SUM.
            return string.Format(@"SELECT 
                SAPQ.ID, SAPQ.EmployeeID, SAPQ.StartDate, SAPQ.AveragePay, MatchingDate, PlacementDate, SAPQ.EndDate, SUM(SAPPayment.CalculatedValue) AS AmountPaid, StandardContras.HasContra
                FROM
                    (SELECT ID, EmployeeID, StartDate, AveragePay, MatchingDate, PlacementDate
                    , (CASE WHEN TotalWeeks > 0 THEN DATEADD(dd, (TotalWeeks * 7) - 1, StartDate)
                            ELSE StartDate
                            END) AS EndDate
                    FROM SAPQualification
                    WHERE EmployeeID = {0}
                    ) AS SAPQ
                LEFT JOIN DiaryEntries
                    ON SAPQ.EmployeeID = DiaryEntries.EmployeeID
                    AND EntryTypeID = 12
                    AND DiaryEntries.StartDate >= SAPQ.StartDate
                    AND DiaryEntries.EndDate <= SAPQ.EndDate
                LEFT JOIN Payments
                    ON Payments.EmployeeID = SAPQ.EmployeeID
                    AND Payments.PeriodNo = DiaryEntries.PeriodNo
                LEFT JOIN SAPPayment
                    ON SAPPayment.PaymentID = Payments.ID
				LEFT JOIN 
					(SELECT DISTINCT EmployeeID, 1 AS HasContra 
						FROM StandardAdjustments
						LEFT JOIN AdjustmentDefinitions ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID
						WHERE AdjustmentDefinitions.How = 5						
					) AS StandardContras
					ON StandardContras.EmployeeID = SAPQ.EmployeeID
				WHERE SAPQ.EndDate > DATEFROMPARTS({1},4,5)
                GROUP BY SAPQ.ID, SAPQ.EmployeeID, SAPQ.StartDate, SAPQ.AveragePay, MatchingDate, PlacementDate, SAPQ.EndDate, StandardContras.HasContra", commonEmployee.Id.ToString(), commonEmployee.Company.Year);
        }

        /// <summary>
        /// Has the same shape as GetSapSql. Here MaxPeriods supplies the week count, so 3 periods
        /// gives StartDate + 20 days. Diary entry type 4 locates the payment periods. EWC is
        /// exposed as BabyDue, which is the column name PopulateEmployeeSmpLeaves reads.
        /// </summary>
        private string GetSmpSql(CommonEmployee commonEmployee)
        {
            return string.Format(@"SELECT 
                SMPQ.ID, SMPQ.EmployeeID, SMPQ.StartDate, SMPQ.AveragePay, BabyDue, SMPQ.EndDate, SUM(SMPPayment.CalculatedValue) AS AmountPaid, StandardContras.HasContra
                FROM
                    (SELECT ID, EmployeeID, StartDate, AveragePay, EWC AS BabyDue
                    , (CASE WHEN MaxPeriods > 0 THEN DATEADD(dd, (MaxPeriods * 7) - 1, StartDate)
                            ELSE StartDate
                            END) AS EndDate
                    FROM SMPQualification
                    WHERE EmployeeID = {0}
                    ) AS SMPQ
                LEFT JOIN DiaryEntries
                    ON SMPQ.EmployeeID = DiaryEntries.EmployeeID
                    AND EntryTypeID = 4
                    AND DiaryEntries.StartDate >= SMPQ.StartDate
                    AND DiaryEntries.EndDate <= SMPQ.EndDate
                LEFT JOIN Payments
                    ON Payments.EmployeeID = SMPQ.EmployeeID
                    AND Payments.PeriodNo = DiaryEntries.PeriodNo
                LEFT JOIN SMPPayment
                    ON SMPPayment.PaymentID = Payments.ID
				LEFT JOIN 
					(SELECT EmployeeID, 1 AS HasContra 
						FROM StandardAdjustments
						LEFT JOIN AdjustmentDefinitions ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID
						WHERE AdjustmentDefinitions.How = 5						
					) AS StandardContras
					ON StandardContras.EmployeeID = SMPQ.EmployeeID
				WHERE SMPQ.EndDate > DATEFROMPARTS({1},4,5)
                GROUP BY SMPQ.ID, SMPQ.EmployeeID, SMPQ.StartDate, SMPQ.AveragePay, BabyDue, SMPQ.EndDate, StandardContras.HasContra", commonEmployee.Id.ToString(), commonEmployee.Company.Year);
        }

        /// <summary>
        /// Covers only SPPQualification rows with PaternityPayType = 1. EWC and BirthDate are
        /// renamed to MatchingDate and PlacementDate for the adoption mapper. In SQL Server,
        /// comparing a date with 0 means comparing with 1900-01-01, so an unset
        /// SecondLeaveStartDate becomes NULL. Payments are linked directly by qualification ID
        /// rather than through diary entries.
        /// </summary>
        private string GetSppaSql(CommonEmployee commonEmployee)
        {
            // FirstLeaveEndDate covers one week (+6 days), two consecutive weeks when
            // SecondLeaveWeeks is 0 (+13 days), or only the first week when the second week is
            // separate. SecondLeaveEndDate exists only for that split case, as the second start
            // plus 6 days. The filter tests the second block's end when there is one and the first
            // block's end otherwise.
            return string.Format(@"SELECT 
                SPPQ.ID, SPPQ.EmployeeID,  SPPQ.AveragePay, MatchingDate, PlacementDate, StartDate, FirstLeaveEndDate, SecondLeaveStartDate, SecondLeaveEndDate, SUM(SPPPayment.CalculatedValue) AS AmountPaid, StandardContras.HasContra
                FROM
	                (SELECT ID,	EmployeeID,  StartDate, AveragePay, EWC AS MatchingDate, BirthDate AS PlacementDate
	                , (CASE	WHEN SecondLeaveStartDate > 0 THEN SecondLeaveStartDate
			                ELSE NULL
			                END) AS SecondLeaveStartDate
	                , (CASE	WHEN TotalWeeks = 1 THEN DATEADD(dd, 6, StartDate)
			                WHEN TotalWeeks = 2 AND SecondLeaveWeeks = 0 THEN DATEADD(dd, 13, StartDate)
			                WHEN TotalWeeks = 2 AND SecondLeaveWeeks = 1 THEN DATEADD(dd, 6, StartDate)
			                ELSE StartDate
			                END) AS FirstLeaveEndDate
	                , (CASE	WHEN TotalWeeks = 2 AND SecondLeaveWeeks = 1 AND SecondLeaveStartDate > 0 THEN DATEADD(dd, 6, SecondLeaveStartDate)
			                ELSE NULL
			                END) AS SecondLeaveEndDate
	                FROM SPPQualification
	                WHERE PaternityPayType = 1
	                AND EmployeeID = {0}
	                ) AS SPPQ
                LEFT JOIN SPPPayment
	                ON SPPPayment.SPPQualificationID = SPPQ.ID
				LEFT JOIN 
					(SELECT EmployeeID, 1 AS HasContra 
						FROM StandardAdjustments
						LEFT JOIN AdjustmentDefinitions ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID
						WHERE AdjustmentDefinitions.How = 5						
					) AS StandardContras
					ON StandardContras.EmployeeID = SPPQ.EmployeeID
				WHERE (CASE WHEN SPPQ.SecondLeaveEndDate IS NULL THEN SPPQ.FirstLeaveEndDate ELSE SPPQ.SecondLeaveEndDate END) > DATEFROMPARTS({1},4,5)
                GROUP BY SPPQ.ID, SPPQ.EmployeeID,  SPPQ.AveragePay, StartDate, MatchingDate, PlacementDate, FirstLeaveEndDate, SecondLeaveStartDate, SecondLeaveEndDate, StandardContras.HasContra", commonEmployee.Id.ToString(), commonEmployee.Company.Year);
        }

        /// <summary>
        /// Selects SPPQualification rows with PaternityType = 2 and finds their payments through
        /// diary entries of type 14. It computes the end date the same way as GetSapSql. No
        /// AveragePay column is returned.
        /// </summary>
        private string GetShppSql(CommonEmployee commonEmployee)
        {
            return string.Format(@"SELECT 
                ShPPQ.ID, ShPPQ.EmployeeID, ShPPQ.StartDate, ShPPQ.EndDate, SUM(ShPPPayment.CalculatedValue) AS AmountPaid, StandardContras.HasContra
                FROM
	                (SELECT ID,	EmployeeID, StartDate
	                , (CASE	WHEN TotalWeeks > 0 THEN DATEADD(dd, (TotalWeeks * 7) - 1, StartDate)
			                ELSE StartDate
			                END) AS EndDate
	                FROM SPPQualification
	                WHERE PaternityType = 2
	                AND EmployeeID = {0}
	                ) AS ShPPQ
                LEFT JOIN DiaryEntries
	                ON ShPPQ.EmployeeID = DiaryEntries.EmployeeID
	                AND EntryTypeID = 14
	                AND DiaryEntries.StartDate >= ShPPQ.StartDate
	                AND DiaryEntries.EndDate <= ShPPQ.EndDate
                LEFT JOIN Payments
	                ON Payments.EmployeeID = ShPPQ.EmployeeID
	                AND Payments.PeriodNo =  DiaryEntries.PeriodNo
                LEFT JOIN ShPPPayment
	                ON ShPPPayment.PaymentID = Payments.ID
				LEFT JOIN 
					(SELECT EmployeeID, 1 AS HasContra 
						FROM StandardAdjustments
						LEFT JOIN AdjustmentDefinitions ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID
						WHERE AdjustmentDefinitions.How = 5						
					) AS StandardContras
					ON StandardContras.EmployeeID = ShPPQ.EmployeeID
				WHERE ShPPQ.EndDate > DATEFROMPARTS({1},4,5)
                GROUP BY ShPPQ.ID, ShPPQ.EmployeeID, ShPPQ.StartDate, ShPPQ.EndDate, StandardContras.HasContra", commonEmployee.Id.ToString(), commonEmployee.Company.Year);
        }

        /// <summary>
        /// Similar to the paternity split logic, but keyed on FirstLeaveWeeks. When TotalWeeks is
        /// 2, a FirstLeaveWeeks of 2 gives one block ending 13 days after FirstLeaveStartDate. A
        /// FirstLeaveWeeks of 1 gives a 6-day first block, plus a second block when
        /// SecondLeaveStartDate is after 1900-01-01. DeathDate is returned alongside the dates.
        /// </summary>
        private string GetSpbpSql(CommonEmployee commonEmployee)
        {
            return string.Format(@"SELECT 
                SPBPQ.ID, SPBPQ.EmployeeID, DeathDate, SPBPQ.AveragePay, FirstLeaveStartDate, FirstLeaveEndDate, SecondLeaveStartDate, SecondLeaveEndDate, SUM(SPBPPayment.CalculatedValue) AS AmountPaid, StandardContras.HasContra
                FROM
	                (SELECT ID,	EmployeeID, DeathDate, FirstLeaveStartDate, AveragePay
	                , (CASE	WHEN SecondLeaveStartDate > 0 THEN SecondLeaveStartDate
			                ELSE NULL
			                END) AS SecondLeaveStartDate
	                , (CASE	WHEN TotalWeeks = 1 THEN DATEADD(dd, 6, FirstLeaveStartDate)
			                WHEN TotalWeeks = 2 AND FirstLeaveWeeks = 2 THEN DATEADD(dd, 13, FirstLeaveStartDate)
			                WHEN TotalWeeks = 2 AND FirstLeaveWeeks = 1 THEN DATEADD(dd, 6, FirstLeaveStartDate)
			                ELSE FirstLeaveStartDate
			                END) AS FirstLeaveEndDate
	                , (CASE	WHEN TotalWeeks = 2 AND FirstLeaveWeeks = 1 AND SecondLeaveStartDate > 0 THEN DATEADD(dd, 6, SecondLeaveStartDate)
			                ELSE NULL
			                END) AS SecondLeaveEndDate
	                FROM SPBPQualification
	                WHERE EmployeeID = {0}
	                ) AS SPBPQ
                LEFT JOIN SPBPPayment
	                ON SPBPPayment.SPBPQualificationID = SPBPQ.ID
				LEFT JOIN 
					(SELECT EmployeeID, 1 AS HasContra 
						FROM StandardAdjustments
						LEFT JOIN AdjustmentDefinitions ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID
						WHERE AdjustmentDefinitions.How = 5						
					) AS StandardContras
					ON StandardContras.EmployeeID = SPBPQ.EmployeeID
				WHERE (CASE WHEN SPBPQ.SecondLeaveEndDate IS NULL THEN SPBPQ.FirstLeaveEndDate ELSE SPBPQ.SecondLeaveEndDate END) > DATEFROMPARTS({1},4,5)
                GROUP BY SPBPQ.ID, SPBPQ.EmployeeID, DeathDate, SPBPQ.AveragePay, FirstLeaveStartDate, FirstLeaveEndDate, SecondLeaveStartDate, SecondLeaveEndDate, StandardContras.HasContra", commonEmployee.Id.ToString(), commonEmployee.Company.Year);
        }

        /// <summary>
        /// Each tier is a separate block with its own week count. For example, Tier1Weeks = 3
        /// starting on the 1st ends on the 21st. A tier whose start date is not after 1900-01-01
        /// yields NULL start and end dates. If both end dates are NULL, the filter comparison is
        /// NULL and the row is dropped. Payments join on SNCPPayment.SPPQualificationID.
        /// </summary>
        private string GetSncpSql(CommonEmployee commonEmployee)
        {
            return string.Format(@"SELECT 
                SNCPQ.ID, SNCPQ.EmployeeID, Birthdate, NeonatalCareDate, SNCPQ.AveragePay, FirstLeaveStartDate, FirstLeaveEndDate, SecondLeaveStartDate, SecondLeaveEndDate, SUM(SNCPPayment.CalculatedValue) AS AmountPaid, StandardContras.HasContra
                FROM
                    (SELECT ID,	EmployeeID, Birthdate, NeonatalCareDate
                        , (CASE	WHEN Tier1StartDate > 0 THEN Tier1StartDate
				                ELSE NULL
				                END) AS FirstLeaveStartDate
			            , (CASE	WHEN Tier1StartDate > 0 THEN DATEADD(d, (Tier1Weeks * 7) - 1, Tier1StartDate)
				                ELSE NULL
				                END) AS FirstLeaveEndDate
			            , AveragePay
		                , (CASE	WHEN Tier2StartDate > 0 THEN Tier2StartDate
				                ELSE NULL
				                END) AS SecondLeaveStartDate
		                , (CASE WHEN Tier2StartDate > 0 THEN DATEADD(d, (Tier2Weeks * 7) - 1, Tier2StartDate)
				                ELSE NULL
				                END) AS SecondLeaveEndDate
	                FROM SNCPQualification
                    WHERE EmployeeID = {0}
	                ) AS SNCPQ
                LEFT JOIN SNCPPayment
	                ON SNCPPayment.SPPQualificationID = SNCPQ.ID
                LEFT JOIN 
	                (SELECT EmployeeID, 1 AS HasContra 
		                FROM StandardAdjustments
		                LEFT JOIN AdjustmentDefinitions ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID
		                WHERE AdjustmentDefinitions.How = 5						
	                ) AS StandardContras
	                ON StandardContras.EmployeeID = SNCPQ.EmployeeID
                WHERE (CASE WHEN SNCPQ.SecondLeaveEndDate IS NULL THEN SNCPQ.FirstLeaveEndDate ELSE SNCPQ.SecondLeaveEndDate END) > DATEFROMPARTS({1},4,5)
                GROUP BY SNCPQ.ID, SNCPQ.EmployeeID, Birthdate, NeonatalCareDate, SNCPQ.AveragePay, FirstLeaveStartDate, FirstLeaveEndDate, SecondLeaveStartDate, SecondLeaveEndDate, StandardContras.HasContra", commonEmployee.Id.ToString(), commonEmployee.Company.Year);
        }

        /// <summary>
        /// Selects only rows where both PaternityPayType and PaternityType are 0, which keeps them
        /// apart from the rows read by GetSppaSql and GetShppSql. EWC is exposed as BabyDueDate.
        /// The week-split date logic is identical to GetSppaSql.
        /// </summary>
        private string GetSppSql(CommonEmployee commonEmployee)
        {
            return string.Format(@"SELECT 
                SPPQ.ID, SPPQ.EmployeeID,  SPPQ.AveragePay, BabyDueDate, BirthDate, StartDate, FirstLeaveEndDate, SecondLeaveStartDate, SecondLeaveEndDate, SUM(SPPPayment.CalculatedValue) AS AmountPaid, StandardContras.HasContra
                FROM
	                (SELECT ID,	EmployeeID,  StartDate, AveragePay, EWC AS BabyDueDate, BirthDate
	                , (CASE	WHEN SecondLeaveStartDate > 0 THEN SecondLeaveStartDate
			                ELSE NULL
			                END) AS SecondLeaveStartDate
	                , (CASE	WHEN TotalWeeks = 1 THEN DATEADD(dd, 6, StartDate)
			                WHEN TotalWeeks = 2 AND SecondLeaveWeeks = 0 THEN DATEADD(dd, 13, StartDate)
			                WHEN TotalWeeks = 2 AND SecondLeaveWeeks = 1 THEN DATEADD(dd, 6, StartDate)
			                ELSE StartDate
			                END) AS FirstLeaveEndDate
	                , (CASE	WHEN TotalWeeks = 2 AND SecondLeaveWeeks = 1 AND SecondLeaveStartDate > 0 THEN DATEADD(dd, 6, SecondLeaveStartDate)
			                ELSE NULL
			                END) AS SecondLeaveEndDate
	                FROM SPPQualification
	                WHERE PaternityPayType = 0 AND PaternityType = 0
	                AND EmployeeID = {0}
	                ) AS SPPQ
                LEFT JOIN SPPPayment
	                ON SPPPayment.SPPQualificationID = SPPQ.ID
				LEFT JOIN 
					(SELECT EmployeeID, 1 AS HasContra 
						FROM StandardAdjustments
						LEFT JOIN AdjustmentDefinitions ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID
						WHERE AdjustmentDefinitions.How = 5						
					) AS StandardContras
					ON StandardContras.EmployeeID = SPPQ.EmployeeID
				WHERE (CASE WHEN SPPQ.SecondLeaveEndDate IS NULL THEN SPPQ.FirstLeaveEndDate ELSE SPPQ.SecondLeaveEndDate END) > DATEFROMPARTS({1},4,5)
                GROUP BY SPPQ.ID, SPPQ.EmployeeID,  SPPQ.AveragePay, StartDate, BabyDueDate, BirthDate, FirstLeaveEndDate, SecondLeaveStartDate, SecondLeaveEndDate, StandardContras.HasContra", commonEmployee.Id.ToString(), commonEmployee.Company.Year);
        }


        /// <summary>
        /// Maps one adoption result row to one new leave entry and always returns true, so a row
        /// never reports failure.
        /// </summary>
        private bool PopulateEmployeeSapLeaves(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // Asks the collection for the item at position Count + 1 with both flags set, and
            // fills the returned object as the new leave.
            var leave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
            leave.StatutoryLeaveType = StatutoryLeaveType.Adoption;
            leave.LeaveDates.From = dataReader.Read("StartDate", DateTime.MinValue);
            leave.LeaveDates.To = dataReader.Read("EndDate", DateTime.MinValue);
            leave.AverageEarnings = dataReader.Read<decimal>("AveragePay", 0);
            leave.Notes = string.Empty;
            leave.MatchingDate = dataReader.Read("MatchingDate", DateTime.MinValue);
            leave.PlacementDate = dataReader.Read("PlacementDate", DateTime.MinValue);
            // The query supplies only one placement date, so the expected placement date is set to
            // the actual placement date.
            leave.ExpectedPlacementDate = leave.PlacementDate;
            leave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
            // The sum of payments already made against this leave becomes its opening balance.
            leave.OpeningBalance = dataReader.Read<decimal>("AmountPaid", 0);
            // HasContra is 1 when the contra subquery matched the employee and NULL otherwise,
            // which gives OffsetPay.
            leave.OffsetPay = dataReader.Read("HasContra", false);

            return true;
        }

        /// <summary>
        /// Maps one maternity result row to one new leave entry and always returns true. It has no
        /// matching or placement dates, only the baby due date.
        /// </summary>
        private bool PopulateEmployeeSmpLeaves(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            var leave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
            leave.StatutoryLeaveType = StatutoryLeaveType.Maternity;
            leave.LeaveDates.From = dataReader.Read("StartDate", DateTime.MinValue);
            leave.LeaveDates.To = dataReader.Read("EndDate", DateTime.MinValue);
            leave.AverageEarnings = dataReader.Read<decimal>("AveragePay", 0);
            leave.Notes = string.Empty;
            // The column is read as BabyDue because GetSmpSql renames EWC to that alias.
            leave.BabyDueDate = dataReader.Read("BabyDue", DateTime.MinValue);
            leave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
            leave.OpeningBalance = dataReader.Read<decimal>("AmountPaid", 0);
            leave.OffsetPay = dataReader.Read("HasContra", false);

            return true;
        }

        /// <summary>
        /// Maps one paternity-adoption row to either one leave entry or two. Two entries are
        /// created when the query returned a separate second week. The columns read here must keep
        /// the aliases produced by GetSppaSql.
        /// </summary>
        private bool PopulateEmployeeSppaLeaves(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            var leave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
            leave.StatutoryLeaveType = StatutoryLeaveType.PaternityAdoption;
            leave.LeaveDates.From = dataReader.Read("StartDate", DateTime.MinValue);
            // The first entry ends at FirstLeaveEndDate. For a split leave this is only the first
            // week, and the second week gets its own entry below.
            leave.LeaveDates.To = dataReader.Read("FirstLeaveEndDate", DateTime.MinValue);
            leave.AverageEarnings = dataReader.Read<decimal>("AveragePay", 0);
            leave.MatchingDate = dataReader.Read("MatchingDate", DateTime.MinValue);
            leave.PlacementDate = dataReader.Read("PlacementDate", DateTime.MinValue);
            leave.ExpectedPlacementDate = leave.PlacementDate;
            leave.Notes = string.Empty;
            leave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
            leave.OffsetPay = dataReader.Read("HasContra", false);

            // A NULL SecondLeaveStartDate from the query means there is no second block.
            var secondLeaveStartDate = dataReader.Read("SecondLeaveStartDate", DateTime.MinValue);

            // Both the MinValue default and 1900-01-01 (SQL Server's zero date) fall on this side
            // of the test, so either one means a single leave that keeps the full paid amount.
            if (secondLeaveStartDate <= new DateTime(1900,1,1))
            {
                leave.OpeningBalance = dataReader.Read<decimal>("AmountPaid", 0);
            }
            else
            {
                // The second entry is requested after the first has been filled. It copies the
                // earnings, dates and offset flag from the first entry, because the query returns
                // them once per qualification.
                var secondLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                secondLeave.StatutoryLeaveType = StatutoryLeaveType.PaternityAdoption;
                secondLeave.LeaveDates.From = secondLeaveStartDate;
                secondLeave.LeaveDates.To = dataReader.Read("SecondLeaveEndDate", DateTime.MinValue);
                secondLeave.AverageEarnings = leave.AverageEarnings;
                secondLeave.MatchingDate = leave.MatchingDate;
                secondLeave.PlacementDate = leave.PlacementDate;
                secondLeave.ExpectedPlacementDate = secondLeave.PlacementDate;
                secondLeave.Notes = string.Empty;
                secondLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                secondLeave.OffsetPay = leave.OffsetPay;

                var amountPaid = dataReader.Read<decimal>("AmountPaid", 0);
                // The paid amount covers both blocks, so half of it is rounded to pennies for the
                // first entry. Math.Round uses banker's rounding by default: 100.01 / 2 = 50.005
                // rounds to 50.00.
                var firstOpeningValue = Math.Round(amountPaid / 2, 2);

                leave.OpeningBalance = firstOpeningValue;
                // The second entry receives the remainder rather than a second rounded half, so
                // the two balances always add back to the original amount. In the example above,
                // 100.01 - 50.00 = 50.01.
                secondLeave.OpeningBalance = amountPaid - firstOpeningValue;
            }

            return true;
        }
    }
}
