/*
 * Copies one source employee row from an OleDbDataReader into a CommonEmployee and its child
 * objects, reading each named column through the Read<T> extension. Each method reads the reader's
 * current row and writes onto objects the caller supplies, so the reader must already be
 * positioned on the employee's row. PopulateEmployeeBasicDetails and
 * PopulateEmployeeThisEmployment fan out to smaller readers. Those two must run in that order,
 * because PopulateEmployeeNIDetails overwrites NILetter, which the pension step may have forced.
 * Several values use IsAccess97MinDate to treat a sentinel date as "not set".
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
using System;
using System.Data.OleDb;
using System.Linq;
using static BRAROZO.Payroll.Migration.Products.Earnie.Services.CompanyTablesService;
using static BRAROZO.Payroll.Migration.CommonAPI.CommonUtils;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
	public partial class SourceService
	{
		#region CIS

		private void PopulateEmployeeCISDetails(CommonCompany commonCompany, CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			// For non-CIS companies the method returns at once and leaves whatever CISDetails
			// already held.
			if (!commonCompany.IsCISCompany) return;

			// A new object replaces any earlier CISDetails. CompanyUtr uses PartnershipUTR when
			// BusinessType is "P" and UniqueTaxRef otherwise. VatRate is 0.2 when VATNo is
			// non-blank and 0 when blank. VerifiedDate becomes null for the sentinel date.
			// ManuallyEntered is true if EmploymentStatus is above 1 or VerificationNo is filled.
			// For example, status 1 with a blank verification number gives false.
			commonEmployee.CISDetails = new CommonEmployeeCISDetails
			{
				IsSubcontrator = true,
				SubcontractorType = dataReader.Read<string>("BusinessType"),
				Utr = dataReader.Read<string>("UniqueTaxRef"),
				CompanyUtr = dataReader.Read<string>("BusinessType") == "P" ? dataReader.Read<string>("PartnershipUTR") : dataReader.Read<string>("UniqueTaxRef"),
				TradingName = dataReader.Read<string>("CISName"),
				CompanyNumber = dataReader.Read<string>("CompanyRegNo"),
				Number = dataReader.Read<string>("VerificationNo"),
				VerifiedDate = !dataReader.Read<DateTime>("VerifiedDate").IsAccess97MinDate() ? dataReader.Read<DateTime>("VerifiedDate") : (DateTime?)null,
				VatRegistered = !dataReader.Read<string>("VATNo").IsBlank(),
				VatNumber = dataReader.Read<string>("VATNo"),
				VatRate = dataReader.Read<string>("VATNo").IsBlank() ? 0.0m : 0.2m,
				TaxStatus = dataReader.Read<int>("EmploymentStatus").ToCISTaxStatus(),
				ManuallyEntered = dataReader.Read<int>("EmploymentStatus") > 1 || !dataReader.Read<string>("VerificationNo").IsBlank()
			};
		}

		#endregion

		#region Directorship

		/// <summary>
		/// IsDirector and IsAlternativeDirector are read independently of each other.
		/// DirectorStartDate is only assigned for current directors; for anyone else it keeps its
		/// previous value.
		/// </summary>
		private void PopulateEmployeeDirectorship(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.IsDirector = dataReader.Read<bool>("CurrentDirector");
			commonEmployee.IsAlternativeDirector = dataReader.Read<bool>("DirNormalNI");

			if (commonEmployee.IsDirector)
			{
				int startPeriod = dataReader.Read<int>("DirectorSince");

				// For a period value below 1000, such as 250, the start date falls back to 6 April
				// of commonEmployee.Company.Year instead of being converted from the period.
				if (IsDoubtfulStartPeriod(startPeriod))
				{
					commonEmployee.DirectorStartDate = new DateTime(commonEmployee.Company.Year, 4, 6);
				}
				else
				{
					commonEmployee.DirectorStartDate = TaxWeekStartDateFromPeriod(startPeriod);
				}
			}
		}

		private bool IsDoubtfulStartPeriod(int startPeriod) => startPeriod < 1000;

		#endregion

		#region This employment

		private void PopulateEmployeeThisEmployment(CommonCompany commonCompany, CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.JobTitle = dataReader.Read<string>("P45JobTitle");
			// Only the code "H" marks the employee as on hold; any other frequency value gives
			// false.
			commonEmployee.OnHold = dataReader.Read<string>("CurrentPayFrequency") == "H";

			// Department lookup runs before the pension step; neither depends on the other's
			// output.
			PopulateEmployeeDepartment(commonCompany, commonEmployee, dataReader);
			PopulateEmployeePensionPayrollDetails(commonEmployee, dataReader);
		}

		private void PopulateEmployeeDepartment(CommonCompany commonCompany, CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			int departmentID = dataReader.Read<int>("DepartmentNo");

			// commonCompany.Departments must already be loaded. If no Id matches, Department
			// becomes null; with duplicate Ids the first match wins.
			commonEmployee.Department = commonCompany.Departments.FirstOrDefault(x => x.Id == departmentID);
		}

		private void PopulateEmployeePensionPayrollDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			bool recentlyBereaved = dataReader.Read<bool>("P46PenRecentlyBereaved");
			decimal penAnnualPension = dataReader.Read<decimal>("P46PenAnnualPension");
			bool occPension = dataReader.Read<bool>("OccupationalPension");

			// The pensioner block is touched only when at least one of the three values is set.
			// When none is set, PensionerPayroll is left exactly as it was, including null.
			if (recentlyBereaved || penAnnualPension != 0 || occPension)
			{
				// An existing PensionerPayroll is reused rather than replaced, so
				// ForceChangeNILetterToNoNI below can rely on it being non-null.
				commonEmployee.PensionerPayroll ??= new CommonEmployeePensionerPayroll();
				commonEmployee.PensionerPayroll.Bereaved = recentlyBereaved;
				commonEmployee.PensionerPayroll.Amount = penAnnualPension;
				commonEmployee.PensionerPayroll.InReceiptOfPension = occPension;

				if (occPension)
				{
					// This compares against the NILetter already set by PopulateEmployeeNIDetails.
					// If the NI step ran afterwards, it would overwrite the forced letter.
					ForceChangeNILetterToNoNI(commonEmployee);
				}
			}
		}

		/// <summary>
		/// Requires PensionerPayroll to be non-null. The only shown caller guarantees that through
		/// the ??= above.
		/// </summary>
		private void ForceChangeNILetterToNoNI(CommonEmployee commonEmployee)
		{
			// ForcedNILetterChangeToX is set only when the letter actually changes. An employee
			// already on a no-NI letter keeps the flag's previous value.
			if (!commonEmployee.NILetter.IsNoNISufferedLetter())
			{
				commonEmployee.NILetter = NoNISufferedLetter;
				commonEmployee.PensionerPayroll.ForcedNILetterChangeToX = true;
			}
		}

		#endregion

		private void PopulateEmployeeForeignDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.OverseasSecondmentStatus = OverseasStatusFromEarnie(dataReader.Read<string>("P46ExPatSection"));
			commonEmployee.EEACitizen = dataReader.Read<bool>("EEACitizen");
			commonEmployee.EPM6Scheme = dataReader.Read<bool>("EPM6ModScheme");
			// IsEmployeeSeconded reads its own columns from the same current row.
			commonEmployee.Seconded = IsEmployeeSeconded(dataReader);
		}

		private void PopulateEmployeeStarterDeclaration(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.StarterDeclaration = StarterDeclarationFromEmployee(dataReader.Read<string>("P46Section"));
		}

		/// <summary>
		/// The passed workingPattern must be non-null. Each day flag comes from parsing the single
		/// SSPQualifyingPattern string in EarnieWorkingDays.
		/// </summary>
		private void PopulateEmployeeWorkingPattern(CommonEmployeeWorkingPattern workingPattern, OleDbDataReader dataReader)
		{
			var earnieWorkingDays = new EarnieWorkingDays(dataReader.Read<string>("SSPQualifyingPattern"));

			workingPattern.Monday = earnieWorkingDays.Monday;
			workingPattern.Tuesday = earnieWorkingDays.Tuesday;
			workingPattern.Wednesday = earnieWorkingDays.Wednesday;
			workingPattern.Thursday = earnieWorkingDays.Thursday;
			workingPattern.Friday = earnieWorkingDays.Friday;
			workingPattern.Saturday = earnieWorkingDays.Saturday;
			workingPattern.Sunday = earnieWorkingDays.Sunday;
		}

		/// <summary>
		/// commonEmployee.Address and EmploymentDates are filled in place, so both must already
		/// exist. Tax and NI details are read after personal details.
		/// </summary>
		private void PopulateEmployeeBasicDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			PopulateEmployeeName(commonEmployee, dataReader);
			PopulateEmployeeAddress(commonEmployee.Address, dataReader);
			PopulateEmployeeOtherContactDetails(commonEmployee, dataReader);
			PopulateEmployeeOtherPersonalDetails(commonEmployee, dataReader);
			PopulateEmployeeTaxNIDetails(commonEmployee, dataReader);
			PopulateEmployeeEmploymentDates(commonEmployee.EmploymentDates, dataReader);
		}

		private void PopulateEmployeePayOptions(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.PeriodSalary = dataReader.Read<decimal>("CurrentSalary");

			commonEmployee.OffPayrollWorker = dataReader.Read<bool>("OffPayrollWorker");

			// The student loan is enabled only when the plan type is positive and the end date is
			// either the sentinel or today or later. The check uses DateTime.Today, so the result
			// depends on the run date. For example, plan 2 ending yesterday stays disabled. When
			// the check fails, StudentLoan keeps its prior state.
			if (dataReader.Read<int>("StudentLoanPlanType") > 0)
			{
				if (dataReader.Read<DateTime>("StudentLoanEndDate").IsAccess97MinDate() ||
					dataReader.Read<DateTime>("StudentLoanEndDate") >= DateTime.Today)
				{
					commonEmployee.StudentLoan.Enabled = true;
					commonEmployee.StudentLoan.PlanType = dataReader.Read<int>("StudentLoanPlanType");
				}
			}
			// Unlike the student loan, the postgraduate loan flag is always overwritten from the
			// column.
			commonEmployee.PostgraduateLoan.Enabled = dataReader.Read<bool>("PGLEngaged");

			commonEmployee.PaymentMethod = dataReader.Read<int>("CurrentPayMethod").ToCommomPaymentMethod();

			commonEmployee.HoursNormallyWorked = dataReader.Read<decimal>("WeeklyContractedHours").ToHoursNormallyWorked();

			commonEmployee.IrregularPayment = dataReader.Read<bool>("IrregularPayments");
		}

		private void PopulateEmployeeName(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.Title = dataReader.Read<string>("Title");
			commonEmployee.Forename = dataReader.Read<string>("Forename1");
			commonEmployee.Middlenames = dataReader.Read<string>("Forename2");
			commonEmployee.Surname = dataReader.Read<string>("Surname");
		}

		private void PopulateEmployeeAddress(CommonAddress commonAddress, OleDbDataReader dataReader)
		{
			commonAddress.Line1 = dataReader.Read<string>("Address1");
			commonAddress.Line2 = dataReader.Read<string>("Address2");
			commonAddress.Line3 = dataReader.Read<string>("Address3");
			commonAddress.Line4 = dataReader.Read<string>("Address4");
			// Line5 is always blank, and the fifth source address column is treated as the
			// postcode.
			commonAddress.Line5 = "";
			commonAddress.Postcode = dataReader.Read<string>("Address5");
			commonAddress.Country = dataReader.Read<string>("Country");
		}

		private void PopulateEmployeeOtherContactDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.Email = dataReader.Read<string>("EmailAddress");
			commonEmployee.Telephone = dataReader.Read<string>("PhoneNo");
		}

		#region Tax NI

		private void PopulateEmployeeTaxNIDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			PopulateEmployeeTaxDetails(commonEmployee, dataReader);
			PopulateEmployeeNIDetails(commonEmployee, dataReader);
		}

		private void PopulateEmployeeTaxDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.TaxCode = dataReader.Read<string>("CurrentTaxCode");
			commonEmployee.IsWeek1Month1 = dataReader.Read<bool>("Week1");
		}

		private void PopulateEmployeeNIDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.NINo = dataReader.Read<string>("NINo");
			// When CurrentNIRate is a no-employer-NI letter, NILetter becomes DefaultNILetter and
			// ErsNINotPayable is true. Any other letter is copied unchanged and the flag is false.
			commonEmployee.NILetter = dataReader.Read<string>("CurrentNIRate").IsNoERsNISufferedLetter() ? DefaultNILetter : dataReader.Read<string>("CurrentNIRate");
			commonEmployee.ErsNINotPayable = dataReader.Read<string>("CurrentNIRate").IsNoERsNISufferedLetter();

			// The year gates are cumulative. A 2025 payroll runs all three extra readers, 2023
			// runs only the first, and 2021 runs none, leaving those fields untouched.
			if (commonEmployee.Payroll.Company.Year >= 2022)
			{
				PopulateEmployeeNIDetailsFor2022Onwards(commonEmployee, dataReader);
			}

			if (commonEmployee.Payroll.Company.Year >= 2024)
			{
				PopulateEmployeeNIDetailsFor2024Onwards(commonEmployee, dataReader);
			}

			if (commonEmployee.Payroll.Company.Year >= 2025)
			{
				PopulateEmployeeNIDetailsFor2025Onwards(commonEmployee, dataReader);
			}
		}

		private void PopulateEmployeeNIDetailsFor2022Onwards(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.FirstCivilianEmploymentDate = dataReader.Read<DateTime>("VeteranDate");
			// IsVeteran is derived from the NILetter just set above, not read from a column.
			commonEmployee.IsVeteran = commonEmployee.NILetter.IsVeteranNILetter();
			commonEmployee.IsWorkingInFreeport = dataReader.Read<bool>("WorkingInFreeport");
		}

		private void PopulateEmployeeNIDetailsFor2024Onwards(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.IsWorkingInInvestmentZone = dataReader.Read<bool>("WorkingInInvestmentZone");
		}

		private void PopulateEmployeeNIDetailsFor2025Onwards(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			commonEmployee.WorkplacePostcode = dataReader.Read<string>("WorkplacePostcode");
		}

		#endregion

		#region Other details

		private void PopulateEmployeeOtherPersonalDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			// Only EmploymentStatus 6 marks the employee as deceased.
			commonEmployee.Deceased = dataReader.Read<int>("EmploymentStatus") == 6;
			commonEmployee.BirthDate = dataReader.Read<DateTime>("DOB");
			commonEmployee.IsMale = dataReader.Read<bool>("Male");
			commonEmployee.MaritalStatus = MaritalStatusFromEmployee(dataReader.Read<string>("MaritalStatus"));
			commonEmployee.PassportNo = dataReader.Read<string>("PassportNo");

			// An employee counts as an apprentice when a real start date exists and the end date
			// is still the sentinel. A filled end date gives false.
			commonEmployee.Apprentice = !dataReader.Read<DateTime>("ApprenticeshipStart").IsAccess97MinDate() &&
				dataReader.Read<DateTime>("ApprenticeshipEnd").IsAccess97MinDate();
		}

		#endregion

		private void PopulateEmployeeHolidaySetup(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			// When HolidayAllowance is zero, both HolidayAllowance and HolidayLeft fall back to
			// the company default. For example, 0 allowance with 3 left gives the default for
			// both, while 25 with 10 left gives 25 and 10. HolidayRate feeds both the in-lieu rate
			// and the contractual rate.
			commonEmployee.EmployeeHolidaySettings = new CommonEmployeeHolidaySettings
			{
				HolidayAllowance = dataReader.Read<decimal>("HolidayAllowance") != 0.00M ? dataReader.Read<decimal>("HolidayAllowance") : commonEmployee.Payroll.Company.DefaultHolidayAllowance,
				HolidayLeft = dataReader.Read<decimal>("HolidayAllowance") != 0.00M ? dataReader.Read<decimal>("HolidayLeft") : commonEmployee.Payroll.Company.DefaultHolidayAllowance,
				HolidayPeriod = dataReader.Read<string>("HolidayPeriod").ToCommonHolidayPeriodType(),
				AccruedPaymentAdjustment = dataReader.Read<decimal>("HolidayAccrued"),
				AccruePaymentInLieuRate = dataReader.Read<decimal>("HolidayRate"),
				HolidayContractualRate = dataReader.Read<decimal>("HolidayRate"),
				HolidayEnhancedRate = dataReader.Read<decimal>("HolidayEnhancedRate")
			};

			// This is assigned after construction because the adjustment needs the HolidayPeriod
			// already converted above.
			commonEmployee.EmployeeHolidaySettings.HolidayDaysRepresentedByDiaryEntry = dataReader.Read<decimal>("HolidayDiaryValue").ToAdjustedDiaryEntryDaysForPeriod(commonEmployee.EmployeeHolidaySettings.HolidayPeriod);
		}

		/// <summary>
		/// The dates are copied without a sentinel check, so an unset source date arrives as the
		/// Access 97 minimum date.
		/// </summary>
		private void PopulateEmployeeEmploymentDates(CommonDateRange dateRange, OleDbDataReader dataReader)
		{
			dateRange.From = dataReader.Read<DateTime>("StartDate");
			dateRange.To = dataReader.Read<DateTime>("FinishDate");
		}
	}
}
