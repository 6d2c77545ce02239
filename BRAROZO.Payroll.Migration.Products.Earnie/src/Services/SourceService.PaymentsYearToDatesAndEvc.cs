/*
 * Reads year-to-date pay figures, EVC settings and nominal codes from an Earnie source database
 * over OleDb and copies them onto the common payroll model. Statutory pay totals are first taken
 * from the employee record's initial columns. They are then overwritten, together with tax, NI,
 * student loan and sporting or termination totals, by the highest-Counter EmployeePayments row for
 * the payroll year. A DatabaseYearVersion of 2025 or later gates the SNCP column both when the
 * query is built and when the row is read. The EVC lookups for employees and companies swallow
 * every exception.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Populate employee year to date amounts from the employee record
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="employeeReader"></param>
        private void PopulateEmployeeStatutoryPayYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            // Each statutory pay total comes from its Initial...YTD column on the employee row,
            // passing zero as the default; ShPP is taken from the InitialASPPYTD column.
            employeeYTD.SMP = employeeReader.Read("InitialSMPYTD", default(decimal));
            employeeYTD.SPP = employeeReader.Read("InitialSPPYTD", default(decimal));
            employeeYTD.SAP = employeeReader.Read("InitialSAPYTD", default(decimal));
            employeeYTD.ShPP = employeeReader.Read("InitialASPPYTD", default(decimal));
            employeeYTD.SPBP = employeeReader.Read("InitialSPBPYTD", default(decimal));

            // Only databases whose year version is 2025 or later are read for the SNCP column; for
            // earlier versions SNCP is left as it was on the object.
            if (employeeYTD.Employee.Company.DatabaseYearVersion >= 2025)
            {
                employeeYTD.SNCP = employeeReader.Read("InitialSNCPYTD", default(decimal));
            }
        }

        /// <summary>
        /// Overwrites the payroll year to date values from the latest payment
        /// </summary>
        /// <param name="employeeYTD"></param>
        private void OverwriteFromPayments(CommonEmployeeYearToDateValues employeeYTD)
        {
            // Builds a TOP 1 query over the standard payment column list; the list ends in a
            // space, so the optional ", SNCPYTD " and the FROM clause can be appended directly.
            string fields =
                "SELECT TOP 1 " + EmployeePaymentsDefaultFields() + " ";
            // This gate must stay in step with the one in OverwriteFromPaymentsStatutoryPayYTD,
            // which reads SNCPYTD under the same condition.
            if (employeeYTD.Employee.Company.DatabaseYearVersion >= 2025)
            {
                fields += ", SNCPYTD ";
            }
            // In Access SQL the backslash is integer division, so a PayrunPeriodNo of 2024012
            // gives 2024 and matches payroll year 2024. Sorting by Counter descending with TOP 1
            // keeps only the highest-Counter payment for that employee and year. The ids are
            // written straight into the SQL text.
            fields +=
                $@" FROM EmployeePayments
                       WHERE EmployeeNo = {employeeYTD.Employee.Id} AND PayrunPeriodNo \ 1000 = {employeeYTD.Employee.Payroll.Year}
                       ORDER BY Counter DESC ";
            // Passes the reader overload of OverwriteFromPayments as the row callback, so the
            // values found on the returned payment row replace those already on employeeYTD.
            PopulateItem(employeeYTD, fields, OverwriteFromPayments);
        }

        /// <summary>
        /// Override year to totals from payments
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="paymentReader"></param>
        private bool OverwriteFromPayments(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // Runs the five overwrite steps against the same payment row. Each step writes its own
            // set of properties, so the order does not change the outcome. Statutory pay read
            // earlier from the employee record is replaced here by the payment's values.
            OverwriteFromPaymentsStatutoryPayYTD(employeeYTD, paymentReader);
            OverwriteFromPaymentsStudentLoansYTD(employeeYTD, paymentReader);
            OverwriteFromPaymentsNIYTD(employeeYTD, paymentReader);
            OverwriteFromPaymentsTaxYTD(employeeYTD, paymentReader);
            OverwriteFromPaymentsSportingAndTestimonial(employeeYTD, paymentReader);
            // Always returns true; failures surface only as exceptions thrown by the reads.
            return true;
        }

        /// <summary>
        /// Overwrite the tax YTD values
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="paymentReader"></param>
        private void OverwriteFromPaymentsTaxYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // Taxable gross and tax paid are copied from the payment's GrossTaxableYTD and
            // TaxPaidYTD columns without adjustment.
            employeeYTD.TaxableGross = paymentReader.Read("GrossTaxableYTD", default(decimal));
            employeeYTD.TaxPaid = paymentReader.Read("TaxPaidYTD", default(decimal));
        }

        /// <summary>
        /// Overwrite the NIYTD values
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="paymentReader"></param>
        private void OverwriteFromPaymentsNIYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // Replaces any existing NI letter list with a new one holding a single entry numbered
            // 1. Only the NI code on the latest payment is kept, even if other letters were used
            // earlier in the year.
            employeeYTD.NILetterYTDTotals = new List<CommonNILetterYTDTotals>();
            CommonNILetterYTDTotals items = new CommonNILetterYTDTotals(){
                LetterNo = 1,
                NILetter = paymentReader.Read("NICode", default(string))?.Trim()
            };
            items.NIEarnings1A = paymentReader.Read("NIEarnings1aYTD", default(decimal));
            items.NIEarnings1B = paymentReader.Read("NIEarnings1bYTD", default(decimal));
            items.NIEarnings1C = paymentReader.Read("NIEarnings1cYTD", default(decimal));
            // NI-able gross is reduced by the employee's previous-employment taxable gross. For
            // example, a GrossNIableYTD of 30000 with 5000 from a previous employment gives 25000.
            items.GrossNIable = paymentReader.Read("GrossNIableYTD", default(decimal)) - employeeYTD.Employee.PreviousEmploymentGrossTaxable;
            // EmployeeNIYTD and EmployerNIYTD are also read again below for the employee-level
            // totals, so the letter entry and the overall totals hold the same figures.
            items.NIEE = paymentReader.Read("EmployeeNIYTD", default(decimal));
            items.NIER = paymentReader.Read("EmployerNIYTD", default(decimal));
            employeeYTD.NILetterYTDTotals.Add(items);

            employeeYTD.Class1A = paymentReader.Read("Class1AYTD", default(decimal));
            employeeYTD.GrossEmployeesNIPaid = paymentReader.Read("EmployeeNIYTD", default(decimal));
            employeeYTD.GrossEmployersNIPaid = paymentReader.Read("EmployerNIYTD", default(decimal));
            // The same previous-employment deduction is applied to the employee-level GrossNIable,
            // so it matches the single letter entry above.
            employeeYTD.GrossNIable = paymentReader.Read("GrossNIableYTD", default(decimal)) - employeeYTD.Employee.PreviousEmploymentGrossTaxable;
        }

        /// <summary>
        /// Overwrite the Sporting and Testimonial values
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="paymentReader"></param>
        private void OverwriteFromPaymentsSportingAndTestimonial(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // Sporting testimonial and termination totals are copied directly from their YTD
            // columns, with zero as the default.
            employeeYTD.TotalSportingTestimonial = paymentReader.Read("SportingTestimonialPaymentYTD", default(decimal));
            employeeYTD.TotalTermination = paymentReader.Read("TerminationPaymentYTD", default(decimal));
        }

        /// <summary>
        /// Overwrite the statutory pay YTD values
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="paymentReader"></param>
        private void OverwriteFromPaymentsStatutoryPayYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // Mirrors PopulateEmployeeStatutoryPayYTD but reads the payment's YTD columns,
            // overwriting the initial values. As there, ShPP is taken from the ASPP column.
            employeeYTD.SMP = paymentReader.Read("SMPYTD", default(decimal));
            employeeYTD.SPP = paymentReader.Read("SPPYTD", default(decimal));
            employeeYTD.SAP = paymentReader.Read("SAPYTD", default(decimal));
            employeeYTD.ShPP = paymentReader.Read("ASPPYTD", default(decimal));
            employeeYTD.SPBP = paymentReader.Read("SPBPYTD", default(decimal));

            // SNCPYTD is only added to the SELECT when this same version condition holds, so the
            // guard keeps older databases from being asked for a column the query never returned.
            if (employeeYTD.Employee.Company.DatabaseYearVersion >= 2025)
            {
                employeeYTD.SNCP = paymentReader.Read("SNCPYTD", default(decimal));
            }
        }

        /// <summary>
        /// Overwrite the student loan YTD values
        /// </summary>
        /// <param name="employeeYTD"></param>
        /// <param name="paymentReader"></param>
        private void OverwriteFromPaymentsStudentLoansYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // Student and postgraduate loan totals come from SLYearToDate and PGLYearToDate. The
            // StudentLoanYTD and PreviousStudentLoanYTD columns in the field list are not used
            // here.
            employeeYTD.StudentLoan = paymentReader.Read("SLYearToDate", default(decimal));
            employeeYTD.PostgraduateLoan = paymentReader.Read("PGLYearToDate", default(decimal));
        }

        /// <summary>
        /// Base fields to return for each EmployeePayment
        /// </summary>
        /// <returns></returns>
        private string EmployeePaymentsDefaultFields()
        {
            // Returns a fixed, comma-separated column list for EmployeePayments with no
            // interpolated values. It includes every column the overwrite methods read except
            // SNCPYTD, which is appended separately by version. The trailing space after the last
            // name keeps the next appended fragment from joining onto it.
            return $@"ActualPayTP,
                            ActualPayYTD,
                            AfterTaxAdditionsTP,
                            AfterTaxAdditionsYTD,
                            AfterTaxDeductionsTP,
                            AfterTaxDeductionsYTD,
                            AggregatedEarnings,
                            ASPPCumulativeTotalDays,
                            ASPPPaidDaysTP,
                            ASPPPaidTP,
                            ASPPReducedDaysTP,
                            ASPPReducedWeeksTP,
                            ASPPYTD,
                            AssumedPAEQualifyingTP,
                            AssumedPenPay,
                            AverageEarningsEdited,
                            AverageHoursEdited,
                            BeforeTaxAdditionsTP,
                            BeforeTaxAdditionsYTD,
                            BeforeTaxDeductionsTP,
                            BeforeTaxDeductionsYTD,
                            Class1ATP,
                            Class1AYTD,
                            ClockinSSP,
                            ContractDaysEdited,
                            ContractHoursEdited,
                            CostsProcessed,
                            Counter,
                            DateStamp,
                            DepartmentNo,
                            Director,
                            DirNormalNI,
                            EarningsAboveUSTTP,
                            EarningsAboveUSTYTD,
                            EERefundAmount,
                            EmployeeNITP,
                            EmployeeNIYTD,
                            EmployeeNo,
                            EmployerNITP,
                            EmployerNIYTD,
                            EmploymentStatus,
                            EnhancedHolidayTakenYTD,
                            EnhancedRateEdited,
                            ERRefundAmount,
                            FasterPaymentSent,
                            FreepayTP,
                            FreepayYTD,
                            GrossNIableTP,
                            GrossNIableYTD,
                            GrossTaxableTP,
                            GrossTaxableYTD,
                            HasRequestedZeroHours,
                            HolidayAccrued,
                            HolidayAccruedYTD,
                            HolidayAverageHoursPerWeek,
                            HolidayAvgWeeklyEarnings,
                            HolidayContractDaysPerWeek,
                            HolidayContractHoursPerWeek,
                            HolidayContractTaken,
                            HolidayEnhancedEntitlement,
                            HolidayEnhancedRate,
                            HolidayEnhancedRemaining,
                            HolidayEnhancedTaken,
                            HolidayLeftYTD,
                            HolidayPeriod,
                            HolidayRateTP,
                            HolidayTakenTP,
                            HolidayTakenYTD,
                            HolidayValueTP,
                            HolidayValueYTD,
                            InitHolidayAverageHoursPerWeek,
                            InitHolidayContractDaysPerWeek,
                            InitHolidayContractHoursPerWeek,
                            InitialHolidayAvgWeeklyEarnings,
                            InitialHolidayEnhancedRate,
                            InitialNIEarnings1aTP,
                            InitialNIEarnings1bTP,
                            InitialNIEarnings1cTP,
                            InitialNIEarnings1dTP,
                            InitialNIEesTP,
                            InitialNIErsTP,
                            IrishCutOffPoint,
                            IrishNoWeeksPRSI,
                            IrishPRSIRate,
                            IrishTaxCodeAllowance,
                            IsOnStrike,
                            IsPaymentToNonIndividual,
                            LastPaid,
                            LastPeriodWeeklyPaid,
                            LGPS50,
                            LGPSPensionablePay,
                            LGPSPercent,
                            NeedsW2MRoutine,
                            NetPayTP,
                            NetPayYTD,
                            NIAdjEmployee,
                            NIAdjEmployer,
                            NIAdjPayBill,
                            NIAdjusted,
                            NICode,
                            NIEarnings1aErsTP,
                            NIEarnings1aErsYTD,
                            NIEarnings1aTP,
                            NIEarnings1aYTD,
                            NIEarnings1bErsTP,
                            NIEarnings1bErsYTD,
                            NIEarnings1bTP,
                            NIEarnings1bYTD,
                            NIEarnings1cErsTP,
                            NIEarnings1cErsYTD,
                            NIEarnings1cTP,
                            NIEarnings1cYTD,
                            NIEarnings1dErsTP,
                            NIEarnings1dErsYTD,
                            NIEarnings1dTP,
                            NIEarnings1dYTD,
                            NIEarningsAboveUEL,
                            NIEarningsFUSTtoUEL,
                            NIEarningsLELtoST,
                            NIEarningsPTtoFUST,
                            NIEarningsSTtoPT,
                            NIEarningsUptoLEL,
                            NIHolidayExclCM,
                            NIHolidayPeriods,
                            NIHolidayStoredFull,
                            NIHolidayTotal,
                            NIPeriods,
                            NIRebateEETP,
                            NIRebateEEYTD,
                            NIRebateTP,
                            NIRebateYTD,
                            OffPayrollWorker,
                            OffPayrollWorkerPaysERsNI,
                            OptOutDate,
                            OptOutPensionFundNo,
                            OptOutRef,
                            OvertimeHoursPayTP,
                            OvertimeHoursTP,
                            PAEQualifyingEarningsTP,
                            PaidUpTo,
                            PayBillTP,
                            PayMethod,
                            PayrollDate,
                            PayrunPeriodNo,
                            PensionableEarningsTP,
                            PGLEngaged,
                            PGLRefundThisPeriod,
                            PGLThisPeriod,
                            PGLYearToDate,
                            PreviousEmploymentGrossTaxable,
                            PreviousEmploymentTaxPaid,
                            PreviousPGLYearToDate,
                            PreviousStudentLoanYTD,
                            QualifyingEarningsTP,
                            RandomString,
                            ReducedSAPWeeksTP,
                            ReduceSalaryByHoliday,
                            RoundingBFTP,
                            RoundingCFTP,
                            RTIField168,
                            RTIField171,
                            RTIField172,
                            RTIField173,
                            RTIField174,
                            RTIField58A,
                            RTIField58B,
                            RTIField59,
                            RTIField60,
                            RTIField60A,
                            RTIField60B,
                            RTIField60YTD,
                            RTIField61,
                            RTIField61YTD,
                            RTIField62,
                            RTIField65,
                            RTIField65YTD,
                            SalaryPaidTP,
                            SalaryYTD,
                            SAPPaidTP,
                            SAPYTD,
                            SCONNo,
                            ShPPCumulativeHighWeeks,
                            ShPPCumulativeTotalWeeks,
                            ShPPHighWeeksTP,
                            ShPPPaidWeeksTP,
                            SickDaysPaidTP,
                            SLThisPeriod,
                            SLYearToDate,
                            SMPCumulativeHighWeeks,
                            SMPCumulativeTotalWeeks,
                            SMPHighWeeksTP,
                            SMPPaidTP,
                            SMPPaidWeeksTP,
                            SMPYTD,
                            SPBPPaidTP,
                            SPBPYTD,
                            SportingTestimonialPaymentTP,
                            SportingTestimonialPaymentYTD,
                            SPPPaidTP,
                            SPPYTD,
                            SSPHoldingValue,
                            SSPPaidTP,
                            SSPPatternWeekNo,
                            SSPYTD,
                            StatutoryType,
                            StudentLoanEngaged,
                            StudentLoanPlanType,
                            StudentLoanRefund,
                            StudentLoanTP,
                            StudentLoanYTD,
                            TaxableEarningsYTD,
                            TaxableTP,
                            TaxCode,
                            TaxCreditDaysTP,
                            TaxCreditEngaged,
                            TaxCreditIDLastUsed,
                            TaxCreditPaidUpTo,
                            TaxCreditTP,
                            TaxCreditYTD,
                            TaxNiOverride,
                            TaxPaidTP,
                            TaxPaidYTD,
                            TaxPeriods,
                            TaxVersionNo,
                            TerminationPaymentTP,
                            TerminationPaymentYTD,
                            TNOverrideStatus,
                            TotalHoursPayTP,
                            TotalHoursPayYTD,
                            TotalHoursTP,
                            TPPensionablePay,
                            TPPensionTier,
                            Under21NISplit,
                            VATReverseChargeAmount,
                            VATReverseChargeEnabled,
                            VATReverseChargeYTD,
                            Week1,
                            WeeklyPay,
                            WeeklyPayFrequency ";
        }

        /// <summary>
        /// Populate the employee evc setting properties
        /// </summary> 
        /// <param name="commonEmployee"></param>
        private void PopulateEmployeeEvcSettings(CommonEmployee commonEmployee)
        {
            // Any exception from building, running or reading the query is discarded, so
            // EVCSettings keeps whatever values it already had or was given before the failure.
            try
            {
                // Selects the employee's EVC identifier, request dates and don't-send flag from
                // Employees2, keyed by the employee number written into the SQL text.
                string fields =
                $@"SELECT EmployeeUID,
                                       EVCDateRequestedData,
                                       EVCDateRequestedDelete,
                                       EVCDateRequestedDontSend,
                                       EVCDontSendData
                                FROM Employees2
                                WHERE EmployeeNo = {commonEmployee.Id} ";
                // Hands the employee's existing EVCSettings object to PopulateItem as the target,
                // with PopulateEmployeeEvcDetail filling it from the row.
                PopulateItem(commonEmployee.EVCSettings, fields, PopulateEmployeeEvcDetail);
            }
            catch (Exception)
            {
                // ignore errors
            }
        }

        /// <summary>
        /// Populate detail fields in the common EVC settings of the CommonEmployee object
        /// </summary>
        /// <param name="commonEvcSettings"></param>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private bool PopulateEmployeeEvcDetail(CommonEmployeeEVCSettings commonEvcSettings, OleDbDataReader dataReader)
        {
            try
            {
                // Each field is assigned in turn, so an exception partway through leaves the
                // earlier fields set and the later ones unchanged.
                commonEvcSettings.EvcId = dataReader.Read("EmployeeUID", default(string));
                // Request dates are read with DateTime's default and passed through
                // ConvertToNullable before they are stored in the nullable LastActioned
                // properties.
                commonEvcSettings.RightToRestrictLastActioned = dataReader.Read("EVCDateRequestedDontSend", default(DateTime)).ConvertToNullable();
                // Unlike delete and SAR, the restrict flag is read from its own column, defaulting
                // to false, rather than derived from the don't-send date.
                commonEvcSettings.RightToRestrict = dataReader.Read("EVCDontSendData", false);
                commonEvcSettings.RightToDeleteLastActioned = dataReader.Read("EVCDateRequestedDelete", default(DateTime)).ConvertToNullable();
                // The delete and SAR flags are derived from whether a request date survived the
                // nullable conversion: a date means true, no date means false.
                commonEvcSettings.RightToDelete = commonEvcSettings.RightToDeleteLastActioned.HasValue;
                commonEvcSettings.RightToSARLastActioned = dataReader.Read("EVCDateRequestedData", default(DateTime)).ConvertToNullable();
                commonEvcSettings.RightToSAR = commonEvcSettings.RightToSARLastActioned.HasValue;
                // Returns true whether or not the reads succeed, so a bad row never signals
                // failure to the caller.
                return true;
            }
            catch (Exception)
            {
                // ignore errors
                return true;
            }
        }

        /// <summary>
        /// Populates the EVC details for the selected CommonCompany
        /// </summary>
        /// <param name="commonCompany"></param>
        private void PopulateCompanyEvcDetails(CommonCompany commonCompany)
        {
            // All errors are swallowed, leaving the company's EVC settings as they were if the
            // lookup fails.
            try
            {
                // Reads the company's EVC opt-in status, external identifier and last change date
                // from Companies, keyed by the company id.
                string fields =
                $@"SELECT EVCOptInStatus, CompanyExternalUId, EVCOptInLastChangedDate
                                FROM Companies
                                WHERE ID = {commonCompany.Id} ";

                OleDbConnection dataObject = null;
                // Opens a separate connection to the configured company-config location rather
                // than the source used by PopulateItem.
                if (OpenConnection(ref dataObject, _configuration.CompanyConfigLocation))
                {
                    OleDbDataReader dataReader = null;
                    // The row is read only if OpenReader reports success with the first row
                    // already read; otherwise the EVC settings are left untouched.
                    if (dataObject.OpenReader(ref dataReader, fields, readFirstRow: true))
                    {
                        commonCompany.EVCSettings.EvcId = dataReader.Read("CompanyExternalUId", default(string));
                        // Opt-in uses true as its default, unlike the false default used for the
                        // employee restrict flag.
                        commonCompany.EVCSettings.OptIn = dataReader.Read("EVCOptInStatus", true);
                        commonCompany.EVCSettings.LastOptInStatusChanged = dataReader.Read("EVCOptInLastChangedDate", default(DateTime)).ConvertToNullable();
                    }

                    // The reader is closed after the row check whether or not a row was read, and
                    // the connection is closed after the open check whether or not it opened.
                    dataReader.CloseReader();
                }
                dataObject.CloseConnection();
            }
            catch (Exception)
            {
                // ignore errors
            }
        }

        /// <summary>
        /// Populate all nominal codes associated with a given CostCentre of "0" and element starting with "P"
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetNominalCodes(CommonCompany commonCompany)
        {
            // Returns PopulateItems' result. The query joins each cost nominal to its NominalList
            // entry and keeps only elements whose first character is 'P' with cost centre 0.
            // PopulateNominalCode handles each returned row.
            return PopulateItems(commonCompany,
                @"SELECT CostNominals.Element,
                    CostNominals.CostCentre,
                    NominalList.Nominal,
                    NominalList.ID,
                    NominalList.NominalDescription
                FROM CostNominals 
                INNER JOIN NominalList ON CostNominals.Nominal = NominalList.ID
                WHERE LEFT(CostNominals.Element,1) = 'P' AND CostNominals.CostCentre = 0",
                PopulateNominalCode
                );
        }
    }
}
