/*
 * Reads payroll setup and auto-enrolment data from an OLE DB source and copies it into the common
 * company and employee objects. Public Get methods build a SQL query and hand it to PopulateItems
 * together with a row handler, which writes the reader's columns onto the target object and
 * returns true. Adjustments and factors both come from the PayElement query and are split only by
 * RateIsMultiplier. The auto-enrolment path resolves an employee's pension fund in up to three
 * lookups on the shared connection. It then matches the result against the company's pension funds
 * to set the fund number.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Pay12.Services
{
    [Serializable]
    public partial class SourceService
    {
        #region Private Members

        private IConfig _configuration;
        private IAPIAuditUpgrade _commonAudit;
        /// <summary>
        /// Shared connection, passed by reference to every DataExtensions.SelectDBValue lookup in
        /// this class, including those made while PopulateItems is reading rows.
        /// </summary>
        private OleDbConnection _connection;

        #endregion

        #region Public Methods

        public bool GetAnalysisCodes(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetCarAllocations(CommonEmployee commonEmployee)
        {
            return true;
        }

        /// <summary>
        /// Both GetAdjustments (default true) and GetFactors (false) use this column list, so a
        /// column added here is read by both row handlers.
        /// </summary>
        private string AdjustmentsQuery(bool excludeFactors = true) => @"SELECT 
                       ElementCode, 
                       Description, 
                       Sequence,
                       BeforeTax, 
                       BeforeNI, 
                       BeforePension, 
                       AEQualifying,
                       RateIsMultiplier,
                       MultiplierIsDaily,
                       ExcludeHourlyReports,
                       StandardRate,
                       TrivialType,
                       Pension,
                       AEPensionFund
                    FROM PayElement " + AdjustmentsSQLWhere(excludeFactors);

        /// <summary>
        /// Leaves out the listed built-in element codes, then splits the rest on RateIsMultiplier.
        /// Rows where it is false become adjustments and rows where it is true become factors, so
        /// an element cannot land in both sets.
        /// </summary>
        private string AdjustmentsSQLWhere(bool excludeFactors) => @"WHERE ElementCode NOT IN ('BASIC', 'SSP', 'SMP', 'SPBP', 'ShPP', 'SPP', 'SAP', 'ASPP', 'NI', 'TAX', 'REDUNDANCY', 'PLNOTIONAL', 'SSPOFFSET') AND " + (excludeFactors ? "NOT RateIsMultiplier" : "RateIsMultiplier");

        public bool GetAdjustments(CommonCompany commonCompany)
        {
            // Passes no argument, so excludeFactors is true and only non-multiplier elements are
            // read.
            return PopulateItems(commonCompany, AdjustmentsQuery(), PopulateCompanyAdjustment);
        }

        /// <summary>
        /// Row handler for GetAdjustments. It fills one company adjustment per PayElement row, with
        /// the column defaults given to Read used when a value is absent.
        /// </summary>
        private bool PopulateCompanyAdjustment(CommonCompany commonCompany,
            OleDbDataReader dataReader)
        {
            // Asks for the index one past the current count, so each row targets a fresh index;
            // with 3 adjustments already held, the row goes to index 4.
            var commonAdjustment =
                commonCompany.CompanyAdjustments.Item(commonCompany.CompanyAdjustments.Count + 1, true, true);

            // Name and Description both take the Description column, so an adjustment has no
            // separate short name.
            commonAdjustment.Name = dataReader.Read<string>("Description");
            commonAdjustment.Description = dataReader.Read<string>("Description");
            commonAdjustment.Code = dataReader.Read<string>("ElementCode");
            commonAdjustment.StandardValue = dataReader.Read("StandardRate", decimal.Zero);
            commonAdjustment.CalculationMethod = CalculationMethod.OnActualValue;
            commonAdjustment.PensionFundCode = dataReader.Read<string>("AEPensionFund");
            commonAdjustment.IsTaxable = dataReader.Read("BeforeTax", false);
            commonAdjustment.IsNiable = dataReader.Read("BeforeNI", false);
            commonAdjustment.Qualifying = dataReader.Read("AEQualifying", false);
            commonAdjustment.Pensionable = dataReader.Read("BeforePension", false);
            // Every row read here is set as a non-deduction payment that is not accrued holiday
            // pay, whatever its columns say.
            commonAdjustment.IsDeduction = false;
            commonAdjustment.IsAccruedHolidayPay = false;
            // Filled from ExcludeHourlyReports; the source table has no holiday-pay column of its
            // own.
            commonAdjustment.IsNotContributingToHolidayPay = dataReader.Read("ExcludeHourlyReports", false);

            // Sequence defaults to 0, which matches none of the numbers tested below, so every
            // sequence-based flag ends up false.
            var sequence       = dataReader.Read("Sequence", 0);
            commonAdjustment.IsAPension = dataReader.Read("Pension", false);
            commonAdjustment.IsAnAEO    = sequence.IsAOE();
            PopulateTermAndSportingTestimonation(commonAdjustment, sequence);
            PopulateFlexibleDrawdown(commonAdjustment, sequence);

            // TrivialType is read as a string, and only the three exact values compared in
            // PopulateTrivialCommutationPayments set a flag.
            PopulateTrivialCommutationPayments(commonAdjustment, dataReader.Read<string>("TrivialType"));

            return true;
        }


        /// <summary>
        /// Sets each flag to true only on an exact sequence match. Sequence 7902 gives
        /// IsTermination true and IsSportingTestimonial false, and any other value clears both.
        /// </summary>
        private static void PopulateTermAndSportingTestimonation(CommonAdjustment commonAdjustment, int elementSequenceNo)
        {
            commonAdjustment.IsTermination =
                elementSequenceNo == 7902;

            commonAdjustment.IsSportingTestimonial =
                elementSequenceNo == 7901;
        }

        /// <summary>
        /// Each flag covers a pair of sequence numbers. Sequence 1310 sets only IsFlexiDdPension,
        /// and a value outside all six clears all three flags.
        /// </summary>
        private static void PopulateFlexibleDrawdown(CommonAdjustment commonAdjustment, int elementSequenceNo)
        {
            commonAdjustment.IsFlexiDdDeathBenefit =
                elementSequenceNo == 1320 || elementSequenceNo == 1330;

            commonAdjustment.IsFlexiDdPension =
                elementSequenceNo == 1300 || elementSequenceNo == 1310;

            commonAdjustment.IsSeriousIllHealth =
                elementSequenceNo == 1340 || elementSequenceNo == 1350;
        }

        /// <summary>
        /// The comparison is case-sensitive and exact. A null or unmatched type leaves all three
        /// flags false, and one value can set at most one flag.
        /// </summary>
        private static void PopulateTrivialCommutationPayments(CommonAdjustment commonAdjustment,
            string trivialCommutationType)
        {
            commonAdjustment.IsTrivialCommutationPaymentTcls =
                trivialCommutationType == "TrivialCommutation";

            commonAdjustment.IsTrivialCommutationPaymentPersonalPension =
                trivialCommutationType == "SmallPersonal";

            commonAdjustment.IsTrivialCommutationPaymentOccPension =
                trivialCommutationType == "SmallOccupational";
        }

        public bool GetFactors(CommonCompany commonCompany)
        {
            // Passing false selects only the PayElement rows whose RateIsMultiplier is true.
            return PopulateItems(commonCompany, AdjustmentsQuery(false), PopulateCompanyFactors);
        }

        /// <summary>
        /// Row handler for GetFactors. StandardRate, read as an amount for adjustments, is taken as
        /// the multiplier here.
        /// </summary>
        private bool PopulateCompanyFactors(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            var commonFactor = commonCompany.CompanyFactors.Item(commonCompany.CompanyFactors.Count + 1, true, true);
            commonFactor.Code = dataReader.Read<string>("ElementCode");
            commonFactor.Description = dataReader.Read<string>("Description");
            commonFactor.Name = commonFactor.Description;
            commonFactor.Multiplier = dataReader.Read("StandardRate", decimal.Zero);
            // One StandardRate value fills both multipliers, so a rate of 1.5 makes Multiplier and
            // DailyMultiplier both 1.5.
            commonFactor.DailyMultiplier = commonFactor.Multiplier;
            // MultiplierIsDaily picks the rate basis, and a missing value falls back to the hourly
            // method.
            commonFactor.CalculationMethod = dataReader.Read("MultiplierIsDaily", false)
                ? CalculationMethod.MultipleOfDailyRate
                : CalculationMethod.MultipleOfHourlyRate;
            return true;
        }

        public bool GetRates(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetNarratives(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetEmployeeDefaults(CommonCompany commonCompany)
        {
            // Returns one row holding the number of payrolls, so PopulateEmployeeDefaults runs
            // once.
            string employeeDefaultsQuery = @"SELECT Count(*) AS NumberOfPayrolls
                        FROM
                        Payroll";
            return PopulateItems(commonCompany, employeeDefaultsQuery, PopulateEmployeeDefaults);
        }

        private bool PopulateEmployeeDefaults(CommonCompany commonCompany,
                                    OleDbDataReader dataReader)
        {
            
            // Always writes to index 1, so the company has a single defaults record.
            var employeeDefaults = commonCompany.EmployeeDefaults.Item(1, true, true);
            // Pay frequency is copied only when exactly one payroll exists. With two or more, no
            // single frequency applies and PayFrequency is left as it was.
            if (dataReader.Read<int>("NumberOfPayrolls") == 1)
            {
                employeeDefaults.PayFrequency =
                    DataExtensions.SelectDBValue<string>(ref _connection, "SELECT Frequency FROM Payroll", null).ToFrequency();
            }
            // Counts distinct PermitZeroGrossCalc values. If two payrolls both hold true, the
            // count is 1 and the value is copied; if they hold true and false, the count is 2 and
            // the setting is left alone.
            if(DataExtensions.SelectDBValue<int>(ref _connection, @"SELECT COUNT(*) AS NumberOfRows 
                                                                                                FROM (SELECT DISTINCT PermitZeroGrossCalc FROM Payroll) AS T", 0) == 1 )
            {
                // Safe to take the first row without ordering, since the check above proved every
                // payroll holds the same value.
                employeeDefaults.WithholdTaxRefundIfPayIsZero = DataExtensions.SelectDBValue<bool>(ref _connection, "SELECT PermitZeroGrossCalc FROM Payroll", false);
            }
            return true;
        }


        /// <summary>
        /// Totals the FPS rows for the tax year held in _12PayTaxYear. The query returns one
        /// aggregate row, so the row handler runs once.
        /// </summary>
        private void PopulateCompanyOpeningBalances(CommonCompany commonCompany)
        {
            // The ShPP totals are summed from the ASPP columns and aliased as ShPPRec and
            // ShPPComp, and the row handler reads those alias names.
            string companyOBDataQry = string.Format(@"SELECT SUM(SMPRecovered) AS SMPRec,
                               SUM(SMPCompensation) AS SMPComp,
                               SUM(SPPRecovered) AS SPPRec,
                               SUM(SPPCompensation) AS SPPComp,
                               SUM(SAPRecovered) AS SAPRec,
                               SUM(SAPCompensation) AS SAPComp,
                               SUM(SPBPRecovered) AS SPBPRec,
                               SUM(SPBPCompensation) AS SPBPComp,
                               SUM(ASPPRecovered) AS ShPPRec,
                               SUM(ASPPCompensation) AS ShPPComp,
                               SUM(CISSuffered) AS CISDeductions,
                               SUM(ApprenticeshipLevy) AS AppLevy
                         FROM FPS
                         WHERE PAYEYear = {0}", _12PayTaxYear);
            // Discards the bool that PopulateItems returns, so the caller gets no result from this
            // method.
            PopulateItems(commonCompany, companyOBDataQry, PopulateCompanyOpeningBalances);
        }

        /// <summary>
        /// Copies each summed column into OpeningBalances, with a default of zero passed to Read
        /// for every column.
        /// </summary>
        private bool PopulateCompanyOpeningBalances(CommonCompany commonCompany,
                                                            OleDbDataReader dataReader)
        {
            commonCompany.OpeningBalances.SapCompensation = dataReader.Read("SAPComp", decimal.Zero);
            commonCompany.OpeningBalances.SapRecovered = dataReader.Read("SAPRec", decimal.Zero);
            commonCompany.OpeningBalances.ShppCompensation = dataReader.Read("ShPPComp", decimal.Zero);
            commonCompany.OpeningBalances.ShppRecovered = dataReader.Read("ShPPRec", decimal.Zero);
            commonCompany.OpeningBalances.SmpCompensation = dataReader.Read("SMPComp", decimal.Zero);
            commonCompany.OpeningBalances.SmpRecovered = dataReader.Read("SMPRec", decimal.Zero);
            commonCompany.OpeningBalances.SpbpCompensation = dataReader.Read("SPBPComp", decimal.Zero);
            commonCompany.OpeningBalances.SpbpRecovered = dataReader.Read("SPBPRec", decimal.Zero);
            commonCompany.OpeningBalances.SppCompensation = dataReader.Read("SPPComp", decimal.Zero);
            commonCompany.OpeningBalances.SppRecovered = dataReader.Read("SPPRec", decimal.Zero);
            commonCompany.OpeningBalances.CISDeductionsSuffered = dataReader.Read("CISDeductions", decimal.Zero);
            commonCompany.OpeningBalances.ApprenticeshipLevy = dataReader.Read("AppLevy", decimal.Zero);

            return true;
        }

        public bool GetCostCentres(CommonCompany commonCompany)
        {
            return true;
        }


        /// <summary>
        /// Fills the fund and date details from the current row before
        /// PopulateEmployeeAEPensionContributions is called.
        /// </summary>
        private bool PopulateEmployeeAEDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            PopulateEmployeeAEPensionDetails(commonEmployee, dataReader);
            PopulateEmployeeAEPensionContributions(commonEmployee);

            // For an employee who has opted out or ceased contributions, stores the company's
            // auto-enrolment fund Id. Any null along the Company, AutoEnrolmentSettings or
            // PensionFund chain gives -1.
            if (commonEmployee.PensionDetails.HasOptedOut || commonEmployee.PensionDetails.HasCeasedContributions)
                
                commonEmployee.PensionDetails.PerviousPensionFundNo =
                commonEmployee.Company?.AutoEnrolmentSettings?.PensionFund?.Id ?? -1;
            return true;
        }

        /// <summary>
        /// Fields depend on one another, so the order matters: the fund code must be set before the
        /// adjustment-code lookup, and all three dates before PensionEffectiveDate.
        /// </summary>
        private bool PopulateEmployeeAEPensionDetails(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Resolves AEPensionCode, an element code, to that element's AEPensionFund for this
            // employee, with the fallback described in GetPensionFundCode.
            commonEmployee.PensionDetails.PensionFundCode =
                GetPensionFundCode(dataReader.Read<string>("AEPensionCode"), commonEmployee.Id);

            // Finds the employee's pension element that points to the resolved fund, so the fund
            // match below can tell apart company funds that share a code.
            var employeeAjustmentPensionCode = GetEmployeePensionAjustmentCode(commonEmployee.PensionDetails
                .PensionFundCode, commonEmployee.Id);

            // Matches a company fund on both fund code and adjustment code. If none matches,
            // PensionFundNo is 0, unlike the -1 fallback used for the previous fund number.
            commonEmployee.PensionDetails.PensionFundNo = commonEmployee.Company.PensionFunds
                                                              .FirstOrDefault(x => x.Code ==
                                                                                   commonEmployee.PensionDetails
                                                                                       .PensionFundCode &&
                                                                                   x.PensionAdjustmentCode ==
                                                                                   employeeAjustmentPensionCode)
                                                              ?.Id ??
                                                          0;

            // Whether the employee is in a pension depends only on a fund code having been found,
            // not on PensionFundNo.
            commonEmployee.PensionDetails.IsInAPension =
                !commonEmployee.PensionDetails.PensionFundCode.IsBlank();

            commonEmployee.PensionDetails.AutoEnrolmentStatus =
                dataReader.Read<string>("AEWorkerCategory").ToAeWorkerStatus();

            // Each date column is read twice. A blank or missing value is stored as
            // DateTime.MinValue, which PensionEffectiveDate treats as not set.
            commonEmployee.PensionDetails.DeferralDate =
                !dataReader.Read("AEPostponement", DateTime.MinValue).IsBlank()
                    ? dataReader.Read("AEPostponement", DateTime.MinValue)
                    : DateTime.MinValue;

            commonEmployee.PensionDetails.OptOutDate =
                !dataReader.Read("AEOptOut", DateTime.MinValue).IsBlank()
                    ? dataReader.Read("AEOptOut", DateTime.MinValue)
                    : DateTime.MinValue;

            commonEmployee.PensionDetails.OptOutReferenceNo =
                dataReader.Read<string>("AEOptOutRef");

            commonEmployee.PensionDetails.AutoEnrolmentDate =
                !dataReader.Read("AEDate", DateTime.MinValue).IsBlank()
                    ? dataReader.Read("AEDate", DateTime.MinValue)
                    : DateTime.MinValue;

            commonEmployee.PensionDetails.OptInDate =
                !dataReader.Read("AENoticeDate", DateTime.MinValue).IsBlank()
                    ? dataReader.Read("AENoticeDate", DateTime.MinValue)
                    : DateTime.MinValue;

            commonEmployee.PensionDetails.JoinDate =
                !dataReader.Read("AEJoinDate", DateTime.MinValue).IsBlank()
                    ? dataReader.Read("AEJoinDate", DateTime.MinValue)
                    : DateTime.MinValue;

            commonEmployee.PensionDetails.MemberOfQualifyingScheme =
                dataReader.Read("AEMemberOfQualifying", false);

            commonEmployee.PensionDetails.CeaseContributionsDate =
                !dataReader.Read("AECeasedContributions", DateTime.MinValue).IsBlank()
                    ? dataReader.Read("AECeasedContributions", DateTime.MinValue)
                    : DateTime.MinValue;

            commonEmployee.PensionDetails.AssessmentDate =
                !dataReader.Read("AEAssessment", DateTime.MinValue).IsBlank()
                    ? dataReader.Read("AEAssessment", DateTime.MinValue)
                    : DateTime.MinValue;

            commonEmployee.PensionDetails.WorksOutsideUK =
                dataReader.Read("AEOutsideUK", false);

            // Must come after OptInDate, JoinDate and AutoEnrolmentDate have been assigned above.
            commonEmployee.PensionDetails.PensionEffectiveDate =
                PensionEffectiveDate(commonEmployee.PensionDetails);

            return true;
        }

        /// <summary>
        /// Returns the earliest of the opt-in, join and auto-enrolment dates, ignoring any left at
        /// DateTime.MinValue.
        /// </summary>
        private DateTime PensionEffectiveDate(CommonEmployeePensionDetails pension)
        {
            // If only JoinDate and AutoEnrolmentDate are set, OptInDate is filtered out and the
            // earlier of the other two is returned.
            var allDates = new List<DateTime>
                {pension.OptInDate, pension.JoinDate, pension.AutoEnrolmentDate}
                .Where(x => x > DateTime.MinValue).ToList();

            // Min would throw on an empty list, so the count check returns DateTime.MinValue when
            // no date is set.
            return allDates.Count > 0 ? allDates.Min() : DateTime.MinValue;
        }

        /// <summary>
        /// Tries the fund of the element named by aePensioncode for this employee. If that yields
        /// nothing, it takes the fund of a pension element assigned to the employee.
        /// </summary>
        private string GetPensionFundCode(string aePensioncode, int employeeId)
        {
            var aePensionFundQuery = GetAEPensionFundCode(aePensioncode, employeeId);
            // Without an ORDER BY, TOP 1 takes whichever matching pension element the source
            // returns first when the employee has several.
            if (aePensionFundQuery.IsBlank())
            {
                return DataExtensions.SelectDBValue<string>(ref _connection, $@"SELECT TOP 1 PE.AEPensionFund 
                                                                            FROM PayElement AS PE INNER JOIN FixedPayElement AS FPE ON PE.ElementCode = FPE.ElementCode 
                                                                            WHERE PE.Pension AND FPE.EmployeeID = {employeeId}", null);
            }
            else
            {
                return aePensionFundQuery;
            }
        }

        private string GetAEPensionFundCode(string aePensioncode, int employeeId)
        {
            // Single quotes in the code are doubled so the value stays inside the SQL string
            // literal; a null code leaves the literal empty.
            return DataExtensions.SelectDBValue<string>(ref _connection,
                $@"SELECT PE.AEPensionFund 
                                                                            FROM PayElement AS PE INNER JOIN FixedPayElement AS FPE ON PE.ElementCode = FPE.ElementCode
                                                                            WHERE FPE.ElementCode = '{aePensioncode?.Replace("'", "''")}' AND FPE.EmployeeID = {employeeId}", null);
        }

        /// <summary>
        /// Takes a fund code (despite the parameter name) and returns the code of the employee's
        /// pension element assigned to that fund, or null when none is found.
        /// </summary>
        private string GetEmployeePensionAjustmentCode(string pensionAdjustmentcode, int employeeId)
        {
            return DataExtensions.SelectDBValue<string>(ref _connection,
                $@"SELECT FPE.ElementCode 
                                                                            FROM FixedPayElement AS FPE INNER JOIN PayElement AS PE ON FPE.ElementCode = PE.ElementCode
                                                                            WHERE PE.AEPensionFund = '{pensionAdjustmentcode?.Replace("'", "''")}' AND PE.Pension AND FPE.EmployeeID = {employeeId}", null);
        }

        #endregion
    }
}
