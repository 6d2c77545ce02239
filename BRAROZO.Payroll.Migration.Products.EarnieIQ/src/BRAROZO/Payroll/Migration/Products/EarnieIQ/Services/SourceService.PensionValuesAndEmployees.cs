/*
 * Reads employee-level payroll data from the source SQL database into the common migration model:
 * auto-enrolment and voluntary pension values, attachment orders, benefits, notes, employees and
 * NI year-to-date totals. Each loader formats the employee or payroll values into a SQL query and
 * hands it to PopulateItem or PopulateItems together with a row handler, which maps reader columns
 * onto the target object. GetEmployees chains three passes with && so a pass returning false skips
 * the rest, and the NI pass relies on the employee pass having already created employees and set
 * their previous-employment gross. The employeeHasOtherExpensesWarning flag is shared between
 * GetEmployeeBenefits, which clears it, and AddWarning, which sets it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;
using static BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions.DataExtensions;
using static BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
	public partial class SourceService
	{
		/// <summary>
		/// Maps one voluntary-contribution row: a CalculationBasis of 2 marks the Standard amount
		/// as a percentage, and any other value marks it as a flat amount.
		/// </summary>
		private bool PopulateEmployeeAVCValue(CommonPensionContributions pensionContribution, SqlDataReader dataReader)
		{
			pensionContribution.AdditionalVoluntaryContributionIsPercentage = dataReader.Read<int>("CalculationBasis") == 2;
			pensionContribution.AdditionalVoluntaryContribution = dataReader.Read<decimal>("Standard");

			return true;
		}

		/// <summary>
		/// Skips the lookup when PensionFundNo is zero or negative. Otherwise it takes the employee
		/// adjustment id from the company's fund with that number and loads that adjustment's
		/// values for this employee.
		/// </summary>
		private void PopulateEmployeeAEPensionValues(CommonEmployee commonEmployee)
		{
			if (commonEmployee.PensionDetails.PensionFundNo > 0)
			{
				var employeeAdjustId = commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo, false, true).EmployeesAdjustmentId;
				var sql = SQLForPensionValues(commonEmployee.Id, employeeAdjustId);
				PopulateItem(commonEmployee.PensionContributions, sql, PopulateEmployeeAEPensionValue);
			}
		}

		/// <summary>
		/// Sets the percentage flag from the adjustment Type, then stores DefaultValue in exactly
		/// one of the percentage or flat fields and zeroes the other. This keeps only one of the
		/// two non-zero, e.g. a percentage-basis row with DefaultValue 5 gives percentage 5 and
		/// flat 0.
		/// </summary>
		private bool PopulateEmployeeAEPensionValue(CommonPensionContributions pensionContribution, SqlDataReader dataReader)
		{
			pensionContribution.EmployeeContributionIsPercentage = IsPercentageBasis((AdjustmentType)dataReader.Read<int>("Type"));

			if (pensionContribution.EmployeeContributionIsPercentage)
			{
				pensionContribution.EmployeeContributionPercentageValue = dataReader.Read<decimal>("DefaultValue");
				pensionContribution.EmployeeContributionFlatValue = decimal.Zero;
			}
			else
			{
				pensionContribution.EmployeeContributionPercentageValue = decimal.Zero;
				pensionContribution.EmployeeContributionFlatValue = dataReader.Read<decimal>("DefaultValue");
			}

			return true;
		}

		/// <summary>
		/// Mirrors PopulateEmployeeAEPensionValues, but uses the fund's EmployersAdjustmentId and
		/// fills the employer side of the same contributions object.
		/// </summary>
		private void PopulateEmployerAEPensionValues(CommonEmployee commonEmployee)
		{
			if (commonEmployee.PensionDetails.PensionFundNo > 0)
			{
				var employerAdjustId = commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo, false, true).EmployersAdjustmentId;
				var sql = SQLForPensionValues(commonEmployee.Id, employerAdjustId);
				PopulateItem(commonEmployee.PensionContributions, sql, PopulateEmployerAEPensionValue);
			}
		}

		/// <summary>
		/// Employer counterpart of PopulateEmployeeAEPensionValue: one of the percentage or flat
		/// employer fields receives DefaultValue and the other is zeroed.
		/// </summary>
		private bool PopulateEmployerAEPensionValue(CommonPensionContributions pensionContribution, SqlDataReader dataReader)
		{
			pensionContribution.EmployerContributionIsPercentage = IsPercentageBasis((AdjustmentType)dataReader.Read<int>("Type"));

			if (pensionContribution.EmployerContributionIsPercentage)
			{
				pensionContribution.EmployerContributionPercentageValue = dataReader.Read<decimal>("DefaultValue");
				pensionContribution.EmployerContributionFlatValue = decimal.Zero;
			}
			else
			{
				pensionContribution.EmployerContributionPercentageValue = decimal.Zero;
				pensionContribution.EmployerContributionFlatValue = dataReader.Read<decimal>("DefaultValue");
			}

			return true;
		}

		/// <summary>
		/// Returns the distinct Type and DefaultValue pairs for one adjustment definition. The
		/// inner joins require both a cumulative row and a standard adjustment row for the same
		/// employee, so an employee lacking either gets no row and the contribution fields are left
		/// untouched.
		/// </summary>
		private string SQLForPensionValues(int employeeId, int adjustmentId)
		{
			return string.Format(@"SELECT		DISTINCT AD.Type, AD.DefaultValue
                            FROM		AdjustmentDefinitions AD
                            INNER JOIN  AdjustmentCumulatives AS AC ON AD.ID = AC.DefinitionID
                            INNER JOIN  StandardAdjustments AS SA ON AD.ID = SA.DefinitionID AND AC.EmployeeID = SA.EmployeeID
                            WHERE		AD.ID = {0}
                            AND			AC.EmployeeID = {1} ", adjustmentId, employeeId);
		}

		/// <summary>
		/// The inner query numbers each adjustment definition's rows by period, newest first, and
		/// the outer filter keeps RowNumber 1. This yields the latest cumulative row per attachment
		/// definition for the employee, restricted to the categories listed by
		/// AttachmentOrderCategories.
		/// </summary>
		public bool GetEmployeeAttachments(CommonEmployee commonEmployee)
		{
			var sql = string.Format(
				@"SELECT  *
				            FROM    (
						            SELECT	    AD.Description,
									            AD.Category,
									            AC.ToDateAmount,
									            AC.CarryOverAmount,
									            AC.OutstandingAmount,
									            SA.Commenced,
									            SA.ReferenceNo,
									            SA.StandardAmount,
									            ROW_NUMBER() OVER (PARTITION BY AD.ID ORDER BY AC.Period DESC) AS RowNumber
						            FROM        AdjustmentCumulatives AS AC
						            INNER JOIN  AdjustmentDefinitions AS AD ON AD.ID = AC.DefinitionID
						            INNER JOIN  StandardAdjustments AS SA ON AD.ID = SA.DefinitionID AND AC.EmployeeID = SA.EmployeeID
						            WHERE       AC.EmployeeID = {0}
						            AND         AD.Category IN {1}
						            ) AS Subquery
				            WHERE   RowNumber = 1", commonEmployee.Id, AttachmentOrderCategories());
						
			return PopulateItems(commonEmployee, sql, PopulateEmployeeAttachment);
		}

		/// <summary>
		/// Creates an attachment only when the outstanding amount is non-zero, or when the category
		/// is one of the four child-support or court-order kinds and the standard amount is
		/// non-zero. For example, outstanding 0 with category CSA and StandardAmount 50 is kept,
		/// while outstanding 0 with any other category is skipped. It returns true in both cases,
		/// so skipped rows do not stop the load.
		/// </summary>
		private bool PopulateEmployeeAttachment(CommonEmployee commonEmployee, SqlDataReader dataReader)
		{
			var outstandingAmount = dataReader.Read<decimal>("OutstandingAmount");

			var category = (AttachmentOrderType)dataReader.Read<int>("Category");
			var validCategory = category == AttachmentOrderType.CSA ||
								category == AttachmentOrderType.CSA2012 ||
								category == AttachmentOrderType.PriorityOrder ||
								category == AttachmentOrderType.OtherCourtOrder;

			if ((outstandingAmount != decimal.Zero) || 
				(validCategory && 
					(dataReader.Read<decimal>("StandardAmount") != decimal.Zero)))
			{
				// Keys each new attachment by Count + 1, so the attachments are numbered in the
				// order their rows are read.
				var commonEmployeeAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);

				commonEmployeeAttachment.Description = dataReader.Read<string>("Description");
				commonEmployeeAttachment.Type = category.ToAttachmentOrderType();
				commonEmployeeAttachment.Deduction = dataReader.Read<decimal>("StandardAmount");
				commonEmployeeAttachment.Shortfall = dataReader.Read<decimal>("CarryOverAmount");

				// Must follow the Type assignment, because the paid and to-pay values are chosen
				// by the converted type.
				SetPreviouslyAndToPayValues(commonEmployeeAttachment, dataReader);

				commonEmployeeAttachment.IssueDate = dataReader.Read<DateTime>("Commenced");
				commonEmployeeAttachment.ApplyFrom = dataReader.Read<DateTime>("Commenced");
				commonEmployeeAttachment.Reference = dataReader.Read<string>("ReferenceNo");
				commonEmployeeAttachment.ChargeAdminFee = false;
				commonEmployeeAttachment.Notes = dataReader.Read<string>("Description");
				// Relies on Type already being set: Dea and AeoNp orders are paid by cheque and
				// every other type by BACS.
				commonEmployeeAttachment.DeductionPaymentMethod = (commonEmployeeAttachment.Type == CommonAPI.AttachmentOrderType.Dea || commonEmployeeAttachment.Type == CommonAPI.AttachmentOrderType.AeoNp) ? AttachmentPaymentMethod.Cheque : AttachmentPaymentMethod.Bacs;

				PopulateProtectedEarningsIsPercentageAndAmount(commonEmployeeAttachment);
			}

			return true;
		}

		/// <summary>
		/// The four listed types get zero for both amounts. Every other type sums the paid-to-date
		/// and carried-over amounts, then adds the outstanding amount for the total. For example,
		/// ToDate 200, CarryOver 30 and Outstanding 70 give previously paid 230 and total 300.
		/// </summary>
		private void SetPreviouslyAndToPayValues(CommonEmployeeAttachment commonEmployeeAttachment, SqlDataReader dataReader)
		{
			switch (commonEmployeeAttachment.Type)
			{
				case CommonAPI.AttachmentOrderType.Aeo:
				case CommonAPI.AttachmentOrderType.ECStudentLoan:
				case CommonAPI.AttachmentOrderType.Csa2012:
				case CommonAPI.AttachmentOrderType.InlandRevenueGeneric:
					commonEmployeeAttachment.AmountPreviouslyPaid = decimal.Zero;
					commonEmployeeAttachment.TotalAmountToPay = decimal.Zero;
					break;
				default:
					commonEmployeeAttachment.AmountPreviouslyPaid = dataReader.Read<decimal>("ToDateAmount") + dataReader.Read<decimal>("CarryOverAmount");
					commonEmployeeAttachment.TotalAmountToPay = commonEmployeeAttachment.AmountPreviouslyPaid + dataReader.Read<decimal>("OutstandingAmount");
					break;
			}
		}

		/// <summary>
		/// Gives the five listed order types protected earnings of 60 as a percentage. Other types
		/// keep whatever protected-earnings values they already had.
		/// </summary>
		private void PopulateProtectedEarningsIsPercentageAndAmount(CommonEmployeeAttachment commonEmployeeAttachment)
		{
			switch (commonEmployeeAttachment.Type)
			{
				case CommonAPI.AttachmentOrderType.Csa2012:
				case CommonAPI.AttachmentOrderType.Csa:
				case CommonAPI.AttachmentOrderType.Dea:
				case CommonAPI.AttachmentOrderType.AeoNp:
				case CommonAPI.AttachmentOrderType.Ea:
					commonEmployeeAttachment.ProtectedEarnings = 60;
					commonEmployeeAttachment.ProtectedEarningsIsPercentage = true;
					break;
			}
		}

		/// <summary>
		/// Clears the warning flag so that at most one Other Expenses warning is added per call.
		/// The query keeps benefit-in-kind, non-car adjustments in the listed categories that have
		/// a non-zero standard amount. It left-joins the cumulative row with the highest PaymentID,
		/// so a benefit with no payments still returns a row.
		/// </summary>
		public bool GetEmployeeBenefits(CommonEmployee commonEmployee)
		{
			employeeHasOtherExpensesWarning = false;

			var sql = string.Format(
				@"SELECT
	                    AdjustmentDefinitions.Description
	                    , StandardAdjustments.StandardAmount
	                    , AdjustmentCumulatives.ToDateAmount
                    FROM StandardAdjustments
                    LEFT JOIN AdjustmentDefinitions ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID
                    LEFT JOIN
	                    (SELECT EmployeeID, DefinitionID, MAX(PaymentID) AS LatestPaymentID FROM AdjustmentCumulatives
		                    WHERE PaymentID IS NOT NULL
		                    GROUP BY EmployeeID, DefinitionID
	                    ) AS LatestCumulative
                    LEFT JOIN AdjustmentCumulatives 
	                    ON AdjustmentCumulatives.PaymentID = LatestCumulative.LatestPaymentID 
	                    AND AdjustmentCumulatives.EmployeeID = LatestCumulative.EmployeeID
	                    AND AdjustmentCumulatives.DefinitionID = LatestCumulative.DefinitionID
	                    ON LatestCumulative.EmployeeID = StandardAdjustments.EmployeeID AND LatestCumulative.DefinitionID = StandardAdjustments.DefinitionID
                    WHERE IsBenefitInKind = 1 AND IsCarBenefit = 0 AND Category IN (13, 14) AND ISNULL(StandardAdjustments.StandardAmount, 0) <> 0
	                    AND	StandardAdjustments.EmployeeID = {0}", commonEmployee.Id);
						
			return PopulateItems(commonEmployee, sql, PopulateEmployeeBenefit);
		}

		/// <summary>
		/// The standard amount is taken per pay period and annualised by the payroll frequency. For
		/// example, 25 with a frequency whose ToTimesPaidInYear gives 12 becomes 300. The latest
		/// cumulative to-date amount becomes the opening balance.
		/// </summary>
		private bool PopulateEmployeeBenefit(CommonEmployee commonEmployee, SqlDataReader dataReader)
		{
			var commonEmployeeBenefit = commonEmployee.Benefits.Item(commonEmployee.Benefits.Count + 1, true, true);

			commonEmployeeBenefit.Description = dataReader.Read<string>("Description");
			// Casts the employee's Payroll to CommonPayroll to reach its Frequency; the tax year
			// below comes from Parent cast the same way.
			commonEmployeeBenefit.Value = dataReader.Read<decimal>("StandardAmount") * ((CommonPayroll)commonEmployee.Payroll).Frequency.ToTimesPaidInYear();
			commonEmployeeBenefit.P11dCategory = P11dCategory.OtherExpenses;
			commonEmployeeBenefit.TaxYear = ((CommonPayroll)commonEmployee.Parent).Year;
			commonEmployeeBenefit.OpeningBalance = dataReader.Read<decimal>("ToDateAmount");

			AddWarning(commonEmployee);

			return true;
		}

		/// <summary>
		/// Adds the warning only for the first benefit since the flag was last cleared, so an
		/// employee with several Other Expenses benefits gets a single message.
		/// </summary>
		private void AddWarning(CommonEmployee commonEmployee)
		{
			if (!employeeHasOtherExpensesWarning)
			{
				commonEmployee.WarningsToAdd.Add(
				new CommonMessage()
				{
					Message = ("Employee [" + commonEmployee.Code + "] one or more Other Expenses benefits have been added. Manual changes are required in [NextGenName] due to how Benefits are managed. Please see upgrade guide for more information.").ReplaceProductNames(),
					Level = APIAuditLevel.Warning,
					HelpCentreCategory = HelpCentreCategory.Benefits
				});

				employeeHasOtherExpensesWarning = true;
			}
		}

		public bool GetEmployeeNotes(CommonEmployee commonEmployee)
		{
			//EntryTypeID is explicitly for the ESC module. We are using employee notes to retain as much data as possible
			var sql = string.Format(
				@"SELECT
                            EmployeeID, Notes, StartDate
                            FROM DiaryEntries
                            WHERE EntryTypeID = 9
                            AND EmployeeID = {0}",commonEmployee.Id);
			// Each returned diary entry becomes one employee note, dated by its StartDate.
			return PopulateItems(commonEmployee, sql, PopulateEmployeeNotes);
		}

		private bool PopulateEmployeeNotes(CommonEmployee commonEmployee, SqlDataReader dataReader)
		{
			commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote()
			{
				NoteDate = dataReader.Read<DateTime>("StartDate"),
				NoteText = dataReader.Read<string>("Notes"),
			});

			return true;
		}

		/// <summary>
		/// A payroll not configured in the source counts as success with nothing loaded. Otherwise
		/// the passes run in a fixed order, because the NI pass looks up employees the first pass
		/// created.
		/// </summary>
		public bool GetEmployees(CommonPayroll commonPayroll)
		{
			if (!commonPayroll.IsConfiguredInSource)
			{
				return true;
			}

			return  PopulateEmployee(commonPayroll) && 
					PopulateNIYearToDates(commonPayroll) && 
					PopulateEmployeeAEDetails(commonPayroll);
		}

		private bool PopulateEmployee(CommonPayroll commonPayroll)
		{
			// Appends a filter on the payroll's Frequency as text, so only employees on this
			// payroll's pay frequency are read.
			var sql = GetEmployeesSql(commonPayroll.Company) + " WHERE PayFrequency = '" + commonPayroll.Frequency + "'";
						
			return PopulateItems(commonPayroll, sql, PopulateEmployee);
		}

		private bool PopulateEmployee(CommonPayroll commonPayroll, SqlDataReader dataReader)
		{
			// Fetches or creates the employee keyed by the source ID column; the NI pass later
			// matches on this Id. The populators below all read from the same current row.
			var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("ID"), true, true);

			PopulateEmployeeBasicDetails(commonEmployee, dataReader);
			PopulateEmployeeEmploymentDetails(commonPayroll.Company, commonEmployee, dataReader);
			PopulateEmployeePensionPayrollDetails(commonEmployee, dataReader);
			
			commonEmployee.BankAccount = EmployeeBankAccount(commonPayroll.Company.Banks, dataReader);
			
			PopulateEmployeeHolidaySetup(commonEmployee, dataReader);
			// Sets PreviousEmploymentGrossTaxable, which PopulateNIYearToDates later subtracts
			// from each letter's gross NIable, so this pass must complete first.
			PopulateEmployeePreviousEmployment(commonEmployee, dataReader);
			PopulateEmployeeYearToDates(commonEmployee.YearToDateValues, dataReader);
			PopulateEmployeeEvcDetails(commonEmployee.EVCSettings, dataReader);
			PopulateEmployeePayOptions(commonEmployee, dataReader);
			PopulateEmployeeTaxDetails(commonEmployee, dataReader);

			return true;
		}

		private bool PopulateNIYearToDates(CommonPayroll commonPayroll)
		{
			// Period is compared against Year * 1000, e.g. year 2023 gives 2023000, so only that
			// year's periods and later count. The subquery takes each employee's latest period
			// with non-zero gross NIable per table letter and joins back to fetch that period's
			// cumulative figures, giving one row per employee and letter.
			var sql = string.Format(
				@"SELECT Employees.ID, Employees.PayFrequency, MaxPeriodNo, EmployeeMaxPeriods.TableLetter
                            , GrossNIableYTD, Earnings1a, Earnings1b, Earnings1c, EesYTD, ErsYTD
                            FROM (	SELECT EmployeeID, MAX(Period) AS MaxPeriodNo, TableLetter FROM NICumulatedEarnings 
		                            WHERE Period >= ({0} * 1000) AND GrossNIAble <> 0 
		                            GROUP BY EmployeeID, TableLetter) AS EmployeeMaxPeriods
                            LEFT JOIN Employees ON Employees.ID = EmployeeMaxPeriods.EmployeeID
                            LEFT JOIN NICumulatedEarnings ON NICumulatedEarnings.EmployeeID = EmployeeMaxPeriods.EmployeeID 
                            AND NICumulatedEarnings.Period = EmployeeMaxPeriods.MaxPeriodNo
                            AND NICumulatedEarnings.TableLetter = EmployeeMaxPeriods.TableLetter
                            WHERE Employees.PayFrequency = '{1}'
                            ORDER BY MaxPeriodNo",
				commonPayroll.Year,
				commonPayroll.Frequency);

			return PopulateItems(commonPayroll, sql, PopulateNIYearToDates);
		}

		/// <summary>
		/// Adds one NI letter total per row, creating the year-to-date object and its list if they
		/// are missing. LetterNo counts up from 1 per employee in MaxPeriodNo order.
		/// </summary>
		private bool PopulateNIYearToDates(CommonPayroll commonPayroll, SqlDataReader dataReader)
		{
			var commonEmployee = commonPayroll.Employees.FirstOrDefault(e => e.Id == dataReader.Read<int>("ID"));

			if (commonEmployee.YearToDateValues == null)
			{
				commonEmployee.YearToDateValues = new CommonEmployeeYearToDateValues(commonEmployee);
			}

			if (commonEmployee.YearToDateValues.NILetterYTDTotals == null)
			{
				commonEmployee.YearToDateValues.NILetterYTDTotals = new List<CommonNILetterYTDTotals>();
			}

			var commonNILetterYTDTotals = new CommonNILetterYTDTotals()
			{
				LetterNo = commonEmployee.YearToDateValues.NILetterYTDTotals.Count + 1,
				NILetter = dataReader.Read<string>("TableLetter").Trim(),
				NIEarnings1A = dataReader.Read<decimal>("Earnings1a"),
				NIEarnings1B = dataReader.Read<decimal>("Earnings1b"),
				NIEarnings1C = dataReader.Read<decimal>("Earnings1c"),
				GrossNIable = dataReader.Read<decimal>("GrossNIableYTD") - commonEmployee.PreviousEmploymentGrossTaxable,
				NIEE = dataReader.Read<decimal>("EesYTD"),
				NIER = dataReader.Read<decimal>("ErsYTD"),
			};
			
			commonEmployee.YearToDateValues.NILetterYTDTotals.Add(commonNILetterYTDTotals);

			return true;
		}
		
		/// <summary>
		/// Reads both previous-employment amounts from the employee row; the gross is used later by
		/// the NI year-to-date pass.
		/// </summary>
		private void PopulateEmployeePreviousEmployment(CommonEmployee commonEmployee, SqlDataReader dataReader)
		{
			commonEmployee.PreviousEmploymentGrossTaxable = dataReader.Read<decimal>("PreviousGrossPay");
			commonEmployee.PreviousEmploymentTaxPaid = dataReader.Read<decimal>("PreviousTaxPaid");
		}
	}
}
