/*
 * Copies company opening balances, departments, non-statutory leave and auto-enrolment pension
 * data from the source SQL database into the common payroll model. Most readers build a SQL string
 * and pass it to PopulateItems along with a row callback that writes into the common object; the
 * pension contribution readers instead query the shared _connection directly. The auto-enrolment
 * path runs the per-employee detail query before the contribution pass, which relies on
 * PensionFundNo being set first. Within that pass, the net/not-net split reads the year-to-date
 * totals from the two earlier steps, and the NI saving flag is overwritten by later steps.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;


namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
    public partial class SourceService
    {
        #region Company - Open balance
        //---------------------------------------------------------------------	
        private bool PopulateCompanyOpeningBalances(CommonCompany commonCompany)
        {
            // Maps each numeric EPS amount Type to the name the row callback switches on and sums
            // Value per Type, so each mapped name comes back in at most one row. Types not listed,
            // and detail rows with no joined amounts, give a NULL BalanceType.
            var sql = string.Format(
                $@"SELECT
	                        (CASE
		                       	WHEN Type = 1 THEN 'SMPRecovered'
		                        WHEN Type = 2 THEN 'SMPCompensation'
		                        WHEN Type = 3 THEN 'SAPRecovered'
		                        WHEN Type = 4 THEN 'SAPCompensation'		
		                        WHEN Type = 5 THEN 'ShPPRecovered'
		                        WHEN Type = 6 THEN 'ShPPCompensation'
		                        WHEN Type = 7 THEN 'SPPRecovered'
		                        WHEN Type = 8 THEN 'SPPCompensation'		
		                        WHEN Type = 11 THEN 'CISDeductions'		
		                        WHEN Type = 13 THEN 'AppLevy'
		                        WHEN Type = 16 THEN 'SPBPRecovered'
		                        WHEN Type = 17 THEN 'SPBPCompensation'
		                        WHEN Type = 18 THEN 'SNCPRecovered'
		                        WHEN Type = 19 THEN 'SNCPCompensation'
	                        END) AS BalanceType
	                        , SUM(Value) AS Value
                        FROM EPSDetails	
                        LEFT JOIN EPSAmounts
	                        ON EPSAmounts.EPSID = EPSDetails.ID
                        WHERE EPSDetails.TaxYear = {commonCompany.Year}
                        GROUP BY Type");
            // The && short-circuits, so the employment allowance is only read when the EPS
            // balances step reports success.
            return PopulateItems(commonCompany, sql,
                       PopulateCompanyOpeningBalances) &&
                   PopulateEmploymentAllowance(commonCompany);
        }

        //---------------------------------------------------------------------	
        private bool PopulateCompanyOpeningBalances(CommonCompany commonCompany, SqlDataReader dataReader)
        {
            // A NULL or unmapped BalanceType matches no case and the row is skipped. True is still
            // returned, so one skipped row does not stop the rest. Because the query groups by
            // Type, each property below is assigned at most once per run.
            var balanceType = dataReader.Read<string>("BalanceType", null);
            switch (balanceType)
            {
                case "SMPRecovered":
                    // Value is a SUM over a LEFT JOIN, so it can be NULL; 0m is passed as the
                    // default for that case in every branch.
                    commonCompany.OpeningBalances.SmpRecovered = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SMPCompensation":
                    commonCompany.OpeningBalances.SmpCompensation = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SAPRecovered":
                    commonCompany.OpeningBalances.SapRecovered = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SAPCompensation":
                    commonCompany.OpeningBalances.SapCompensation = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SPPRecovered":
                    commonCompany.OpeningBalances.SppRecovered = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SPPCompensation":
                    commonCompany.OpeningBalances.SppCompensation = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "ShPPRecovered":
                    commonCompany.OpeningBalances.ShppRecovered = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "ShPPCompensation":
                    commonCompany.OpeningBalances.ShppCompensation = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SPBPRecovered":
                    commonCompany.OpeningBalances.SpbpRecovered = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SPBPCompensation":
                    commonCompany.OpeningBalances.SpbpCompensation = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SNCPRecovered":
                    commonCompany.OpeningBalances.SncpRecovered = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "SNCPCompensation":
                    commonCompany.OpeningBalances.SncpCompensation = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "AppLevy":
                    commonCompany.OpeningBalances.ApprenticeshipLevy = dataReader.Read<decimal>("Value", 0m);
                    break;
                case "CISDeductions":
                    commonCompany.OpeningBalances.CISDeductionsSuffered = dataReader.Read<decimal>("Value", 0m);
                    break;
            }
            return true;
        }

        //---------------------------------------------------------------------	
        private bool PopulateEmploymentAllowance(CommonCompany commonCompany)
        {
            // Sums amount type 7 for a single P35Details row of the company year. Because of GROUP
            // BY AmountType, no matching amounts give no row rather than a NULL sum. In that case
            // the 0m fallback passed to SelectDBValue is the intended result.
            var sql = string.Format(
                $@"SELECT SUM(TotalAmount) AS EmploymentAllowanceYtd
                            FROM P35Amounts
                            WHERE AmountType = 7
	                            AND P35_ID = (	SELECT TOP 1 ID
					                            FROM P35Details
					                            WHERE Year = {commonCompany.Year})
                            GROUP BY AmountType");

            commonCompany.OpeningBalances.EmploymentAllowance =
                DataExtensions.SelectDBValue(ref _connection, sql, 0m);
            return true;
        }
        #endregion Company - Opening balances
        #region GET COST CENTRES
        public bool GetCostCentres(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetDepartments(CommonCompany commonCompany)
        {
            // Departments are the level-1 entries of AnalysisEntries. Each row's Code and
            // Description feed PopulateDepartment.
            var sql =
                $@"SELECT
                    Code, Description 
                    FROM AnalysisEntries
                    WHERE LevelID = 1";
            return PopulateItems(commonCompany, sql, PopulateDepartment);
        }

        private bool PopulateDepartment(CommonCompany commonCompany, SqlDataReader dataReader)
        {
            // The same Code column is read twice: as an int to key the Departments collection, and
            // as a string for department.Code. A non-numeric code therefore cannot serve as a key
            // in the same way.
            var department = (CommonData) commonCompany.Departments.Item(
                                dataReader.Read<int>("Code", 0),
                                true, true);

            department.Code = dataReader.Read<string>("Code", null);
            department.Name = dataReader.Read<string>("Description", null);

            return true;
        }
        #endregion GET COST CENTRES
        #region Employee NonStatutoryLeaves

        public bool GetEmployeeNonStatutoryLeaves(CommonEmployee commonEmployee)
        {
            // Picks diary entries of type 5 for this employee that end on or after 6 April of the
            // payroll year. Duration is divided by DiaryDayRepresents to turn it into days; for
            // example, Duration 16 with DiaryDayRepresents 8 gives 2. A zero divisor is treated as
            // one day instead of dividing. With no HolidayEntitlement row, the divisor is NULL and
            // Duration comes back NULL.
            var sql = string.Format(
                $@"SELECT DiaryEntries.StartDate, DiaryEntries.EndDate,
                    (CASE WHEN DiaryDayRepresents = 0 THEN 1 ELSE Duration/ DiaryDayRepresents END) AS Duration
                FROM DiaryEntries
                LEFT JOIN HolidayEntitlement ON DiaryEntries.EmployeeID = HolidayEntitlement.EmployeeID
                WHERE EntryTypeID = 5
                    AND DiaryEntries.EmployeeID = {commonEmployee.Id}
                    AND DiaryEntries.EndDate >= DATEFROMPARTS({commonEmployee.Payroll.Year},4,6)");

            return PopulateItems(commonEmployee, sql, PopulateEmployeeOtherAbsences);
        }

        private bool PopulateEmployeeOtherAbsences(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // Count + 1 gives every row a new key, so rows are appended and never merged. For
            // example, with two leaves already present, the next row is stored under key 3.
            var leave = commonEmployee.EmployeeNonStatutoryLeaves.Item(commonEmployee.EmployeeNonStatutoryLeaves.Count + 1, true, true);

            // Missing dates become DateTime.MinValue, which elsewhere in this code marks a date as
            // not set. Notes is set to an empty string because the source holds no text for these
            // entries.
            leave.LeaveDates.From = dataReader.Read<DateTime>("StartDate", DateTime.MinValue);
            leave.LeaveDates.To = dataReader.Read<DateTime>("EndDate", DateTime.MinValue);
            leave.WorkingDays = dataReader.Read<decimal>("Duration", 0);
            leave.Notes = string.Empty;

            return true;
        }

        #endregion Employee NonStatutoryLeaves
        #region Auto Enrolment

        private bool PopulateEmployeeAEDetails(CommonPayroll commonPayroll)
        {
            // Details must run first: the contribution pass reads PensionFundNo, which
            // PopulateEmployeeAEPensionDetail sets. The && skips contributions when details fail.
            return PopulateEmployeeAEPensionDetails(commonPayroll) &&
                   PopulateEmployeeAEPensionContributions(commonPayroll);
        }

        private bool PopulateEmployeeAEPensionDetails(CommonPayroll commonPayroll)
        {
            // One row per pension detail, joined to the employee's most recent AE assessment to
            // get the previous fund. An employee is kept if either the current or the last
            // assessed fund is set. Two assessments on the same latest date produce two rows, and
            // the later row overwrites the earlier one.
            var sql = $@"SELECT      EPD.EmployeeID,
			                            AED.PensionFundID AS PreviousPensionFundID,
                                        EPD.PensionFundID,
			                            EPD.WorkerStatus,
                                        EPD.WorksOutsideUK,
                                        EPD.OptOutRef,
                                        EPD.AutoEnrolmentDate,
			                            EPD.OptInDate,
                                        EPD.OptOutDate,
                                        EPD.DateContributionsCeased,
                                        EPD.JoinDate,
                                        EPD.PostponementDate,
                                        EPD.MemberOfQualScheme,
			                            NGS.Description AS WorkerGroupName
                            FROM        EmployeesPensionDetails EPD
                            LEFT JOIN	NESTGroupSources NGS ON EPD.NESTPensionGroup = NGS.ID
                            LEFT JOIN	AEAssessmentDetails AED ON EPD.EmployeeID = AED.EmployeeID
			                            AND AED.AEDate = (
				                            SELECT MAX(AED1.AEDate)
				                            FROM AEAssessmentDetails AED1
				                            WHERE AED1.EmployeeID = EPD.EmployeeID
			                            )
                            WHERE       EPD.PensionFundID > 0 OR AED.PensionFundID > 0 ";

            return PopulateItems(commonPayroll, sql, PopulateEmployeeAEPensionDetail);
        }

        //---------------------------------------------------------------------		
        private bool PopulateEmployeeAEPensionDetail(CommonPayroll commonPayroll, SqlDataReader dataReader)
        {
            // Rows for employees not in this payroll are ignored, but true is still returned.
            var employee = commonPayroll.Employees.FirstOrDefault(e => e.Id == dataReader.Read<int>("EmployeeID", 0));

            if (employee != null)
            {

                employee.PensionDetails.AutoEnrolmentDate = dataReader.Read<DateTime>("AutoEnrolmentDate", DateTime.MinValue);
                employee.PensionDetails.OptInDate = dataReader.Read<DateTime>("OptInDate",DateTime.MinValue);
                employee.PensionDetails.JoinDate = dataReader.Read<DateTime>("JoinDate",DateTime.MinValue);
                // The effective date must be derived from the three dates just read, before any
                // other field. If none of them is set, a warning is queued and the method returns
                // early. In that case the fund numbers, status and other dates from this row are
                // not copied.
                employee.PensionDetails.PensionEffectiveDate = PensionEffectiveDate(employee.PensionDetails);
                if (employee.PensionDetails.PensionEffectiveDate == DateTime.MinValue)
                {
                    employee.WarningsToAdd.Add(new CommonMessage()
                    {
                        Message =
                            $"Employee [{employee.Code}] has Pension information that can not be migrated. This information will need to be manually added into [NextGenName]. Please see upgrade guide for more information.".ReplaceProductNames(),
                        Level = APIAuditLevel.Warning,
                        HelpCentreCategory = HelpCentreCategory.Pensions
                    });
                    return true;
                }
                employee.PensionDetails.PensionFundNo = dataReader.Read<int>("PensionFundID", 0);
                employee.PensionDetails.PerviousPensionFundNo = dataReader.Read<int>("PreviousPensionFundID", 0);
                // Pension membership follows only the current fund; a previous fund alone does not
                // count.
                employee.PensionDetails.IsInAPension = employee.PensionDetails.PensionFundNo > 0;
                employee.PensionDetails.AutoEnrolmentStatus =
                    AEWorkerStatusFromEIQ((EIQAEWorkerStatus)dataReader.Read<int>("WorkerStatus", 0));
                employee.PensionDetails.OptOutReferenceNo = dataReader.Read<string>("OptOutRef", null);
                employee.PensionDetails.DeferralDate = dataReader.Read<DateTime>("PostponementDate", DateTime.MinValue);
                employee.PensionDetails.OptOutDate = dataReader.Read<DateTime>("OptOutDate", DateTime.MinValue);
                employee.PensionDetails.CeaseContributionsDate =
                    dataReader.Read<DateTime>("DateContributionsCeased", DateTime.MinValue);
                employee.PensionDetails.MemberOfQualifyingScheme = dataReader.Read<bool>("MemberOfQualScheme", false);
                employee.PensionDetails.WorksOutsideUK = dataReader.Read<bool>("WorksOutsideUK", false);
                // Only the Exclude status marks the employee as exempt; every other status leaves
                // it false.
                employee.PensionDetails.EmployeeIsExempt =
                    employee.PensionDetails.AutoEnrolmentStatus == AEWorkerStatus.Exclude;
                employee.PensionDetails.WorkerGroupName =
                    dataReader.Read<string>("WorkerGroupName", null);
            }

            return true;
        }

        /// <summary>
        /// Returns the earliest of the set dates among opt-in, join and auto-enrolment. For
        /// example, if JoinDate is unset, the earlier of OptInDate and AutoEnrolmentDate wins.
        /// MinValue is returned only when all three are unset.
        /// </summary>
        private DateTime PensionEffectiveDate(CommonEmployeePensionDetails pension)
        {
            var dates = new List<DateTime>
            {
                pension.OptInDate,
                pension.JoinDate,
                pension.AutoEnrolmentDate
            }.Where(x => x > DateTime.MinValue).ToList();

            if (dates.Count > 0)
            {
                return dates.Min();
            }

            return DateTime.MinValue;
        }
        /// <summary>
        /// Any source value outside the five listed cases falls through to NotSet, the same as
        /// None.
        /// </summary>
        private AEWorkerStatus AEWorkerStatusFromEIQ(EIQAEWorkerStatus workerStatus)
        {
            switch (workerStatus)
            {
                case EIQAEWorkerStatus.None:
                    return AEWorkerStatus.NotSet;

                case EIQAEWorkerStatus.EligibleJobHolder:
                    return AEWorkerStatus.EligibleJobHolder;

                case EIQAEWorkerStatus.NonEligibleJobHolder:
                    return AEWorkerStatus.NonEligibleJobHolder;

                case EIQAEWorkerStatus.EntitledWorker:
                    return AEWorkerStatus.EntitledWorker;

                case EIQAEWorkerStatus.ExcludedFromAE:
                    return AEWorkerStatus.Exclude;
            }
            return AEWorkerStatus.NotSet;
        }

        private bool PopulateEmployeeAEPensionContributions(CommonPayroll commonPayroll)
        {
            // Runs for every employee, including those with no pension row. The order matters. The
            // employee and employer totals must exist before the net/not-net split copies them.
            // EmployerNISavings is written by the first step, replaced by the second, and may be
            // replaced again by the last.
            foreach (var commonEmployee in commonPayroll.Employees)
            {
                PopulateEmployeeContributionDetails(commonEmployee);
                PopulateEmployerContributionDetails(commonEmployee);
                PopulateEmployeeAEPensionNetNotNet(commonEmployee);
                PopulateEmployeeAEPensionValues(commonEmployee);
                PopulateEmployerAEPensionValues(commonEmployee);
                PopulateEmployerNISavingSetting(commonEmployee);
            }
            return true;
        }

        //---------------------------------------------------------------------		
        private void PopulateEmployeeContributionDetails(CommonEmployee commonEmployee)
        {
            // Uses the employee's deduction-type pension adjustments outside category 9. Both the
            // total and the ErsNISaving flag come from this query, though the flag is later
            // replaced by the employer steps.
            string sql = SQLForPensionSumYTD(commonEmployee.Id, true, false);
            commonEmployee.PensionContributions.EmployeeContributionYTD = PensionToDateTotal(sql);
            commonEmployee.PensionContributions.EmployerNISavings = _connection.ReadValueQuery<bool>(sql, "ErsNISaving");
        }

        // The query gives one row per adjustment definition, so the total adds them all.
        private decimal PensionToDateTotal(string sql)
        {
            // ISNULL turns an empty set, meaning no matching definitions, into 0 instead of NULL.
            return _connection.ReadValueQuery<decimal>($"SELECT ISNULL(SUM(ToDateAmount), 0) AS ToDateAmount FROM ({sql}) AS DefinitionTotals", "ToDateAmount");
        }

        //---------------------------------------------------------------------		
        private void PopulateEmployerContributionDetails(CommonEmployee commonEmployee)
        {
            // The employer total adds category-9 pension deductions to category-9 pension
            // payments; for example, 40 and 10 give 50. The NI saving flag is true if the first
            // query reports it. Otherwise the second query is asked.
            decimal tempEmployerContributionYTD = 0;
            var sql = SQLForPensionSumYTD(commonEmployee.Id, true, true);
            tempEmployerContributionYTD = PensionToDateTotal(sql);
            var isErsNISaving = _connection.ReadValueQuery<bool>(sql, "ErsNISaving");
            sql = SQLForPensionSumYTD(commonEmployee.Id, false, true);
            tempEmployerContributionYTD += PensionToDateTotal(sql);
            if (!isErsNISaving)
            {
                isErsNISaving = _connection.ReadValueQuery<bool>(sql, "ErsNISaving");
            }
            commonEmployee.PensionContributions.EmployerNISavings = isErsNISaving;
            commonEmployee.PensionContributions.EmployerContributionYTD = tempEmployerContributionYTD;
        }

        //---------------------------------------------------------------------		
        private void PopulateEmployerNISavingSetting(CommonEmployee commonEmployee)
        {
            // Only employees with a fund get the setting. Their NI saving flag is then taken from
            // the company adjustment linked as the fund's employer adjustment. An adjustment id of
            // 0 leaves the value from the contribution queries in place.
            if (commonEmployee.PensionDetails.PensionFundNo > 0)
            {
                var pensionAdjustmentId =
                    commonEmployee.Payroll.Company.PensionFunds
                        .Item(commonEmployee.PensionDetails.PensionFundNo, false, true)
                        .EmployersAdjustmentId;

                //Employer Ni Saving default from NGE
                if (pensionAdjustmentId != 0)
                {
                    commonEmployee.PensionContributions.EmployerNISavings = commonEmployee.Payroll.Company.CompanyAdjustments
                    .Item(pensionAdjustmentId, false, true)
                    .IsERsNISaving;
                }
            }
        }

        //---------------------------------------------------------------------	
        private void PopulateEmployeeAEPensionNetNotNet(CommonEmployee commonEmployee)
        {
             // These copies must follow the contribution steps, since they read the totals those
             // steps stored.
             commonEmployee.YearToDateValues.EmployeesPension = commonEmployee.PensionContributions.EmployeeContributionYTD;
             commonEmployee.YearToDateValues.EmployersPension = commonEmployee.PensionContributions.EmployerContributionYTD;
            // If PensionDetails is null, the comparison with a null int is false for every fund.
            // No fund matches, and the else branch runs.
            var pensionFund =
                commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(
                    fund => fund.Id == commonEmployee.PensionDetails?.PensionFundNo);

            if (pensionFund != null)
            {
                // A fund that is NI-able but not taxable puts the whole employee contribution into
                // NetPension and zero into NotNetPension. Any other combination does the reverse.
                // For example, 100 in a non-taxable NI-able fund gives Net 100 and NotNet 0.
                commonEmployee.YearToDateValues.NetPension =
                    !pensionFund.Taxable && pensionFund.Niable ? commonEmployee.YearToDateValues.EmployeesPension : decimal.Zero;

                commonEmployee.YearToDateValues.NotNetPension =
                    !pensionFund.Taxable && pensionFund.Niable
                        ? decimal.Zero
                        : commonEmployee.YearToDateValues.EmployeesPension;
            }
            else
            {
                // With no matching fund, everything counts as net, and NotNetPension is left as it
                // was.
                commonEmployee.YearToDateValues.NetPension = commonEmployee.YearToDateValues.EmployeesPension;

            }

        }

        /// <summary>
        /// isDeduction chooses IsPayment = 0 or non-zero, and erPension chooses category 9 or
        /// anything else. Only pension definitions that also have a StandardAdjustments row for the
        /// employee are included. ROW_NUMBER keeps the latest period per definition, so each
        /// cumulative ToDateAmount is counted once rather than summed across periods.
        /// </summary>
        private string SQLForPensionSumYTD(int employeeId, bool isDeduction, bool erPension)
        {
            return
                $@"  SELECT  *
                        FROM    (
	                        SELECT	    AC.ToDateAmount,
                                        AD.ErsNISaving,
				                        ROW_NUMBER() OVER (PARTITION BY AD.ID ORDER BY AC.Period DESC) AS RowNumber
	                        FROM        AdjustmentCumulatives AS AC
	                        INNER JOIN  AdjustmentDefinitions AS AD ON AD.ID = AC.DefinitionID
	                        INNER JOIN  StandardAdjustments AS SA ON AD.ID = SA.DefinitionID AND AC.EmployeeID = SA.EmployeeID
	                        WHERE       AC.EmployeeID = {employeeId}
	                        AND			IsPayment {(isDeduction ? "= 0" : "<> 0")}
	                        AND			Category {(erPension ? "" : "NOT")} IN (9)
	                        AND			AD.IsPension = 1
	                        ) AS Subquery
                        WHERE   RowNumber = 1";
        }
        #endregion Auto Enrolment
    }

}
