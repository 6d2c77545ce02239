/*
 * Reads statutory leave rows and year-to-date totals from an OleDb source into the common employee
 * model. PopulateEmployeeStatutoryLeaves is called per leave row: it drops leaves ending before
 * TaxYearStartDate and sends most types through PopulateAbsences. Bereavement, and Paternity or
 * PaternityAdoption from company year 2024, go through PopulateMulitplePartAbsences, which can add
 * a second record and split the paid amount across both. PopulateEmployeeYearToDates sums P11Tax
 * rows for the employee and _12PayTaxYear, fills the tax, statutory, loan, termination, sporting
 * testimonial and pension totals, and then adds one NI total per table letter from P11NI. EVC
 * settings are read separately from EmployeeSupplement.
 */
using System;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Pay12.Services
{
    public partial class SourceService
    {
        #region Populaters
        /// <summary>
        /// Row callback that returns true on every path, including rows it skips, so a skipped
        /// leave never reports failure.
        /// </summary>
        private bool PopulateEmployeeStatutoryLeaves(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            var absenceFromDate = dataReader.Read("FromDate", DateTime.MinValue);
            var absenceToDate = dataReader.Read("ToDate", DateTime.MinValue);
            var absenceType = dataReader.Read<string>("AbsenceType").ToCommonStatutoryLeaveType();

            // A blank ToDate reads as DateTime.MinValue, which falls before any real tax year
            // start, so such rows are also skipped here.
            if (absenceToDate < TaxYearStartDate)
                return true;

            // The single-part path takes every type except Bereavement, and takes Paternity or
            // PaternityAdoption only for company years before 2024. For example, a 2023 Paternity
            // row is added here, while a 2024 Paternity row goes to the multi-part path below.
            if (absenceType != StatutoryLeaveType.Bereavement &&
                (commonEmployee.Company.Year < 2024 || (absenceType != StatutoryLeaveType.Paternity && absenceType != StatutoryLeaveType.PaternityAdoption)))
            {
                // Asking for index Count + 1 appends the leave with the next number, so records
                // stay numbered in the order the rows are read.
                var commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

                PopulateAbsences(commonEmployeeStatutoryLeave, dataReader, 
                                 absenceFromDate, absenceToDate, 
                                 dataReader.Read("SXPValuePaid", 0.0M));

                return true;
            }

            // Bereavement amounts come from summed SPBP pay elements for the same start date; the
            // other multi-part types use SXPValuePaid from the row.
            var amountAlreadyPaid = absenceType == StatutoryLeaveType.Bereavement
                ? GetSPBPValuePaid(absenceFromDate, commonEmployee.Id)
                : dataReader.Read("SXPValuePaid", 0.0M);

            PopulateMulitplePartAbsences(commonEmployee, dataReader, absenceFromDate, amountAlreadyPaid);

            return true;

        }
        #region SpecialistMethods

        /// <summary>
        /// Builds up to two leave records from one row. The first runs FirstLeaveWeekCount weeks
        /// from the start date and is added without a tax-year check; the second is added only when
        /// SecondLeaveDate is set and ends on or after TaxYearStartDate. Both start with the full
        /// amountAlreadyPaid before any split.
        /// </summary>
        private void PopulateMulitplePartAbsences(CommonEmployee commonEmployee, OleDbDataReader dataReader,
                                                  DateTime absenceFromDate, decimal amountAlreadyPaid)
        {
            var statutoryAbsence = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

            // The end date is the start plus the week count, less one day: 2 weeks from day 1 ends
            // on day 14. A missing week count reads as 0, giving an end date one day before the
            // start.
            PopulateAbsences(statutoryAbsence, dataReader, absenceFromDate, 
                             absenceFromDate.AddWeeks(dataReader.Read("FirstLeaveWeekCount", 0)).AddDays(-1), 
                             amountAlreadyPaid);

            if (!dataReader.Read("SecondLeaveDate", DateTime.MinValue).IsBlank())
            {
                absenceFromDate = dataReader.Read("SecondLeaveDate", DateTime.MinValue);

                var endOfAbsence = absenceFromDate.AddWeeks(dataReader.Read("SecondLeaveWeekCount", 0))
                                                  .AddDays(-1);

                // Returning here leaves only the first part in StatutoryLeaves, keeping the whole
                // amount.
                if (endOfAbsence < TaxYearStartDate)
                    return;

                var secondAbsence = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

                // The second record is filled with the same row data as the first, so it gets the
                // same type, earnings, notes and type-specific dates.
                PopulateEmployeeStatutoryAbsence(secondAbsence, dataReader, absenceFromDate, endOfAbsence, amountAlreadyPaid);

                // When the balance is zero or negative, both parts keep amountAlreadyPaid
                // unchanged and neither is marked as split.
                if (secondAbsence.OpeningBalance <= 0)
                    return;

                // The first part gets half, rounded to 2 places, and the second gets the
                // remainder, so the two always add back to the original. For 100.01,
                // Math.Round(50.005, 2) rounds to even and gives 50.00, so the second part gets
                // 50.01.
                var amount = statutoryAbsence.OpeningBalance;
                statutoryAbsence.OpeningBalance = Math.Round(amount / 2, 2);
                secondAbsence.OpeningBalance = amount - statutoryAbsence.OpeningBalance;

                // Only the second record is flagged as split; the first keeps its default flag.
                secondAbsence.IsLeavePaySplit = true;
            }

        }

        /// <summary>
        /// Sums PayValue over every SPBP pay element for this employee whose AbsenceFromDate
        /// matches. The date is formatted with the invariant culture inside # delimiters, and 0.0M
        /// is passed to SelectDBValue as the fallback value.
        /// </summary>
        private decimal GetSPBPValuePaid(DateTime absencefromDate, int employeeId)
        {
            var sqlQuery = $@"SELECT SUM(PayValue) FROM PeriodPayElement WHERE Description = 'SPBP' AND AbsenceFromDate =#{absencefromDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}# AND EmployeeID = {employeeId}";

            return DataExtensions.SelectDBValue(ref _connection, sqlQuery, 0.0M);
        }

        #endregion

        #region CommonPopulators
        /// <summary>
        /// Thin pass-through to PopulateEmployeeStatutoryAbsence with the same arguments.
        /// </summary>
        private void PopulateAbsences(CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave, OleDbDataReader dataReader,
                                      DateTime absenceFromDate, DateTime absenceToDate, decimal amountAlreadyPaid)
        {
            PopulateEmployeeStatutoryAbsence(commonEmployeeStatutoryLeave, dataReader, absenceFromDate, absenceToDate, amountAlreadyPaid);
        }

        private void PopulateEmployeeStatutoryAbsence(CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave, OleDbDataReader dataReader, 
                                                      DateTime fromDate, DateTime toDate, decimal amountAlreadyPaid)
        {

            // The type is read again from the current row rather than passed in, so every part
            // built from one row shares it.
            commonEmployeeStatutoryLeave.StatutoryLeaveType = dataReader.Read<string>("AbsenceType").ToCommonStatutoryLeaveType();

            // Any nonzero SXPExclusionReason forces average earnings to 0, whatever
            // SXPAvgWklyEarnings holds.
            commonEmployeeStatutoryLeave.AverageEarnings = 
                dataReader.Read("SXPExclusionReason", 0) != 0 ? 0 : dataReader.Read("SXPAvgWklyEarnings", 0.0M);

            commonEmployeeStatutoryLeave.LeaveDates.From = fromDate;
            commonEmployeeStatutoryLeave.LeaveDates.To = toDate;

            // PopulateMulitplePartAbsences may later overwrite this balance when it splits the pay
            // across two parts.
            commonEmployeeStatutoryLeave.OpeningBalance = amountAlreadyPaid;

            commonEmployeeStatutoryLeave.Notes = dataReader.Read<string>("FreeComment");

            // PayPartWeek true maps to WeeksInPeriod and false to DaysInPeriod for every type
            // except Bereavement, which is always DaysInPeriod.
            var partWeek = dataReader.Read("PayPartWeek", false);

            // Types with no case here leave PayFrequency and every type-specific date unset.
            switch (commonEmployeeStatutoryLeave.StatutoryLeaveType)
            {
                
                case StatutoryLeaveType.Paternity:
                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read("SXPBabyDueDate", DateTime.MinValue);
                    commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read("SXPBabyBornDate", DateTime.MinValue);
                    commonEmployeeStatutoryLeave.PayFrequency = partWeek ? StatutoryPayFrequency.WeeksInPeriod : StatutoryPayFrequency.DaysInPeriod;
                    break;
                
                case StatutoryLeaveType.Maternity:
                case StatutoryLeaveType.SharedParental:
                case StatutoryLeaveType.NeonatalCare:
                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read("SXPBabyDueDate", DateTime.MinValue);
                    commonEmployeeStatutoryLeave.PayFrequency = partWeek ? StatutoryPayFrequency.WeeksInPeriod : StatutoryPayFrequency.DaysInPeriod;
                    break;
                
                case StatutoryLeaveType.Adoption:
                case StatutoryLeaveType.PaternityAdoption:
                    commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read("SAPDateMatchNotified", DateTime.MinValue);
                    commonEmployeeStatutoryLeave.PlacementDate = dataReader.Read("SAPChildPlacedDate", DateTime.MinValue);
                    commonEmployeeStatutoryLeave.ExpectedPlacementDate = dataReader.Read("SAPChildExpectedDate", DateTime.MinValue);
                    commonEmployeeStatutoryLeave.PayFrequency = partWeek ? StatutoryPayFrequency.WeeksInPeriod : StatutoryPayFrequency.DaysInPeriod;
                    break;
                
                case StatutoryLeaveType.Bereavement:
                    commonEmployeeStatutoryLeave.ChildDeathDate = dataReader.Read("ChildDeathDate", DateTime.MinValue);
                    commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
                    break;
            }

        }
        #endregion

        #endregion

        #region YTD Populaters

        /// <summary>
        /// Always returns true. NI letter totals are filled after the main YTD pass, from a
        /// separate grouped query.
        /// </summary>
        private bool PopulateEmployeeYearToDates(CommonEmployee commonEmployee)
        {
            var sqlQuery = $@"SELECT SUM(TaxablePay) AS TaxableGrossTD,
                                   SUM(Tax) AS TaxTD,
                                   SUM(SSP) AS SSPTD,
                                   SUM(SMP) AS SMPTD,
                                   SUM(SAP) AS SAPTD,
                                   SUM(SPP) AS SPPTD,
                                   SUM(ASPP) AS ShPPTD,
                                   SUM(SPBP) AS SPBPTD,
                                   SUM(StudentLoan) AS StudentLoanTD,
                                   SUM(PostgraduateLoan) AS PostgraduateLoanTD
                            FROM P11Tax WHERE EmployeeID ={commonEmployee.Id} AND PAYEYear={_12PayTaxYear}";

            // The aggregate query has no GROUP BY, so it yields one row, and PopulateYTDs runs
            // against that row.
            PopulateItems(commonEmployee, sqlQuery, PopulateYTDs);

            PopulateNIYTDTotals(commonEmployee);

            return true;
        }

        private bool PopulateYTDs(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            PopulateTaxYTDs(commonEmployee, dataReader);

            PopulateStatsYTDs(commonEmployee, dataReader);

            PopulateLoansYTDs(commonEmployee, dataReader);

            PopulateTerminationAndSportingTestimonialYTDs(commonEmployee, dataReader);

            PopulatePensionYTDs(commonEmployee);

            return true;
        }
        #region SubPopulaters
        private void PopulateTaxYTDs(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {

            // Figures from previous employment are added to this payroll's own taxable pay and tax
            // to give the full year's values.
            commonEmployee.YearToDateValues.TaxableGross = dataReader.Read("TaxableGrossTD", 0.0M) + commonEmployee.PreviousEmploymentGrossTaxable;
            commonEmployee.YearToDateValues.TaxPaid = dataReader.Read("TaxTD", 0.0M) + commonEmployee.PreviousEmploymentTaxPaid;
        }

        private void PopulateStatsYTDs(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // ShPPTD is the sum of the ASPP column, aliased in the query above.
            commonEmployee.YearToDateValues.ShPP = dataReader.Read("ShPPTD", 0.0M);
            commonEmployee.YearToDateValues.SAP = dataReader.Read("SAPTD", 0.0M);
            commonEmployee.YearToDateValues.SMP = dataReader.Read("SMPTD", 0.0M);
            commonEmployee.YearToDateValues.SPP = dataReader.Read("SPPTD", 0.0M);
            commonEmployee.YearToDateValues.SPBP = dataReader.Read("SPBPTD", 0.0M);
        }

        private void PopulateLoansYTDs(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            commonEmployee.YearToDateValues.StudentLoan = dataReader.Read("StudentLoanTD", 0.0M);
            commonEmployee.YearToDateValues.PostgraduateLoan = dataReader.Read("PostgraduateLoanTD", 0.0M);
        }

        private void PopulateTerminationAndSportingTestimonialYTDs(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Both totals are summed from FixedPayElement PaidToDate for the employee and element
            // code; this query has no tax-year filter, unlike the P11Tax query.
            commonEmployee.YearToDateValues.TotalTermination = EmployeeYTDForIndividalPayElement("TERM", commonEmployee.Id);
            commonEmployee.YearToDateValues.TotalSportingTestimonial = EmployeeYTDForIndividalPayElement("SPORTING", commonEmployee.Id);
        }

        private decimal EmployeeYTDForIndividalPayElement(string elementCode, int employeeId)
        {
            // The same TotalTerminationPay alias is used for every element code passed in,
            // including SPORTING.
            var sqlQuery = $@"SELECT SUM(PaidToDate) AS TotalTerminationPay 
                          FROM FixedPayElement 
                          WHERE ElementCode = '{elementCode}' AND EmployeeID = {employeeId}";

            return DataExtensions.SelectDBValue(ref _connection, sqlQuery, 0.0M);
        }

        private void PopulatePensionYTDs(CommonEmployee commonEmployee)
        {
            // Math.Abs turns negative stored contributions into positive year-to-date figures.
            commonEmployee.YearToDateValues.EmployeesPension = Math.Abs(commonEmployee.PensionContributions.EmployeeContributionYTD);
            commonEmployee.YearToDateValues.EmployersPension = Math.Abs(commonEmployee.PensionContributions.EmployerContributionYTD);
            
            // The fund is matched on PensionDetails.PensionFundNo; when PensionDetails is null,
            // the ?. yields null for the comparison.
            var pensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(
                                    fund => fund.Id == commonEmployee.PensionDetails?.PensionFundNo);
            
            if (pensionFund != null)
            {
                // Only a fund that is not taxable but is NIable counts as net pension. Exactly one
                // of NetPension and NotNetPension gets the employee amount: with Taxable false and
                // Niable true, NetPension gets it and NotNetPension is 0.
                commonEmployee.YearToDateValues.NetPension = !pensionFund.Taxable && pensionFund.Niable
                    ? commonEmployee.YearToDateValues.EmployeesPension
                    : 0.0M;

                commonEmployee.YearToDateValues.NotNetPension = !pensionFund.Taxable && pensionFund.Niable
                    ? 0.0M
                    : commonEmployee.YearToDateValues.EmployeesPension;
            }
            else
            {
                // With no matching fund, all employee pension is treated as net, and NotNetPension
                // is left as it was.
                commonEmployee.YearToDateValues.NetPension = commonEmployee.YearToDateValues.EmployeesPension;
            }
        }

        #endregion

        private bool PopulateNIYTDTotals(CommonEmployee commonEmployee)
        {
            // Grouping by NITableLetter gives one row per letter, and each row becomes one
            // CommonNILetterYTDTotals entry.
            var sqlQuery = $@"SELECT NITableLetter, 
                                   SUM(NIablePay) AS NIPayTD,
                                   SUM(ToLEL) AS NI1ATD,
                                   SUM(LELToET) AS NI1BTD,
                                   SUM(AboveET) AS NI1CTD,
                                   SUM(NIEE) AS NIEETD,
                                   SUM(NIER) AS NIERTD,
                                   SUM(AboveUEL) AS ABOVEUELTD,
                                   SUM(Class1AValue) AS NIClass1AYTD
                            FROM P11NI WHERE EmployeeID ={commonEmployee.Id} AND PAYEYear={_12PayTaxYear} GROUP BY NITableLetter";

            PopulateItems(commonEmployee, sqlQuery, PopulateNILetterTotals);

            return true;
        }

        private bool PopulateNILetterTotals(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            var niLetterYTD = commonEmployee.YearToDateValues.NILetterYTDTotals;
            
            // LetterNo is Count + 1, so entries are numbered 1, 2, 3 in the order the grouped rows
            // are read.
            var niLetterTotals = new CommonNILetterYTDTotals
            {
                LetterNo = commonEmployee.YearToDateValues.NILetterYTDTotals.Count + 1,
                NILetter = dataReader.Read<string>("NITableLetter"),
                NIEarnings1A = dataReader.Read("NI1ATD", 0.0M),
                NIEarnings1B = dataReader.Read("NI1BTD", 0.0M),
                NIEarnings1C = dataReader.Read("NI1CTD", 0.0M),
                NIEE = dataReader.Read("NIEETD", 0.0M),
                NIER = dataReader.Read("NIERTD", 0.0M),
                GrossNIable = dataReader.Read("NIPayTD", 0.0M),
            };

            niLetterYTD.Add(niLetterTotals);

            // Class 1A is added for each letter row, so the value kept is the total across all
            // groups read.
            commonEmployee.YearToDateValues.Class1A += dataReader.Read("NIClass1AYTD", 0.0M);

            return true;
        }

        #endregion

        #region EVC Settings
        /// <summary>
        /// Any exception from building the query or reading the row is caught and discarded, so
        /// EVCSettings keeps whatever values it already had.
        /// </summary>
        private void PopulateEmployeeEvcSettings(CommonEmployee commonEmployee)
        {
            try
            {

                var sqlQuery = $@"SELECT EVCRightToRestrict, 
                                       EVCRightToRestrictOn,	
                                       EVCRightToDelete,	
                                       EVCRightToDeleteOn,	
                                       EVCSAROn,	
                                       EmployeeUID
                            FROM EmployeeSupplement
                                WHERE EmployeeID = {commonEmployee.Id} ";
                
                // PopulateItem fills the single settings object passed in, rather than appending
                // to a collection.
                PopulateItem(commonEmployee.EVCSettings, sqlQuery, PopulateEmployeeEvcDetail);
            }
            catch(Exception)
            {

            }

        }

        private bool PopulateEmployeeEvcDetail(CommonEmployeeEVCSettings commonEvcSettings, OleDbDataReader dataReader)
        {
            try
            {

            commonEvcSettings.EvcId = dataReader.Read<string>("EmployeeUID");
            commonEvcSettings.RightToRestrict = dataReader.Read("EVCRightToRestrict", false);
            // A blank date becomes null; any other date is converted to a nullable value. Each
            // date column is read twice, once for the check and once for the value.
            commonEvcSettings.RightToRestrictLastActioned = dataReader.Read("EVCRightToRestrictOn", DateTime.MinValue).IsBlank() ? null 
                                                                : dataReader.Read("EVCRightToRestrictOn",DateTime.MinValue).ConvertToNullable();
            commonEvcSettings.RightToDelete = dataReader.Read("EVCRightToDelete", false);
            commonEvcSettings.RightToDeleteLastActioned = dataReader.Read("EVCRightToDeleteOn", DateTime.MinValue).IsBlank() ? null
                                                                : dataReader.Read("EVCRightToDeleteOn", DateTime.MinValue).ConvertToNullable();
            commonEvcSettings.RightToSARLastActioned = dataReader.Read("EVCSAROn", DateTime.MinValue).IsBlank() ? null
                                                                : dataReader.Read("EVCSAROn", DateTime.MinValue).ConvertToNullable();
            // RightToSAR is not read from a column; it is true only when a SAR date was present.
            commonEvcSettings.RightToSAR = commonEvcSettings.RightToSARLastActioned != null;
                return true;
            }
            catch(Exception)
            {
                // Returning true even after an exception keeps any fields already set before the
                // failure.
                return true;
            }
        }
        #endregion
    }
}
