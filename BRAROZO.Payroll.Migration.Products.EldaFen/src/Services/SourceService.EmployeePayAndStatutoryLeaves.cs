/*
 * Loads an employee's standard pay rates, recurring adjustments, loans and statutory leave records
 * from the source database into the common payroll model, as one part of the SourceService class.
 * Each public Get method builds a SQL query filtered on commonEmployee.Id and passes it, with a
 * per-row Populate callback, to PopulateItems. Each callback returns true. The callbacks resolve
 * codes against CompanyRates and CompanyAdjustments on commonEmployee.Payroll.Company, so those
 * company lists must already be filled, and a source row whose number has no company match adds
 * nothing. New entries are appended to the employee's collections at index Count + 1, and
 * EmployeeDefaultFields separately supplies a column list for reading Employees rows.
 */
using DataExtensions = BRAROZO.Payroll.Migration.Products.Earnie.Extensions.DataExtensions;
using Extensions = BRAROZO.Payroll.Migration.Products.EldaFen.Extensions.Extensions;
using System;
using System.Linq;
using System.Data.OleDb;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    using BRAROZO.Payroll.Migration.CommonAPI;
    using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
    using Payroll = BRAROZO.Payroll.Migration.CommonAPI.Payroll;

    /// <summary>Service class to get migration source data.</summary> 
    public partial class SourceService
    {
        /// <summary>Get needed employee table fields.</summary>
        private string EmployeeDefaultFields()
        {
            // Returns a column list rather than a full statement, for a caller to place after
            // SELECT over the Employees table. EmployeeNo is written as Employees.EmployeeNo
            // because the two trailing subqueries read StudentLoans, which has its own EmployeeNo,
            // and are tied to the outer row through it. InitialASPPYTD is read under the name
            // InitialShPPYTD. SLPlan is the lowest Plan among current Type 1 rows, where current
            // means Engaged is true, EndDate is after now, or EndDate equals CDate(0); with no
            // such row MIN yields null. HasPGL counts current Type 2 rows, so it is 0 when there
            // are none.
            return @"AccessLevel,
                     ActiveStatus,
                     ActualPayCM,
                     Address1,
                     Address2,
                     Address3,
                     Address4,
                     Address5,
                     Advanced,
                     AKA,
                     AnnualHolidayEntitlement,
                     ApprenticeshipEndDate,
                     ASPPCM,
                     ASPPDaysDue,
                     ASPPDaysPaid,
                     ASPPPartnerForename,
                     ASPPPartnerForename2,
                     ASPPPartnerNINumber,
                     ASPPPartnerSurname,
                     ASPPReducedDays,
                     ASPPReducedWeeks,
                     BankAccountName,
                     BankAccountNo,
                     BankReference,
                     BankSortCode,
                     BankSpare1,
                     BankSpare2,
                     BusinessType,
                     CarryOverEntitlement,
                     ChangedOn,
                     CISName,
                     Class1A,
                     Class1ALY,
                     Class1APeriod,
                     Class1APeriodLY,
                     CompanyBankFrom,
                     CompanyRegNo,
                     Country,
                     CRateAnomaly,
                     CurrentDirector,
                     CurrentNIRate,
                     CurrentNotionalSalary,
                     CurrentPayFrequency,
                     CurrentPayMethod,
                     CurrentSalary,
                     CurrentSalaryRounded,
                     CurrentSickPaidLength,
                     CurrentSickPeriodLength,
                     CurrentSickPeriodStarted,
                     CurrentTaxCode,
                     DepartmentNo,
                     DirectorAppropriatePension,
                     DirectorSince,
                     DirNormalNI,
                     Dirty,
                     DOB,
                     EEACitizen,
                     EffectiveDateP6,
                     EffectiveDateP9,
                     EMailAddress,
                     EMailPassword,
                     EmployeeCode,
                     EmployeeNICM,
                     Employees.EmployeeNo,
                     EmployerNICM,
                     EmploymentStatus,
                     EPM6ModScheme,
                     FinishDate,
                     FirstPayment,
                     Flagged,
                     FLNPCategory,
                     Forename1,
                     Forename2,
                     FPSNewStarterSent,
                     FPSSent,
                     FreepayCM,
                     GrossNIableCM,
                     GrossTaxableCM,
                     HolidayAccrualBasis,
                     HolidayAccrued,
                     HolidayAllowance,
                     HolidayDiaryValue,
                     HolidayLeft,
                     HolidayPeriod,
                     HolidayRate,
                     HolidayRateBasis,
                     IncludeAddressInRTI,
                     IncludeOnTimesheet,
                     InitialActualPayYTD,
                     InitialASPPYTD AS InitialShPPYTD,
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
                     InitialRoundingBF,
                     InitialRoundingCF,
                     InitialSalaryYTD,
                     InitialSAPYTD,
                     InitialSMPWeeksPaid,
                     InitialSMPYTD,
                     InitialSPPYTD,
                     InitialSSPCurrentWeek,
                     InitialSSPYTD,
                     InitialStudentLoan,
                     InitialTaxableEarningsYTD,
                     InitialTaxCredit,
                     InitialTaxPaidYTD,
                     IPBPayFrequency,
                     IrregularPayments,
                     IsOnHold,
                     KITDaysTaken,
                     LastFPSEmployeeCode,
                     LastPaid,
                     LastPayRun,
                     LastPeriodWeeklyPaid,
                     LastSMPHighWeeks,
                     LastSMPTotalWeeks,
                     LastSSPRotaWeeks,
                     LastYearPaid,
                     Male,
                     MaritalStatus,
                     MobileNo,
                     NeedsMonthlyReset,
                     NetPayCM,
                     NewEmployee,
                     NIAdjEEHold,
                     NIAdjEERebateHold,
                     NIAdjERHold,
                     NIAdjERRebateHold,
                     NIAdjPayBillHold,
                     NIAdjusted,
                     NINo,
                     NIRateWarnings,
                     NIRebateCM,
                     NIRebateEECM,
                     OffPayrollWorker,
                     OldNIRate,
                     OverwriteDiaryHoliday,
                     P45CertNo,
                     P45JobTitle,
                     P45NoPayUntilApril,
                     P45PrevLeft,
                     P45PrevPAYEOffice,
                     P45PrevPAYERef,
                     P45PrevPeriod,
                     P45PrevTaxCode,
                     P45Printed,
                     P45Sent,
                     P45ShowDetails,
                     P45TaxTDDiffers,
                     P45TaxTDDiffVal,
                     P45Type,
                     P46ExPatSection,
                     P46ExPatSent,
                     P46PenAnnualPension,
                     P46PenPensionStartDate,
                     P46PenPrevEmployer,
                     P46PenReceivingPension,
                     P46PenRecentlyBereaved,
                     P46PenSent,
                     P46PenTCAmount,
                     P46PenTCDtlSent,
                     P46PenTCLS,
                     P46PenTCLumpOcc,
                     P46PenTCLumpPersonal,
                     P46Section,
                     P46Sent,
                     PaidUpTo,
                     PartnerDeceased,
                     PartnerLeaveEnd,
                     PartnerLeaveStart,
                     PartnershipUTR,
                     PartnerWeeksTaken,
                     PassportNo,
                     PayAgain,
                     PayAnnually,
                     PhoneNo,
                     Photo,
                     PPWorkerGroupID,
                     PrevEmplSickEnded,
                     PrevEmplSickWeeks,
                     PreviousEmploymentGross,
                     PreviousEmploymentGrossLY,
                     PreviousEmploymentTaxPaid,
                     PreviousEmploymentTaxPaidLY,
                     RemoteEID,
                     RoundingActive,
                     RTIASPPPartnerDetailsSent,
                     RTIDirectorAppointedSent,
                     RTILeaveDate,
                     RTILeaveDateSent,
                     RTILeavePeriod,
                     RTINewEmployee,
                     RTIPaymentAfterLeaving,
                     RTISendLeaveDate,
                     SalaryCM,
                     SalaryReduction,
                     SalaryReductionApplies,
                     SAPCM,
                     SAPUnpaidWeeks,
                     SCONNo,
                     ShPPConfigured,
                     ShPPMaxWeeks,
                     ShPPStartDate,
                     ShPPWeeksPaid,
                     SMPAveragePay,
                     SMPAveragePay5,
                     SMPCalculatedValue,
                     SMPCM,
                     SMPEWC,
                     SMPHolding,
                     SMPHoldingLP,
                     SMPMaxPeriods,
                     SMPStartDate,
                     SPChildsDoB,
                     SPPCM,
                     SSPCM,
                     SSPHoldingValue,
                     SSPQualifyingPattern,
                     StartDate,
                     StatutoryType,
                     Surname,
                     SWPayGroup,
                     TaxableEarningsCM,
                     TaxCodeUpdated,
                     TaxCreditCM,
                     TaxCreditDaysOffset,
                     TaxCreditEngaged,
                     TaxPaidCM,
                     Title,
                     UniqueTaxRef,
                     UseWorkPeriods,
                     VATNo,
                     VerificationNo,
                     VerifiedDate,
                     Week1,
                     Week53Run,
                     WeeklyContractedHours,
                     WorkerPaysERsNI,
                     (SELECT MIN(StudentLoans.Plan) 
                      FROM StudentLoans WHERE Type = 1 AND EmployeeNo = Employees.EmployeeNo AND (Engaged = True OR EndDate > NOW() OR EndDate = CDate(0)) 
                      ) AS SLPlan,
                     (SELECT COUNT(StudentLoans.Type) FROM StudentLoans WHERE Type = 2 AND EmployeeNo = Employees.EmployeeNo AND (Engaged = True OR EndDate > NOW() OR EndDate = CDate(0))) AS HasPGL";
        }

        /// <summary>Get employee rates.</summary>
        public bool GetEmployeeRates(Payroll.CommonEmployee commonEmployee)
        {
            // Keeps only rows where at least one of the ten FactorNo slots equals 1. The filter
            // does not say which slot matched, so PopulateEmployeeRate repeats the check slot by
            // slot. The Id is written directly into the SQL text.
            string query = string.Format(
                    @"SELECT 
                                EmployeeNo, 
                                RateNo, 
                                Hours, Hours2, Hours3, Hours4, Hours5, Hours6, Hours7, Hours8, Hours9, Hours10,
                                FactorNo, FactorNo2, FactorNo3, FactorNo4, FactorNo5, FactorNo6, FactorNo7, FactorNo8, FactorNo9, FactorNo10,
                                Rate
                            FROM EmployeeStandardRates
                            WHERE (FactorNo = 1 OR FactorNo2 = 1 OR  FactorNo3 = 1 OR  FactorNo4 = 1 OR  FactorNo5 = 1 OR  FactorNo6 = 1 OR  FactorNo7 = 1 OR  FactorNo8 = 1 OR  FactorNo9 = 1 OR  FactorNo10 = 1)  and EmployeeNo = {0}",
                    commonEmployee.Id);

            // Each row read is handed to PopulateEmployeeRate, which can add several employee
            // rates from one row.
            return this.PopulateItems(commonEmployee, query, PopulateEmployeeRate);
        }

        /// <summary>Get employee rates items</summary>
        private bool PopulateEmployeeRate(Payroll.CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            string siffix;
            // Walks the ten slot columns of one row. Slot 1 has no suffix and slots 2 to 10 append
            // their number, so index 3 reads FactorNo3 and Hours3.
            for (int index = 1; index <= 10; index++)
            {
                siffix = index == 1 ? string.Empty : index.ToString();

                // Only slots with a factor of exactly 1 become employee rates. For a row with
                // FactorNo = 1 and FactorNo3 = 1, slots 1 and 3 pass and two rates are added, one
                // with Hours and one with Hours3.
                if (dataReader.Read<decimal>("FactorNo" + siffix) == decimal.One)
                {
                    // RateNo is read for each slot but is the same for the whole row, so every
                    // passing slot resolves to the same company rate. If no company rate has that
                    // Id, the slot is skipped without error.
                    Payroll.CommonRate commonRate = commonEmployee.Payroll.Company.CompanyRates.FirstOrDefault(compRate => compRate.Id == dataReader.Read<int>("RateNo"));

                    if (commonRate != null)
                    {
                        // Requests a new, added entry one past the current count, so successive
                        // rates take positions 1, 2, 3 and so on.
                        Payroll.CommonEmployeeRate commonEmployeeRate = commonEmployee.EmployeeRates.Item(commonEmployee.EmployeeRates.Count + 1, create: true, add: true);

                        // Hours come from the matching slot, while Value comes from the single
                        // Rate column. In the example above, both added rates share one Value but
                        // carry their own hours.
                        commonEmployeeRate.Hours = dataReader.Read<decimal>("Hours" + siffix);
                        commonEmployeeRate.Value = dataReader.Read<decimal>("Rate");
                        commonEmployeeRate.Code = commonRate.Code;
                    }
                }
            }

            // Returns true whatever was added, including when no slot passed or no company rate
            // matched.
            return true;
        }

        /// <summary>Get employee adjustments.</summary>
        public bool GetEmployeeAdjustments(Payroll.CommonEmployee commonEmployee)
        {
            // Selects standard adjustments whose company adjustment is not a benefit in kind, has
            // Classification 0 and is not of the Loan subtype. GetEmployeeLoans uses the same
            // filters but requires the Loan subtype, so each row goes to only one of the two
            // lists.
            string query = string.Format(
                    @"SELECT 
                                    ESA.EmployeeNo, 
                                    ESA.AdjustmentNo, 
                                    ESA.Standard
                            FROM EmployeeStandardAdjustments AS ESA INNER JOIN CompanyAdjustments AS CA ON ESA.AdjustmentNo = CA.AdjustmentNo
                            WHERE CA.BenefitInKind = false AND CA.Classification = 0  and ESA.EmployeeNo = {0} AND CA.SubClassification <> {1}",
                    commonEmployee.Id,
                    (int)CommonAdjustmentSubType.Loan
                );

            return this.PopulateItems(commonEmployee, query, PopulateEmployeeAdjustment);
        }

        /// <summary>Get employee adjustments items</summary>
        private bool PopulateEmployeeAdjustment(Payroll.CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            // Looks up the company adjustment by AdjustmentNo. A row whose number is not in
            // CompanyAdjustments is dropped.
            Payroll.CommonAdjustment commonAdjustment = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Id == dataReader.Read<int>("AdjustmentNo"));

            if (commonAdjustment != null)
            {
                // Appended at Count + 1, in the same way as rates, and linked to the company
                // adjustment it matched.
                Payroll.CommonEmployeeAdjustment commonEmployeeAdjustment = commonEmployee.EmployeeAdjustments.Item(commonEmployee.EmployeeAdjustments.Count + 1, create: true, add: true);
                commonEmployeeAdjustment.AdjustmentNo = dataReader.Read<int>("AdjustmentNo");
                commonEmployeeAdjustment.Value = dataReader.Read<decimal>("Standard");
                commonEmployeeAdjustment.Code = commonAdjustment.Code;
                commonEmployeeAdjustment.Adjustment = commonAdjustment;
                commonEmployeeAdjustment.IsNetToGross = commonAdjustment.IsNetToGross;
                // A net-to-gross adjustment keeps its standard amount as the target net value, and
                // any other adjustment gets zero. For example, a Standard of 50 gives a target of
                // 50 only when the company adjustment is net-to-gross.
                commonEmployeeAdjustment.TargetNetToGrossValue = commonEmployeeAdjustment.IsNetToGross ? commonEmployeeAdjustment.Value : decimal.Zero;
            }

            return true;
        }

        /// <summary>Get employee loans.</summary>
        public bool GetEmployeeLoans(Payroll.CommonEmployee commonEmployee)
        {
            // Reads only Loan-subtype adjustments, with the same BenefitInKind and Classification
            // filters as GetEmployeeAdjustments. Only loans whose outstanding balance is not zero
            // are read, so fully repaid loans are not carried over.
            string query = string.Format(
                    @"SELECT 
                                ESA.AdjustmentNo, 
                                ESA.IssueDate, 
                                ESA.DeductionAmount, 
                                ESA.OriginalAmount, 
                                ESA.OutstandingBalance,
                                ESA.Reference
                            FROM EmployeeStandardAdjustments AS ESA INNER JOIN CompanyAdjustments AS CA ON ESA.AdjustmentNo = CA.AdjustmentNo
                            WHERE CA.BenefitInKind = false AND CA.Classification = 0  and ESA.EmployeeNo = {0} AND CA.SubClassification = {1} AND
                                  (ESA.OutstandingBalance <> 0 OR ESA.OutstandingBalance <> 0)",
                    commonEmployee.Id,
                    (int)CommonAdjustmentSubType.Loan
                );

            return this.PopulateItems(commonEmployee, query, PopulateEmployeeLoan);
        }

        /// <summary>Get employee loans items</summary>
        private bool PopulateEmployeeLoan(Payroll.CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            // The company adjustment supplies only the Code. A loan whose AdjustmentNo is not in
            // CompanyAdjustments is skipped.
            Payroll.CommonAdjustment commonAdjustment = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Id == dataReader.Read<int>("AdjustmentNo"));

            if (commonAdjustment != null)
            {
                Payroll.CommonEmployeeLoan commonEmployeeLoan = commonEmployee.Loans.Item(commonEmployee.Loans.Count + 1, create: true, add: true);
                commonEmployeeLoan.IssueDate = dataReader.Read<DateTime>("IssueDate");
                commonEmployeeLoan.PeriodAmount = dataReader.Read<decimal>("DeductionAmount");
                commonEmployeeLoan.LoanAmount = dataReader.Read<decimal>("OriginalAmount");
                commonEmployeeLoan.Code = commonAdjustment.Code;
                commonEmployeeLoan.Reference = dataReader.Read<string>("Reference");
                // The amount already repaid is derived from the two source totals. An original
                // amount of 1200 with 450 outstanding gives PreviouslyPaid 750. OutstandingBalance
                // itself is not copied to the loan.
                commonEmployeeLoan.PreviouslyPaid = dataReader.Read<decimal>("OriginalAmount") - dataReader.Read<decimal>("OutstandingBalance");
            }

            return true;
        }

        /// <summary>Get employee statutory leaves.</summary>
        public bool GetEmployeeStatutoryLeaves(Payroll.CommonEmployee commonEmployee)
        {
            // Reads the statutory leave columns of the one Employees row for this employee. The
            // ASPP columns are renamed to ShPP names, so all shared parental data is read under
            // one prefix. The Id is joined onto the SQL text by concatenation, and the format
            // string has no placeholders.
            string query = string.Format(
                    @"SELECT ASPPCM               AS ShPPCM,
                                   ASPPDaysDue          AS ShPPDaysDue,
                                   ASPPDaysPaid         AS ShPPDaysPaid,
                                   ASPPPartnerForename  AS ShPPPartnerForename,
                                   ASPPPartnerForename2 AS ShPPPartnerForename2,
                                   ASPPPartnerNINumber  AS ShPPPartnerNINumber,
                                   ASPPPartnerSurname   AS ShPPPartnerSurname,
                                   ASPPReducedDays      AS ShPPReducedDays,
                                   ASPPReducedWeeks     AS ShPPReducedWeeks,
                                   SAPCM,
                                   SAPUnpaidWeeks,
                                   ShPPConfigured,
                                   ShPPMaxWeeks,
                                   ShPPStartDate,
                                   ShPPWeeksPaid,
                                   SMPAveragePay,
                                   SMPAveragePay5,
                                   SMPCalculatedValue,
                                   SMPCM,
                                   SMPEWC,
                                   SMPHolding,
                                   SMPHoldingLP,
                                   SMPMaxPeriods,
                                   SMPStartDate,
                                   SPChildsDoB,
                                   SPPCM,
                                   StatutoryType
                              FROM Employees
                              WHERE EmployeeNo = " + commonEmployee.Id);

            return this.PopulateItems(commonEmployee, query, PopulateEmployeeStatutoryLeaves);
        }

        /// <summary>Get employee statutory leaves items</summary>
        private bool PopulateEmployeeStatutoryLeaves(Payroll.CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            // StatutoryType is cast directly to BusinessStatutoryLeaveTypes. A stored number that
            // matches none of the tested members skips both branches below.
            BusinessStatutoryLeaveTypes leaveType = (BusinessStatutoryLeaveTypes)dataReader.Read<int>("StatutoryType");
            // Maternity and adoption use the SMP columns in every year, but paternity and
            // paternity adoption use them only when the company year is before 2024. For example,
            // a paternity record in a 2023 company is added here if IsStatutoryLeaveInDate accepts
            // its SMPStartDate and SMPMaxPeriods. In a 2024 company the same record fails this
            // test and is left to the 2024 onward step below.
            if ((leaveType == BusinessStatutoryLeaveTypes.Maternity || leaveType == BusinessStatutoryLeaveTypes.Adoption
                || ((leaveType == BusinessStatutoryLeaveTypes.Paternity || leaveType == BusinessStatutoryLeaveTypes.Paternity_Adoption) && commonEmployee.Company.Year < 2024))
                && IsStatutoryLeaveInDate(commonEmployee, dataReader.Read<int>("SMPMaxPeriods"), dataReader.Read<DateTime>("SMPStartDate")))
            {
                this.PopulateEmployeeLeave(commonEmployee, dataReader, leaveType);
            }
            else if (leaveType == BusinessStatutoryLeaveTypes.None && IsStatutoryLeaveInDate(commonEmployee, dataReader.Read<int>("ShPPMaxWeeks"), dataReader.Read<DateTime>("ShPPStartDate")))
            {
                // This branch is reached only when the first test fails, and StatutoryType must
                // then be None. Its window comes from ShPPStartDate and ShPPMaxWeeks. A row
                // therefore adds at most one leave from these two branches.
                this.PopulateEmployeeSharedLeave(commonEmployee, dataReader);
            }

            // Add leave types with new Paternity rules from 2024 and if any leave matches date criteria
            if (commonEmployee.Company.Year >= 2024)
            {
                // Runs for each row in a company year of 2024 or later, regardless of the outcome
                // of the two branches above.
                this.PopulateEmployeePaternintyLeave2024Onwards(commonEmployee, dataReader);
            }

            // Bereavement leave is handed to its own method for each row, whatever StatutoryType
            // holds and whatever the company year.
            this.PopulateEmployeeBereavementLeave(commonEmployee, dataReader);
            
            // Neonatal care leave is added only for company years of 2025 or later. A 2025 company
            // therefore runs the 2024 paternity step, then bereavement, then neonatal care, after
            // the first two branches.
            if (commonEmployee.Company.Year >= 2025)
            {
                this.PopulateEmployeeNeonatalCareLeave(commonEmployee, dataReader);
            }

            // Returns true whatever was added.
            return true;
        }

        /// <summary>
        /// Appends one maternity, adoption, paternity or paternity adoption leave, built from the
        /// SMP columns and the child date column of the current row. It is called only from
        /// PopulateEmployeeStatutoryLeaves, after the date check has passed.
        /// </summary>
        private void PopulateEmployeeLeave(Payroll.CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader, BusinessStatutoryLeaveTypes leaveType)
        {
            Payroll.CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, create: true, add: true);
            // ToCommonStatutoryLeaveType maps the source leave type onto the common model's type.
            commonEmployeeStatutoryLeave.StatutoryLeaveType = leaveType.ToCommonStatutoryLeaveType();
            commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read<DateTime>("SMPStartDate");
            int maxWeeks = dataReader.Read<int>("SMPMaxPeriods");
            // The end date is derived from the start date and SMPMaxPeriods through
            // AddWeeksOfAbsence; no end date column is read.
            commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddWeeksOfAbsence(maxWeeks);
            // SMPEWC is used as the due date for every type handled here. For adoption types it is
            // also used as the matching date below.
            commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read<DateTime>("SMPEWC");
            commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read<decimal>("SMPAveragePay");
            commonEmployeeStatutoryLeave.Notes = string.Empty;

            // Paternity leave
            if (leaveType == BusinessStatutoryLeaveTypes.Paternity)
            {
                // Only plain paternity records a birth date here. Maternity and adoption leave
                // BabyBornDate unset.
                commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read<DateTime>("SPChildsDOB");
            }

            // Adoption & Paternity Adoption
            if (leaveType == BusinessStatutoryLeaveTypes.Adoption || leaveType == BusinessStatutoryLeaveTypes.Paternity_Adoption)
            {
                // For adoption types, SMPEWC serves as the matching date, and the single
                // SPChildsDOB column fills both the actual and the expected placement dates.
                commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read<DateTime>("SMPEWC");
                commonEmployeeStatutoryLeave.PlacementDate = dataReader.Read<DateTime>("SPChildsDOB");
                commonEmployeeStatutoryLeave.ExpectedPlacementDate = dataReader.Read<DateTime>("SPChildsDOB");
            }

            // The pay frequency is fixed to WeeksInPeriod for each leave added here.
            commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
            // The opening balance step runs last, after the type, dates and earnings have been set
            // on the entry.
            PopulateEmployeeLeaveOpeningBalance(commonEmployee, commonEmployeeStatutoryLeave);
        }

        /// <summary>
        /// Appends a shared parental leave built from the ShPP columns. It is called only when
        /// StatutoryType is None and the ShPP window passes the date check.
        /// </summary>
        private void PopulateEmployeeSharedLeave(Payroll.CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            Payroll.CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, create: true, add: true);
            commonEmployeeStatutoryLeave.StatutoryLeaveType = StatutoryLeaveType.SharedParental;
            commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read<DateTime>("ShPPStartDate");
            int maxWeeks = dataReader.Read<int>("ShPPMaxWeeks");
            // The end date is derived from ShPPStartDate and ShPPMaxWeeks in the same way as in
            // PopulateEmployeeLeave.
            commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddWeeksOfAbsence(maxWeeks);
            // No average earnings are carried over for shared parental leave, so the value is set
            // to 0. No due, birth or placement date is filled in either.
            commonEmployeeStatutoryLeave.AverageEarnings = 0;
            commonEmployeeStatutoryLeave.Notes = string.Empty;
            commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
            // As in PopulateEmployeeLeave, the opening balance is taken only after the other
            // fields have been set.
            PopulateEmployeeLeaveOpeningBalance(commonEmployee, commonEmployeeStatutoryLeave);
        }
    }
}
