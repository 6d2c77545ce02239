/*
 * Reads one employee's pay rates, standard adjustments and statutory leave from an Earnie
 * Access-style database over OleDb, and copies them onto a CommonEmployee. Small helpers turn
 * single-letter source codes into common enums or strings, and others return column lists for
 * SELECT statements. Each public Get method builds a SQL query for the employee's Id and hands it,
 * with a row callback, to PopulateItems; the callback appends new items to the employee's
 * collections by asking for index Count + 1. Statutory leave rows branch on leave type and company
 * year. Each leave created that way then runs a second, aggregate query that sets its opening
 * balance from statutory payments already made.
 */
using System;
using System.Linq;
using System.Data.OleDb;

using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
	public partial class SourceService
	{

		/// <summary>
		/// MaritalStatusFromEmployee
		/// </summary>
		/// <param name="maritalStatus">The marital status.</param>
		/// <returns></returns>
		MaritalStatus MaritalStatusFromEmployee(string maritalStatus)
		{
			// Matching is exact and case-sensitive, so lower-case letters, blanks and null all
			// fall through to MaritalStatus.Unknown.
			switch (maritalStatus) {
				case "S": return MaritalStatus.Single;
				case "M": return MaritalStatus.Married;
				case "D": return MaritalStatus.Divorced;
				case "W": return MaritalStatus.Widowed;
				case "P": return MaritalStatus.CivilPartnership;
				default: return MaritalStatus.Unknown;
			}
		}

		/// <summary>
		/// Declaration values can only be: A, B, C, Not Declared.
		/// </summary>
		/// <param name="earnieStarterDeclaration">The earnie starter declaration.</param>
		/// <returns>Declaration valules: A, B, C, or Unknown</returns>
		string StarterDeclarationFromEmployee(string earnieStarterDeclaration)
		{
			// "N" shares the default branch, so a not-declared flag, any unrecognised letter and
			// null all give the string "Unknown" rather than an enum.
			switch (earnieStarterDeclaration) {
				case "A":
					return "A";
				case "B":
					return "B";
				case "C":
					return "C";
				case "N":
				default:
					return "Unknown";
			}
		}


		/// <summary>
		/// OverseasStatusFromEarnie
		/// </summary>
		/// <param name="businessExpat">The business expat.</param>
		/// <returns></returns>
		OverseasSecondmentStatus OverseasStatusFromEarnie(string businessExpat)
		{
			// Blank or unrecognised codes take the same value as "A", so every employee gets a
			// defined secondment status even without a recorded code.
			switch (businessExpat) {
				case "A": return OverseasSecondmentStatus.MoreThan183Days;
				case "B": return OverseasSecondmentStatus.LessThan183Days;
				case "C": return OverseasSecondmentStatus.BothInAndOutOfUK;
				default: return OverseasSecondmentStatus.MoreThan183Days;
			}
		}

		/// <summary>
		/// IsEmployeeSeconded
		/// </summary>
		/// <param name="dataReader">The data reader.</param>
		/// <returns></returns>
		bool IsEmployeeSeconded(OleDbDataReader dataReader)
		{
			// The employee counts as seconded if any one of three columns is set: a non-blank
			// P46ExPatSection, EEACitizen true, or EPM6ModScheme true. The defaults (null, false,
			// false) mean missing values count as not seconded, and evaluation stops at the first
			// true test.
			return !dataReader.Read<string>("P46ExPatSection", null).IsBlank() ||
				dataReader.Read<bool>("EEACitizen", false) ||
				dataReader.Read<bool>("EPM6ModScheme", false);
		}

		/// <summary>
		/// TaxWeekStartDateFromPeriod
		/// </summary>
		/// <param name="period">The period.</param>
		/// <returns></returns>
		DateTime TaxWeekStartDateFromPeriod(int period)
		{
			// The year comes from the thousands and above and the week from the last two digits;
			// the hundreds digit is used by neither. For example, 2024052 gives year 2024 and week
			// 52.
			int year = period / 1000;
			int weekNo = period % 100;
			return DateExtensions.TaxWeekStartDate(year, weekNo);
		}

		/// <summary>
		/// EmployeeBasicFields
		/// </summary>
		/// <returns></returns>
		string EmployeeBasicFields()
		{
			// Returns only a comma-separated column list with no leading or trailing comma, so
			// whoever joins it with the other lists must add the separators. The employee number
			// is exposed under the alias EmpNo.
			return @"Employees.EmployeeNo AS EmpNo,
                     EmployeeCode,
                     Title,
                     Forename1,
                     Forename2,
                     Surname,
                     DOB,
                     StartDate,
                     FinishDate,
                     Male,
                     EmploymentStatus,
                     MaritalStatus,
                     EMailAddress,
                     PhoneNo,
                     PassportNo,
                     CurrentTaxCode,
                     Week1,
                     NINo,
                     CurrentNIRate,
                     VeteranDate,
                     WorkingInFreeport,
                     Address1,
                     Address2,
                     Address3,
                     Address4,
                     Address5,
                     Country,
                     P45JobTitle,
                     CurrentPayFrequency,
                     DepartmentNo,
                     OccupationalPension,
                     P46PenAnnualPension,
                     P46PenRecentlyBereaved,
                     P46ExPatSection,
                     EEACitizen,
                     EPM6ModScheme,
                     SSPQualifyingPattern,
                     ApprenticeshipEnd,
                     ApprenticeshipStart,
                     P46Section,
                     CurrentDirector,
                     DirectorSince,
                     DirNormalNI,
                     BusinessType,
                     UniqueTaxRef,
                     PartnershipUTR,
                     VATNo,
                     VATReverseChargeEnabled,
                     CISName,
                     VerificationNo,
                     VerifiedDate,
                     CompanyRegNo,
                     CurrentSalary,
                     OffPayrollWorker,
                     StudentLoanPlanType,
                     StudentLoanEndDate,
                     PGLEngaged,
                     CurrentPayMethod,
                     WeeklyContractedHours,
                     IrregularPayments,
                     HolidayContractTaken,
                     HolidayEnhancedRate,
                     HolidayEnhancedEntitlement,
                     HolidayEnhancedTaken,
                     HolidayEnhancedRemaining,
                     HolidayRate,
                     HolidayDiaryValue,
                     HolidayAllowance,
                     HolidayLeft,
                     HolidayPeriod,
                     HolidayAccrued";
		}

		/// <summary>
		/// EmployeeBankFields
		/// </summary>
		/// <returns></returns>
		string EmployeeBankFields()
		{
			// Bank detail columns, in the same bare comma-separated form as the other field lists.
			return @"BankAccountName,
                     BankAccountNo,
                     BankReference,
                     BankSpare1,
                     BankSpare2,
                     BankSortCode";
		}

		/// <summary>
		/// EmployeeInitialAndPreviousFields
		/// </summary>
		/// <returns></returns>
		string EmployeeInitialAndPreviousFields()
		{
			// Opening year-to-date totals plus previous-employment and special payment amounts, as
			// a bare column list.
			return @"InitialActualPayYTD,
                     InitialASPPDaysPaid,
                     InitialASPPYTD,
                     InitialClass1AYTD,
                     InitialEmployeeNIYTD,
                     InitialEmployerNIYTD,
                     InitialFreepayYTD,
                     InitialGrossNIableYTD,
                     InitialGrossTaxableYTD,
                     InitialNetPayYTD,
                     InitialNIEarnings1aYTD,
                     InitialNIEarnings1bYTD,
                     InitialNIEarnings1cYTD,
                     InitialNIEarnings1d,
                     InitialNIRebateEE,
                     InitialNIRebateYTD,
                     InitialPGL,
                     InitialRoundingBF,
                     InitialRoundingCF,
                     InitialSalaryYTD,
                     InitialSAPYTD,
                     InitialSL,
                     InitialSMPWeeksPaid,
                     InitialSMPYTD,
                     InitialSPBPYTD,
                     InitialSPPYTD,
                     InitialSSPCurrentWeek,
                     InitialSSPYTD,
                     InitialStudentLoan,
                     InitialTaxableEarningsYTD,
                     InitialTaxCredit,
                     InitialTaxPaidYTD,
                     PreviousEmploymentGross,
                     PreviousEmploymentTaxPaid,
                     SportingTestimonialPayment,
                     TerminationPayment";
		}

		/// <summary>
		/// Gets the employee rates.
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <returns></returns>
		public bool GetEmployeeRates(CommonEmployee commonEmployee)
		{
			// A standard rate row is returned only if at least one of its ten FactorNo slots
			// equals 1. The employee Id is written into the SQL text with string.Format.
			string query = string.Format(@"SELECT 
                                EmployeeNo, 
                                RateNo, 
                                Hours, Hours2, Hours3, Hours4, Hours5, Hours6, Hours7, Hours8, Hours9, Hours10,
                                FactorNo, FactorNo2, FactorNo3, FactorNo4, FactorNo5, FactorNo6, FactorNo7, FactorNo8, FactorNo9, FactorNo10,
                                Rate
                            FROM EmployeeStandardRates
                            WHERE (FactorNo = 1 OR FactorNo2 = 1 OR  FactorNo3 = 1 OR  FactorNo4 = 1 OR  FactorNo5 = 1 OR  FactorNo6 = 1 OR  FactorNo7 = 1 OR  FactorNo8 = 1 OR  FactorNo9 = 1 OR  FactorNo10 = 1)  and EmployeeNo = {0}", commonEmployee.Id);

			// The callback runs once per returned row, and the bool from PopulateItems is passed
			// straight back to the caller.
			return PopulateItems(commonEmployee, query, PopulateEmployeeRate);
		}

		/// <summary>
		/// PopulateEmployeeRate
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <param name="dataReader">The data reader.</param>
		/// <returns></returns>
		bool PopulateEmployeeRate(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{


			//max of 10 rates for the moment.

			for (int i = 1; i <= 10; i++) {
				// Slot 1 columns have no suffix while slots 2 to 10 append the number. For
				// example, i = 3 reads "FactorNo3" and "Hours3".
				string suffix = i == 1 ? string.Empty : i.ToString();
				// Each slot whose factor is exactly 1 creates its own employee rate. A row with
				// factor 1 in three slots therefore adds three rates, which share RateNo and Rate
				// but each take their own Hours column.
				if (dataReader.Read<decimal>("FactorNo" + suffix, decimal.Zero) == decimal.One) {
					// RateNo must match a company rate already loaded on the payroll's company; if
					// it doesn't, the slot is skipped without any message.
					var commRate = commonEmployee.Payroll.Company.CompanyRates.FirstOrDefault(compRate => compRate.Id == dataReader.Read<int>("RateNo", 0));
					if (commRate != null) {
						// Asking for index Count + 1 appends the new rate after any rates already
						// held, including those added from earlier rows or slots.
						CommonEmployeeRate r = commonEmployee.EmployeeRates.Item(commonEmployee.EmployeeRates.Count + 1, true, true);
						r.Hours = dataReader.Read<decimal>("Hours" + suffix, decimal.Zero);
						r.Value = dataReader.Read<decimal>("Rate", decimal.Zero);
						r.Code = commRate.Code;
					}
				}
			}
			// Returns true even when no rate was added, so an unmatched row does not stop the rows
			// after it.
			return true;
		}


		/// <summary>
		/// Gets the employee adjustments.
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <returns></returns>
		public bool GetEmployeeAdjustments(CommonEmployee commonEmployee)
		{
			// The join keeps only adjustments that are neither benefits in kind nor pensions and
			// whose category is outside AEOCategories(). Because that result follows NOT IN, it
			// must produce a parenthesised SQL list.
			string query = string.Format(@"SELECT 
                                    ESA.EmployeeNo, 
                                    ESA.AdjustmentNo, 
                                    ESA.Standard,
                                    CA.ClearDown
                            FROM EmployeeStandardAdjustments AS ESA INNER JOIN CompanyAdjustments AS CA ON ESA.AdjustmentNo = CA.AdjustmentNo
                            WHERE CA.BenefitInKind = false AND CA.Pension = false and CA.Category NOT IN {0}  and ESA.EmployeeNo = {1}",
						AEOCategories(), commonEmployee.Id);

			return PopulateItems(commonEmployee, query, PopulateEmployeeAdjustment);
		}

		/// <summary>
		/// PopulateEmployeeAdjustment
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <param name="dataReader">The data reader.</param>
		/// <returns></returns>
		bool PopulateEmployeeAdjustment(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{

			// The adjustment must exist among the company's loaded adjustments; a row with no
			// match is dropped silently.
			var commAdj = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Id == dataReader.Read<int>("AdjustmentNo", 0));

			if (commAdj != null) {
				CommonEmployeeAdjustment empAdj = commonEmployee.EmployeeAdjustments.Item(commonEmployee.EmployeeAdjustments.Count + 1, true, true);
				empAdj.AdjustmentNo = dataReader.Read<int>("AdjustmentNo", 0);
				empAdj.Value = dataReader.Read<decimal>("Standard", decimal.Zero);

				empAdj.Code = commAdj.Code;
				empAdj.Adjustment = commAdj;
				empAdj.IsNetToGross = commAdj.IsNetToGross;
				// Only net-to-gross adjustments carry their standard value as a target. For
				// example, Standard 150 with IsNetToGross true gives a target of 150; otherwise
				// the target is 0.
				empAdj.TargetNetToGrossValue = empAdj.IsNetToGross ? empAdj.Value : decimal.Zero;

				int clearDownFlag = dataReader.Read<int>("ClearDown", 0);
				// A ClearDown value of 7 does not stop the adjustment from being added; it only
				// attaches a warning asking the user to check the upgrade guide.
				if (clearDownFlag == 7) {
					string warning = "Pay Code [" + commAdj.Name + "] has been added to employee [" + commonEmployee.Code + "]. If this is intended to be a loan, please refer to the upgrade guide.";

					CommonMessage m = new CommonMessage() {
						Message = warning,
						Level = APIAuditLevel.Warning,
						HelpCentreCategory = HelpCentreCategory.General
					};
					// The warning is queued on the employee instead of being raised, so processing
					// continues.
					commonEmployee.WarningsToAdd.Add(m);
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the employee loans.
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <returns></returns>
		public bool GetEmployeeLoans(CommonEmployee commonEmployee)
		{
			return true;
		}

		/// <summary>
		/// Gets the employee statutory leaves.
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <returns></returns>
		public bool GetEmployeeStatutoryLeaves(CommonEmployee commonEmployee)
		{
			// The ASPP columns are aliased to ShPP names so both sources are read under one naming
			// scheme. The inner join to Employees2 means an employee with no Employees2 row
			// returns no row and gets no statutory leave here.
			string query = @"SELECT ASPPCM               AS ShPPCM,
                                   ASPPPartnerForename  AS ShPPPartnerForename,
                                   ASPPPartnerForename2 AS ShPPPartnerForename2,
                                   ASPPPartnerNINumber  AS ShPPPartnerNINumber,
                                   ASPPPartnerSurname   AS ShPPPartnerSurname,
                                   ASPPReducedDays      AS ShPPReducedDays,
                                   ASPPReducedWeeks     AS ShPPReducedWeeks,
                                   SAPCM,
                                   SAPUnpaidWeeks,
                                   SMPAveragePay,
                                   SMPCalculatedValue,
                                   SMPCM,
                                   SMPEWC,
                                   SMPHolding,
                                   SMPHoldingLP,
                                   SMPMaxPeriods,
                                   SMPStartDate,
                                   SPChildsDoB,
                                   SPPCM,
                                   StatutoryType,
                                   ShPPMaxWeeks,
                                   ShPPStartDate
                              FROM Employees INNER JOIN Employees2 ON Employees.EmployeeNo = Employees2.EmployeeNo
                              WHERE Employees.EmployeeNo = " + commonEmployee.Id;

			return PopulateItems(commonEmployee, query, PopulateEmployeeStatutoryLeaves);
		}

		/// <summary>
		/// PopulateEmployeeStatutoryLeaves
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <param name="dataReader">The data reader.</param>
		/// <returns></returns>
		bool PopulateEmployeeStatutoryLeaves(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			// A missing StatutoryType reads as 0 before it is cast to the enum.
			EarnieStatutoryLeaveTypes leaveType = (EarnieStatutoryLeaveTypes)dataReader.Read<int>("StatutoryType", 0);

			// Maternity and adoption always take this path. Paternity and paternity-adoption take
			// it only for company years before 2024; for example, Year 2023 uses this path and
			// Year 2024 uses the later branch.
			if (leaveType == EarnieStatutoryLeaveTypes.Maternity ||
				leaveType == EarnieStatutoryLeaveTypes.Adoption ||
				((leaveType == EarnieStatutoryLeaveTypes.Paternity ||
				  leaveType == EarnieStatutoryLeaveTypes.Paternity_Adoption) &&
				 commonEmployee.Company.Year < 2024)) {
				 
				// A leave is created only when IsStatutoryLeaveInDate accepts the SMP maximum
				// period count and start date read from this row.
				if (IsStatutoryLeaveInDate(commonEmployee, dataReader.Read<int>("SMPMaxPeriods", 0), dataReader.Read<DateTime>("SMPStartDate", DateTime.MinValue))) {
					PopulateEmployeeLeave(commonEmployee, dataReader, leaveType);
				}
			}

			// Shared parental leave is tested against its own ShPP week count and start date, not
			// the SMP columns.
			if (leaveType == EarnieStatutoryLeaveTypes.SharedParental) {
				if (IsStatutoryLeaveInDate(commonEmployee, dataReader.Read<int>("ShPPMaxWeeks", 0), dataReader.Read<DateTime>("ShPPStartDate", DateTime.MinValue))) {
					PopulateEmployeeSharedLeave(commonEmployee, dataReader);
				}
			}

			// This year test is the reverse of the one above, so exactly one paternity path runs
			// for a given company year.
			if ((leaveType == EarnieStatutoryLeaveTypes.Paternity ||
				  leaveType == EarnieStatutoryLeaveTypes.Paternity_Adoption) &&
				commonEmployee.Company.Year >= 2024) {
				GetEmployeePaternintyLeave2024Onwards(commonEmployee, dataReader);
			}

			// Bereavement handling runs for every row, whatever its StatutoryType.
			PopulateEmployeeBereavementLeave(commonEmployee, dataReader);

			// Neonatal care leave is only looked for when the company year is 2025 or later.
			if (commonEmployee.Company.Year >= 2025) {
				PopulateEmployeeNeonataCareLeave(commonEmployee, dataReader);
			}

			// Always returns true, so the row is reported as processed whatever was added.
			return true;
		}

		/// <summary>
		/// PopulateEmployeeLeave
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <param name="dataReader">The data reader.</param>
		/// <param name="leaveType">Type of the leave.</param>
		void PopulateEmployeeLeave(CommonEmployee commonEmployee, OleDbDataReader dataReader, EarnieStatutoryLeaveTypes leaveType)
		{
			// The new leave is appended at Count + 1, after any leaves already on the employee.
			CommonEmployeeStatutoryLeave statLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

			statLeave.StatutoryLeaveType = leaveType.ToCommonStatutoryLeaveType();
			statLeave.LeaveDates.From = dataReader.Read<DateTime>("SMPStartDate", DateTime.MinValue);
			int weeks = dataReader.Read<int>("SMPMaxPeriods", 0);
			// The end date is the start date plus SMPMaxPeriods weeks, worked out by
			// AddWeeksOfAbsence.
			statLeave.LeaveDates.To = statLeave.LeaveDates.From.AddWeeksOfAbsence(weeks);
			// SMPEWC is used as the due date for every type on this path. For adoption types it
			// also becomes the matching date below.
			statLeave.BabyDueDate = dataReader.Read<DateTime>("SMPEWC", DateTime.MinValue);
			statLeave.AverageEarnings = dataReader.Read<decimal>("SMPAveragePay", 0);
			statLeave.Notes = string.Empty;

			if (leaveType == EarnieStatutoryLeaveTypes.Paternity) {
				// For paternity the child's date of birth is the born date. For adoption types the
				// same column fills both the placement date and the expected placement date.
				statLeave.BabyBornDate = dataReader.Read<DateTime>("SPChildsDOB", DateTime.MinValue);
			}

			if (leaveType == EarnieStatutoryLeaveTypes.Adoption || leaveType == EarnieStatutoryLeaveTypes.Paternity_Adoption) {
				statLeave.MatchingDate = dataReader.Read<DateTime>("SMPEWC", DateTime.MinValue);
				statLeave.PlacementDate = dataReader.Read<DateTime>("SPChildsDOB", DateTime.MinValue);
				statLeave.ExpectedPlacementDate = dataReader.Read<DateTime>("SPChildsDOB", DateTime.MinValue);
			}

			// Both leave builders set WeeksInPeriod as the pay frequency.
			statLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;

			// Must run after StatutoryLeaveType is set, because the balance callback picks its
			// column by that type.
			PopulateEmployeeLeaveOpeningBalance(commonEmployee, statLeave);
		}

		/// <summary>
		/// PopulateEmployeeSharedLeave
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <param name="dataReader">The data reader.</param>
		void PopulateEmployeeSharedLeave(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			// Shared parental leave gets no baby or placement dates, and its average earnings are
			// fixed at zero.
			CommonEmployeeStatutoryLeave statLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

			statLeave.StatutoryLeaveType = StatutoryLeaveType.SharedParental;
			DateTime from = dataReader.Read<DateTime>("ShPPStartDate", DateTime.MinValue);
			statLeave.LeaveDates.From = from;
			int weeks = dataReader.Read<int>("ShPPMaxWeeks", 0);
			statLeave.LeaveDates.To = statLeave.LeaveDates.From.AddWeeksOfAbsence(weeks);
			statLeave.AverageEarnings = decimal.Zero;
			statLeave.Notes = string.Empty;
			statLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;

			PopulateEmployeeLeaveOpeningBalance(commonEmployee, statLeave);
		}

		/// <summary>
		/// PopulateEmployeeLeaveOpeningBalance
		/// </summary>
		/// <param name="commonEmployee">The common employee.</param>
		/// <param name="commonEmployeeStatutoryLeave">The common employee statutory leave.</param>
		void PopulateEmployeeLeaveOpeningBalance(CommonEmployee commonEmployee, CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave)
		{
			// Sums each statutory "paid this period" column over the employee's payment rows. A
			// row counts when its payroll date is on or after a non-zero leave start and that
			// leave (start plus its maximum weeks) ends after 5 April of the company year. Either
			// the SMP or the ShPP test can admit a row, and all five columns are summed over the
			// admitted rows. For example, with Year 2024, an SMP start of 2024-01-01 and 39 weeks
			// ends on 2024-09-30, which is after 2024-04-05, so payments from 2024-01-01 on are
			// counted. GROUP BY gives one row, or none if nothing qualifies.
			string query = string.Format(@"SELECT Employees.EmployeeNo,
                              Sum(EmployeePayments.SMPPaidTP) as SMPPaid,
                              Sum(EmployeePayments.SAPPaidTP) as SAPPaid,
                              Sum(EmployeePayments.SPPPaidTP) as SPPPaid,
                              Sum(EmployeePayments.ASPPPaidTP) as ASPPPaid,
                              Sum(EmployeePayments.SPBPPaidTP) as SPBPPaid

                              FROM (Employees INNER JOIN EmployeePayments ON Employees.EmployeeNo = EmployeePayments.EmployeeNo)
                                     INNER JOIN Employees2 ON Employees.EmployeeNo = Employees2.EmployeeNo  
                              WHERE Employees.EmployeeNo = {0} 
                                    AND ((DateAdd('ww', Employees.SMPMaxPeriods, Employees.SMPStartDate) > #{1}-04-05# AND EmployeePayments.PayrollDate >= Employees.SMPStartDate AND Employees.SMPStartDate <> 0 ) 
                                            Or (DateAdd('ww', Employees2.ShppMaxWeeks, Employees2.ShPPStartDate) > #{2}-04-05# AND EmployeePayments.PayrollDate >= Employees2.ShPPStartDate AND Employees2.ShPPStartDate <> 0)) 
                              Group By Employees.EmployeeNo",
						commonEmployee.Id.ToString(), commonEmployee.Company.Year, commonEmployee.Company.Year);

			// PopulateItem passes the aggregate row to the overload below with this leave.
			PopulateItem(commonEmployeeStatutoryLeave, query, PopulateEmployeeLeaveOpeningBalance);
		}

		/// <summary>
		/// PopulateEmployeeLeaveOpeningBalance
		/// </summary>
		/// <param name="commonEmployeeStatutoryLeave">The common employee statutory leave.</param>
		/// <param name="dataReader">The data reader.</param>
		/// <returns></returns>
		bool PopulateEmployeeLeaveOpeningBalance(CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave, OleDbDataReader dataReader)
		{
			// Only the summed column that matches the leave's type is read. Shared parental reads
			// ASPPPaid and bereavement reads SPBPPaid; any other type leaves OpeningBalance
			// unchanged.
			switch (commonEmployeeStatutoryLeave.StatutoryLeaveType) {
				case StatutoryLeaveType.Maternity:
					commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("SMPPaid", decimal.Zero);
					break;
				case StatutoryLeaveType.Adoption:
					commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("SAPPaid", decimal.Zero);
					break;
				case StatutoryLeaveType.Paternity:
				case StatutoryLeaveType.PaternityAdoption:
					commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("SPPPaid", decimal.Zero);
					break;
				case StatutoryLeaveType.SharedParental:
					commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("ASPPPaid", decimal.Zero);
					break;
				case StatutoryLeaveType.Bereavement:
					commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("SPBPPaid", decimal.Zero);
					break;
			}
			// Returns true whether or not a balance was assigned.
			return true;
		}
	}
}
