/*
 * Reads employee data from a SQL Server payroll database into the common payroll model, covering
 * holiday settings, pay rates, standing adjustments, loans and statutory leave. GetEmployeesSql
 * builds one SELECT that joins the employee tables, and PopulateEmployeeHolidaySetup maps that
 * query's HolidayEntitlement columns, using GetEmployeeHolidayType to pick the holiday period.
 * While that SQL text is being built, the FieldIfAvailable overloads run their own sys.columns
 * queries on the shared _connection, so those checks finish before the main query is sent.
 * Adjustments, loans and each statutory leave kind build SQL for a single employee and pass it to
 * PopulateItems with a row-mapping method. Each mapping method adds a new item at index Count + 1
 * of the target collection.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Replaces any existing holiday settings with a new object and fills it from one row,
        /// using the column names that GetEmployeesSql selects from HolidayEntitlement.
        /// </summary>
        private void PopulateEmployeeHolidaySetup(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            commonEmployee.EmployeeHolidaySettings = new CommonEmployeeHolidaySettings();

            // A zero Allowance, or the 0 default, falls back to the company default: Allowance 0
            // with a company default of 28 gives 28, and Allowance 25 gives 25.
            commonEmployee.EmployeeHolidaySettings.HolidayAllowance = dataReader.Read("Allowance", 0M) != decimal.Zero
                ? dataReader.Read<decimal>("Allowance")
                : commonEmployee.Payroll.Company.DefaultHolidayAllowance;

            // The test is on Allowance, not Balance, so an employee with no allowance starts with
            // the company default allowance as holiday left. Balance is read with no default and
            // only when Allowance is non-zero.
            commonEmployee.EmployeeHolidaySettings.HolidayLeft = dataReader.Read("Allowance", 0M) != decimal.Zero
                ? dataReader.Read<decimal>("Balance")
                : commonEmployee.Payroll.Company.DefaultHolidayAllowance;

            // Method reaches this point as the text 'Accrual' or 'Allowance', and AccrualBasis as
            // one of four names, both produced by CASE expressions in GetEmployeesSql.
            commonEmployee.EmployeeHolidaySettings.HolidayPeriod = GetEmployeeHolidayType(dataReader.Read<string>("Method"),
                dataReader.Read<string>("RateBasis"),
                dataReader.Read<string>("AccrualBasis"));

            commonEmployee.EmployeeHolidaySettings.AccruedPaymentAdjustment = dataReader.Read("Accrued", 0M);

            // The SQL sets AccrualIsPercent to 0 for accrual bases 5 to 8 and to 1 for every other
            // basis, including null. When it is false the rate is scaled by 100, so 0.0807 becomes
            // 8.07; when it is true the rate is passed through unchanged.
            commonEmployee.EmployeeHolidaySettings.AccruePaymentInLieuRate = !dataReader.Read("AccrualIsPercent", false)
                ? dataReader.Read("AccrualRate", 0M) * 100
                : dataReader.Read("AccrualRate", 0M);

            commonEmployee.EmployeeHolidaySettings.HolidayContractualRate = dataReader.Read("Rate", 0M);

            commonEmployee.EmployeeHolidaySettings.HolidayEnhancedRate = dataReader.Read("EnhancedRate", 0M);

            commonEmployee.EmployeeHolidaySettings.HolidayDaysRepresentedByDiaryEntry = dataReader.Read("DiaryDayRepresents", 0M);
        }

        /// <summary>
        /// Only the exact method 'Accrual' uses accrualBasis. Any other method, including null,
        /// uses the one-letter rateBasis. An unmatched or null value falls to AccrualDays in the
        /// first case and to Days in the second.
        /// </summary>
        private HolidayPeriodType GetEmployeeHolidayType(string method, string rateBasis, string accrualBasis)
        {
            if (method == "Accrual")
            {
                switch (accrualBasis)
                {
                    case "AccrualAmount":
                        return HolidayPeriodType.AccrualAmount;
                    case "AccrualDays":
                        return HolidayPeriodType.AccrualDays;
                    case "AccrualHours":
                        return HolidayPeriodType.AccrualHours;
                    case "AccrualWeeks":
                        // Weeks-based accrual maps to the common model's weeks accrual.
                        return HolidayPeriodType.AccrualWeeks;
                    default:
                        return HolidayPeriodType.AccrualDays;
                }

            }
            else
            {
                switch (rateBasis)
                {
                    case "D":
                        return HolidayPeriodType.Days;
                    case "W":
                        return HolidayPeriodType.Weeks;
                    case "H":
                        return HolidayPeriodType.Hours;
                    default:
                        return HolidayPeriodType.Days;
                }
            }
        }

        /// <summary>
        /// Builds the main employee query. The company Year is placed directly into the SQL text,
        /// and the FieldIfAvailable calls run while the string is being interpolated.
        /// </summary>
        private string GetEmployeesSql(CommonCompany commonCompany)
        {
            // Marital status is found by looking up the DataItemUsage ID for the alias, then
            // joining DataItemCodes on the employee's code converted to text. Year-to-date figures
            // come from each employee's highest PeriodNo at or above Year * 1000 (Year 19 gives
            // 19000), and only CumulativeYTD and NICumulatives rows with a PaymentID count.
            // AccrualBasis codes 1 and 5, 2 and 6, and so on share a name, and the higher code of
            // each pair is flagged as not a percent. IsSeconded is the bitwise OR of the expat and
            // EEA flags, with nulls taken as 0. Open diary entries of type 11 and 15 supply the
            // student loan type and the postgraduate flag.
            return $@" DECLARE @MaritalStatusCode INT
            SELECT TOP 1 @MaritalStatusCode = ID FROM eIQMeta..DataItemUsage WHERE Aliasname = 'Marital Status'

            SELECT
            Employees.ID, Employees.Code, Title, Forename, OtherNames, Surname, DateOfBirth, Gender
	        , eMail, PhoneNo, PassportNo, NationalInsuranceNo, Address1, Address2, Address3, Address4, PostCode, Country
			, WorkingInAFreeport, VeteransFirstCivilianEmploymentDate, IsDirector, DirectorNormalNI, DirectorStartPeriod
			, EmploymentStatus, Employees.StartDate, FinishDate, OnHold, NIRateCode, NormalHoursPerWeek
			, GUID, IncludeInEVC, EVCDeleteLastSent, EVCRestrictLastSent, EVCSARLastSent 
            , {FieldIfAvailable("Employees", "WorkingInAnInvestmentZone", 0)}
            , {FieldIfAvailable("Employees", "WorkplacePostcode", "")}
			, TaxCode, IsWeek1, CAST(PayMethod AS INT) AS PayMethod, OffPayrollWorker, IrregularPayments, BasicSalary

			/* P46Details */
	        , (CASE WHEN P46Details.StatementA = 1 THEN 'A'
		            WHEN P46Details.StatementB = 1 THEN 'B'	
		            WHEN P46Details.StatementC = 1 THEN 'C'
		            ELSE 'Unknown' END) AS Declaration

			/* P46Expat */
	        ,	(CASE WHEN P46Expat.StatementA = 1 THEN 'A'
		            WHEN P46Expat.StatementB = 1 THEN 'B'	
		            WHEN P46Expat.StatementC = 1 THEN 'C' END) AS ExpatDeclaration
	        , ISNULL(EEACitizen, 0) AS EEACitizen, ISNULL(EPM6ModScheme, 0) AS EPM6ModScheme
	        , (ISNULL(EEACitizen, 0) | ISNULL(EPM6ModScheme, 0) | ISNULL(P46Expat.StatementA, 0) | ISNULL(P46Expat.StatementB, 0) | ISNULL(P46Expat.StatementC, 0)) AS IsSeconded

			/* P46Pen */
			, AnnualPension, RecentlyBereaved, ReceivingPension

			/* DataItemCodes */
			, EmployeeMaritalStatus.MaritalStatus

			/* WorkingPatterns */
	        , Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday
	                    
			/* BankAccounts */
			, BankReference1, AccountName, AccountNo, SortCode, BACSReference

			/* HolidayEntitlement */
			, Allowance, HolidayEntitlement.Balance, HolidayEntitlement.Rate, EnhancedRate, RateBasis, DiaryDayRepresents, Accrued, AccrualRate
            , (CASE WHEN Method = 2 THEN 'Accrual' ELSE 'Allowance' END) AS Method
            , (CASE		WHEN AccrualBasis IN (1,5) THEN 'AccrualAmount' 
			            WHEN AccrualBasis IN (2,6) THEN 'AccrualDays' 
			            WHEN AccrualBasis IN (3,7) THEN 'AccrualHours' 
			            WHEN AccrualBasis IN (4,8) THEN 'AccrualWeeks' END) AS AccrualBasis
            , (CASE WHEN AccrualBasis IN (5,6,7,8) THEN 0 ELSE 1 END) AS AccrualIsPercent

			/* CumulativeYTD */
			, GrossTaxable, TaxPaid, NetPay, SMP, SAP, SPP, ASPP, SPBP
            , {FieldIfAvailable("CumulativeYTD", "SNCP", 0M)}
            , PreviousGrossPay, PreviousTaxPaid, CumulativeYTD.StudentLoanUndergrad, CumulativeYTD.StudentLoanPostgrad, TerminationPay, SportingTestimonialPay

			/* NICumulatives */
			, Class1A
						
			/* DiaryEntries */
			, ISNULL(CAST(StudentLoans.Value AS INT), 0) AS StudentLoanType
			, ISNULL(CAST(PostgradLoans.Value AS BIT), 0) AS HasPostgradLoan

	        FROM Employees	
	        LEFT JOIN P46Details ON P46Details.EmployeeID = Employees.ID
	        LEFT JOIN P46Expat ON P46Expat.EmployeeID = Employees.ID
	        LEFT JOIN P46Pen ON P46Pen.EmployeeID = Employees.ID
	        LEFT JOIN (SELECT Code, Description AS MaritalStatus FROM eIQMeta..DataItemCodes WHERE ItemID = @MaritalStatusCode) AS EmployeeMaritalStatus						
				ON EmployeeMaritalStatus.Code = CONVERT(VARCHAR(2), Employees.MaritalStatus)
	        LEFT JOIN WorkingPatterns ON WorkingPatterns.EmployeeID = Employees.ID AND WorkingPatterns.WeekNo = 1
			LEFT JOIN BankAccounts ON BankAccounts.EmployeeID = Employees.ID AND IsPrimary = 1
			LEFT JOIN HolidayEntitlement ON HolidayEntitlement.EmployeeID = Employees.ID
			LEFT JOIN (SELECT EmployeeID, MAX(PeriodNo) AS MaxPeriodNo FROM CumulativeYTD WHERE PeriodNo >= ({commonCompany.Year} * 1000) GROUP BY EmployeeID) AS EmployeeMaxPeriod
				ON EmployeeMaxPeriod.EmployeeID = Employees.ID
			LEFT JOIN CumulativeYTD 
				ON EmployeeMaxPeriod.EmployeeID = CumulativeYTD.EmployeeID AND EmployeeMaxPeriod.MaxPeriodNo = CumulativeYTD.PeriodNo AND CumulativeYTD.PaymentID IS NOT NULL
			LEFT JOIN NICumulatives 
				ON EmployeeMaxPeriod.EmployeeID = NICumulatives.EmployeeID AND EmployeeMaxPeriod.MaxPeriodNo = NICumulatives.PeriodNo AND NICumulatives.PaymentID IS NOT NULL
			LEFT JOIN DiaryEntries AS StudentLoans ON StudentLoans.EmployeeID = Employees.ID AND StudentLoans.EntryTypeID =11 AND StudentLoans.CompletedFlag = 0
			LEFT JOIN DiaryEntries AS PostgradLoans ON PostgradLoans.EmployeeID = Employees.ID AND PostgradLoans.EntryTypeID = 15 AND PostgradLoans.CompletedFlag = 0";
        }

        /// <summary>
        /// Columns that some schema versions lack are read only when sys.columns shows that they
        /// exist. Otherwise the literal default is selected under the same alias, so the reader
        /// always finds the column. The check runs before the query, as the server binds every
        /// column name of a query before it runs any of it.
        /// </summary>
        private string FieldIfAvailable(string tableName, string fieldName, int defaultValue)
        {
            // An int default is written unquoted, so a missing WorkingInAnInvestmentZone column
            // becomes "0 AS WorkingInAnInvestmentZone".
            return ColumnExists(tableName, fieldName) ? fieldName : $"{defaultValue} AS {fieldName}";
        }

        private string FieldIfAvailable(string tableName, string fieldName, decimal defaultValue)
        {
            // A decimal default is written through its ToString form: the 0M used for SNCP gives
            // "0 AS SNCP".
            return ColumnExists(tableName, fieldName) ? fieldName : $"{defaultValue} AS {fieldName}";
        }

        private string FieldIfAvailable(string tableName, string fieldName, string defaultValue)
        {
            // A string default is wrapped in single quotes, so the empty default for
            // WorkplacePostcode gives "'' AS WorkplacePostcode".
            return ColumnExists(tableName, fieldName) ? fieldName : $"'{defaultValue}' AS {fieldName}";
        }

        private bool ColumnExists(string tableName, string fieldName)
        {
            // Object_ID resolves the table name in the connection's current database. An unknown
            // table yields NULL there, which matches no row, so the count is 0 and the result is
            // false. Both names are sent as parameters, not pasted into the text, and _connection
            // must already be open for ExecuteScalar.
            using (var command = new SqlCommand("SELECT COUNT(*) FROM sys.columns WHERE Name = @fieldName AND Object_ID = Object_ID(@tableName)", _connection))
            {
                command.Parameters.AddWithValue("@fieldName", fieldName);
                command.Parameters.AddWithValue("@tableName", tableName);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        public bool GetEmployeeRates(CommonEmployee commonEmployee)
        {
            return true;
        }

        /// <summary>
        /// Walks ten hour slots on one row. Only a slot whose factor is exactly 1.0 and whose
        /// RateNo matches a company rate Id adds an employee rate, so one row can add up to ten
        /// rates.
        /// </summary>
        private bool PopulateEmployeeRate(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // Hours1 through to Hours10
            for (int i = 1; i <= 10; i++)
            {
                // Slot 1 has no suffix and later slots use their number, so i = 1 reads FactorNo
                // and Hours, and i = 3 reads FactorNo3 and Hours3.
                var num = (i == 1 ? string.Empty : i.ToString());

                if (dataReader.Read("FactorNo" + num , 0M) ==  1.0M)
                {
                    // RateNo and Rate carry no suffix, so every qualifying slot on the row uses
                    // the same company rate and value and differs only in its hours.
                    var matchingRate = commonEmployee.Payroll.Company.CompanyRates.FirstOrDefault(compRate => compRate.Id == dataReader.Read("RateNo", 0));

                    if (matchingRate != null)
                    {
                        // Requests the entry one past the current count, so each qualifying slot
                        // gets its own position after the rates already present.
                        var employeeRate = commonEmployee.EmployeeRates.Item(commonEmployee.EmployeeRates.Count + 1, true, true);
                        employeeRate.Hours = dataReader.Read("Hours" + num, 0M);
                        employeeRate.Value = dataReader.Read("Rate", 0M);
                        employeeRate.Code = matchingRate.Code;
                    }
                }
            }

            return true;
        }

        public bool GetEmployeeAdjustments(CommonEmployee commonEmployee)
        {
            // ROW_NUMBER partitioned by definition and ordered by Period descending keeps only the
            // latest cumulative row for each adjustment definition. The NOT IN text from
            // AttachmentOrderCategories is placed directly after NOT IN, so it must form a
            // parenthesised SQL list. Benefit-in-kind, car benefit and pension definitions are
            // left out.
            string sql = $@"SELECT  *
                            FROM    (
		                            SELECT	    AD.Description,
					                            AD.Category,
					                            AC.ToDateAmount,
					                            AC.CarryOverAmount,
					                            AC.OutstandingAmount,
					                            SA.Commenced,
					                            SA.ReferenceNo,
					                            SA.StandardAmount,
					                            SA.DefinitionID,
					                            ROW_NUMBER() OVER (PARTITION BY AD.ID ORDER BY AC.Period DESC) AS RowNumber
		                            FROM        AdjustmentCumulatives AS AC
		                            INNER JOIN  AdjustmentDefinitions AS AD ON AD.ID = AC.DefinitionID
		                            INNER JOIN  StandardAdjustments AS SA ON AD.ID = SA.DefinitionID AND AC.EmployeeID = SA.EmployeeID
		                            WHERE       AC.EmployeeID = {commonEmployee.Id}
		                            AND			AD.Category NOT IN {AttachmentOrderCategories()}
		                            AND			AD.IsBenefitInKind = 0
		                            AND			AD.IsCarBenefit = 0
		                            AND			AD.IsPension = 0
		                            ) AS Subquery
                            WHERE   RowNumber = 1";

            return this.PopulateItems(commonEmployee, sql, PopulateEmployeeAdjustment);
        }

        private bool PopulateEmployeeAdjustment(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // The Code, the adjustment object and the IsNetToGross flag below are all copied from
            // this company adjustment matched on DefinitionID.
            var matchingAdjustment = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Id == dataReader.Read("DefinitionID", 0));

            var employeeAdjustment = commonEmployee.EmployeeAdjustments.Item(commonEmployee.EmployeeAdjustments.Count + 1, true, true);
            employeeAdjustment.AdjustmentNo = dataReader.Read("DefinitionID", 0);
            employeeAdjustment.Code = matchingAdjustment.Code;
            employeeAdjustment.Adjustment = matchingAdjustment;
            employeeAdjustment.IsNetToGross = matchingAdjustment.IsNetToGross;
            employeeAdjustment.Value = dataReader.Read("StandardAmount", 0M);
            employeeAdjustment.ValueToDate = dataReader.Read("ToDateAmount", 0M);
            employeeAdjustment.Description = dataReader.Read<string>("Description");
            // Only net-to-gross adjustments carry a target, equal to their standard amount: a
            // net-to-gross amount of 50 gives a target of 50, and any other adjustment gives 0.
            employeeAdjustment.TargetNetToGrossValue = employeeAdjustment.IsNetToGross ? employeeAdjustment.Value : 0M;

            return true;
        }

        public bool GetEmployeeLoans(CommonEmployee commonEmployee)
        {
            // Loans are definitions in category 16. Unlike the employee query, MaxPeriod here
            // takes the highest CumulativeYTD period across all years. HAVING filters by employee
            // and category after grouping, and MAX picks one outstanding amount for each group.
            string sql = $@"SELECT AdjustmentDefinitions.ID AS AdjustmentDefinitionsID, StandardAmount, Commenced, ReferenceNo, InitialAmount, MAX(OutstandingAmount) AS OutstandingAmount
                            FROM AdjustmentDefinitions 
                            LEFT JOIN StandardAdjustments ON StandardAdjustments.DefinitionID = AdjustmentDefinitions.ID      
							LEFT JOIN (SELECT EmployeeID, MAX(PeriodNo) AS MaxPeriod FROM CumulativeYTD GROUP BY EmployeeID) AS MaxPeriods
							    ON MaxPeriods.EmployeeID = StandardAdjustments.EmployeeID
							LEFT JOIN AdjustmentCumulatives 
                                ON AdjustmentCumulatives.EmployeeID = StandardAdjustments.EmployeeID AND AdjustmentCumulatives.DefinitionID = StandardAdjustments.DefinitionID AND AdjustmentCumulatives.Period = MaxPeriod
							GROUP BY StandardAdjustments.EmployeeID, AdjustmentDefinitions.Category, MaxPeriods.MaxPeriod, AdjustmentDefinitions.ID, StandardAmount, Commenced, ReferenceNo, InitialAmount     
							HAVING StandardAdjustments.EmployeeID = {commonEmployee.Id} AND AdjustmentDefinitions.Category = 16";


            return this.PopulateItems(commonEmployee, sql, PopulateEmployeeLoans);
        }

        private bool PopulateEmployeeLoans(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // Rows whose definition has no matching company adjustment add no loan but still
            // return true, so PopulateItems is not told that a row failed.
            var matchingLoanAdjustment = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Id == dataReader.Read("AdjustmentDefinitionsID", 0));

            if (matchingLoanAdjustment != null)
            {
                var employeeLoan = commonEmployee.Loans.Item(commonEmployee.Loans.Count + 1, true, true);
                // A missing Commenced value falls back to new DateTime(), which is
                // DateTime.MinValue.
                employeeLoan.IssueDate = dataReader.Read("Commenced", new DateTime());
                employeeLoan.PeriodAmount = dataReader.Read("StandardAmount", 0M);
                employeeLoan.LoanAmount = dataReader.Read("InitialAmount", 0M);
                employeeLoan.Code = matchingLoanAdjustment.Code;
                employeeLoan.Reference = dataReader.Read<string>("ReferenceNo");
                // Previously paid is the initial amount less the outstanding amount: 1000 less 400
                // gives 600. When OutstandingAmount comes back as the 0 default, the whole loan
                // counts as paid.
                employeeLoan.PreviouslyPaid = employeeLoan.LoanAmount - dataReader.Read("OutstandingAmount", 0M);
            }

            return true;
        }

        /// <summary>
        /// The &amp;&amp; chain runs the leave kinds in order, SAP, SMP, SPPA, SHPP, SPBP, SPP and
        /// then SNCP, and stops at the first kind that returns false, so later kinds are not
        /// loaded.
        /// </summary>
        public bool GetEmployeeStatutoryLeaves(CommonEmployee commonEmployee)
        {
            return GetEmployeeSapLeaves(commonEmployee) &&
                   GetEmployeeSmpLeaves(commonEmployee) &&
                   GetEmployeeSppaLeaves(commonEmployee) &&
                   GetEmployeeShppLeaves(commonEmployee) &&
                   GetEmployeeSpbpLeaves(commonEmployee) &&
                   GetEmployeeSppLeaves(commonEmployee) &&
                   GetEmployeeSncpLeaves(commonEmployee);
        }

        /// <summary>
        /// Each leave kind follows the same pattern: build that kind's SQL for this employee, then
        /// hand it to PopulateItems with the matching row mapper, whose result decides whether the
        /// chain continues.
        /// </summary>
        private bool GetEmployeeSapLeaves(CommonEmployee commonEmployee)
        {
            string sql = GetSapSql(commonEmployee);
            return this.PopulateItems(commonEmployee, sql, PopulateEmployeeSapLeaves);
        }

        private bool GetEmployeeSmpLeaves(CommonEmployee commonEmployee)
        {
            string sql = GetSmpSql(commonEmployee);
            return this.PopulateItems(commonEmployee, sql, PopulateEmployeeSmpLeaves);
        }

        private bool GetEmployeeSppaLeaves(CommonEmployee commonEmployee)
        {
            string sql = GetSppaSql(commonEmployee);
            return this.PopulateItems(commonEmployee, sql, PopulateEmployeeSppaLeaves);
        }

        private bool GetEmployeeShppLeaves(CommonEmployee commonEmployee)
        {
            string sql = GetShppSql(commonEmployee);
            return this.PopulateItems(commonEmployee, sql, PopulateEmployeeShppLeaves);
        }

        /// <summary>
        /// SPBP follows the same pattern with GetSpbpSql and PopulateEmployeeSpbpLeaves, and its
        /// result is the fifth link in the chain.
        /// </summary>
        private bool GetEmployeeSpbpLeaves(CommonEmployee commonEmployee)
        {
            string sql = GetSpbpSql(commonEmployee);
            return this.PopulateItems(commonEmployee, sql, PopulateEmployeeSpbpLeaves);
        }
    }
}
