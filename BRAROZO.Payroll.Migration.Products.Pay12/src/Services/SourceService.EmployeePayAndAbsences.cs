/*
 * Reads an employee's pension contributions, attachment orders, absences, notes and pay
 * adjustments from an OLE DB source using Access-style SQL, and maps them into the common employee
 * model. Each reader builds a query keyed by the employee's Id and hands it to PopulateItem or
 * PopulateItems with a callback that maps rows from an OleDbDataReader onto the model. The shown
 * callbacks return true. Queries share the _12PayTaxYear field and the employee's Payroll, and pay
 * adjustments are only kept when their code matches an entry already in
 * Payroll.Company.CompanyAdjustments.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;
using BRAROZO.Payroll.Migration.Products.Pay12.Services;

namespace BRAROZO.Payroll.Migration.Products.Pay12.Services
{
    public partial class SourceService
    {
        #region Employee

        /// <summary>
        /// Loads pension contribution settings in two passes over the same PensionContributions
        /// object: first the rates from the fixed pay element, then the year-to-date totals. Both
        /// passes use the adjustment code of the employee's pension fund.
        /// </summary>
        private void PopulateEmployeeAEPensionContributions(CommonEmployee commonEmployee)
        {
            // A fund number of zero or less means the employee has no pension, so no contribution
            // values are written.
            if (commonEmployee.PensionDetails.PensionFundNo > 0)
            {
                // Doubling single quotes lets the code sit inside the quoted SQL literals below,
                // for example O'X becomes O''X.
                var pensionAdjCode =
                    commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo, false, true).PensionAdjustmentCode?.Replace("'", "''");

                // Reads the employee and employer rates or values from the fixed element that
                // carries the fund's adjustment code.
                var query = $@"SELECT Rate, Pay, ERRate, EmployerValue
                                FROM FixedPayElement 
                                WHERE ElementCode = '{pensionAdjCode}' AND EmployeeID = {commonEmployee.Id}";
                PopulateItem(commonEmployee.PensionContributions, query, PopulatePensionValues);
                // Sums the period values for the current tax year, counting only elements flagged
                // as Pension in PayElement and matching the fund's code.
                query = $@"SELECT Sum(PeriodPayElement.PayValue) AS EesYTD, Sum(PeriodPayElement.EmployerValue) AS ErsYTD 
                            FROM PeriodPayElement 
                            INNER JOIN PayElement ON PeriodPayElement.Variation = PayElement.ElementCode
                            WHERE PayElement.Pension AND PeriodPayElement.EmployeeID = {commonEmployee.Id} AND Variation = '{pensionAdjCode}' AND PAYEYear = {_12PayTaxYear}";

                // Runs after the rates pass and writes only the YTD fields, so the rate values set
                // by the first pass are kept.
                PopulateItems(commonEmployee.PensionContributions, query, PopulateEEsAndErsContYTD);
            }
        }

        /// <summary>
        /// A non-zero Rate marks the employee contribution as a percentage, stored in the source as
        /// a fraction and scaled by 100. For example, Rate 0.05 gives a percentage of 5 and a flat
        /// value of 0, while Rate 0 with Pay 25 gives a flat value of 25 and a percentage of 0.
        /// </summary>
        private bool PopulatePensionValues(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            pensionContribution.EmployeeContributionIsPercentage = dataReader.Read("Rate", default(decimal)) != 0;
            pensionContribution.EmployeeContributionFlatValue = pensionContribution.EmployeeContributionIsPercentage
                ? 0
                : dataReader.Read("Pay", default(decimal));
            pensionContribution.EmployeeContributionPercentageValue = pensionContribution.EmployeeContributionIsPercentage
                ? dataReader.Read("Rate", default(decimal)) * 100
                : 0;
            // The employer side follows the same rule, with ERRate as the fraction and
            // EmployerValue as the flat amount.
            pensionContribution.EmployerContributionIsPercentage = dataReader.Read("ERRate", default(decimal)) != 0;
            pensionContribution.EmployerContributionFlatValue = pensionContribution.EmployerContributionIsPercentage
                ? 0
                : dataReader.Read("EmployerValue", default(decimal));
            pensionContribution.EmployerContributionPercentageValue = pensionContribution.EmployerContributionIsPercentage
                ? dataReader.Read("ERRate", default(decimal)) * 100
                : 0;

            return true;
        }

        private bool PopulateEEsAndErsContYTD(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            pensionContribution.EmployeeContributionYTD = dataReader.Read("EesYTD", default(decimal));
            pensionContribution.EmployerContributionYTD = dataReader.Read("ErsYTD", default(decimal));
            return true;
        }

        /// <summary>
        /// Selects fixed pay elements whose codes are in a fixed list of attachment order codes.
        /// Each row becomes one attachment, and the result of PopulateItems is returned.
        /// </summary>
        public bool GetEmployeeAttachments(CommonEmployee commonEmployee)
        {
            var query =
                $@"SELECT
                            ElementCode,
                            FromDate, 
                            ToDate,
                            CSAPIDNST,                             
                            OriginalValue, 
                            PaidToDate, 
                            Pay,
                            ProtectedNet,
                            ArrearsCF,
                            ProtectedPercent
                        FROM 
                            FixedPayElement 
                        WHERE 
                            EmployeeID = {commonEmployee.Id} AND
                            ElementCode IN ('CTWALES', 'CTPRE98', 'CTPRE07', 'CTPOST07', 'EA', 'CMA', 'DOE', 'AEO', 'DEA', 'HDEA', 'AOE', 'AOENP')";

            return PopulateItems(commonEmployee, query, PopulateEmployeeAttachment);
        }

        private bool PopulateEmployeeAttachment(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Asks for position Count + 1, one past the attachments already held, so each row gets
            // its own slot.
            var attachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);
            attachment.Reference = dataReader.Read<string>("CSAPIDNST");
            // The order type comes from the element code, and the description is the enum name of
            // that type.
            attachment.Type = dataReader.Read<string>("ElementCode").ToAttachmentOrderType();
            attachment.Description = attachment.Type.ToString();
           // Blank source dates become DateTime.MinValue. The issue date below copies ApplyFrom,
           // so it is MinValue too when there is no from date.
           attachment.ApplyFrom = !dataReader.Read("FromDate", default(DateTime)).IsBlank() ? dataReader.Read("FromDate", default(DateTime)) : DateTime.MinValue;
           attachment.ApplyUntil =  !dataReader.Read("ToDate", default(DateTime)).IsBlank() ? dataReader.Read("ToDate", default(DateTime)) : DateTime.MinValue;
          
            attachment.IssueDate = attachment.ApplyFrom;
            // Math.Abs drops the sign on all five amounts, so a stored -150.00 becomes 150.00.
            attachment.TotalAmountToPay = Math.Abs(dataReader.Read("OriginalValue", default(decimal)));
            attachment.AmountPreviouslyPaid = Math.Abs(dataReader.Read("PaidToDate", default(decimal)));
            attachment.Deduction =  Math.Abs(dataReader.Read("Pay", default(decimal)));
            attachment.ProtectedEarnings = Math.Abs(dataReader.Read("ProtectedNet", default(decimal)));
             attachment.Shortfall = Math.Abs(dataReader.Read("ArrearsCF", default(decimal)));
            // Aeo and AeoP orders are paid by direct debit, and every other type is paid by Bacs.
            attachment.DeductionPaymentMethod = attachment.Type == AttachmentOrderType.AeoP ||
                                                attachment.Type == AttachmentOrderType.Aeo
                ? AttachmentPaymentMethod.DirectDebit
                : AttachmentPaymentMethod.Bacs;
            // Must run after ProtectedEarnings is set from ProtectedNet, because for Aeo and AeoP
            // this call overwrites that amount.
            PopulateProtectedEarningsIsPercentageAndAmount(attachment,
                dataReader.Read("ProtectedPercent", false));
            return true;
        }

        /// <summary>
        /// For Cma, only the percentage flag comes from the source. Aeo and AeoP get a fixed 60
        /// with the percentage flag set. All other types keep the values already assigned.
        /// </summary>
        private void PopulateProtectedEarningsIsPercentageAndAmount(CommonEmployeeAttachment commonEmployeeAttachment,
            bool ProtectedPercent)
        {
            switch (commonEmployeeAttachment.Type)
            {
                case AttachmentOrderType.Cma:
                    commonEmployeeAttachment.ProtectedEarningsIsPercentage = ProtectedPercent;
                    break;
                case AttachmentOrderType.AeoP:
                case AttachmentOrderType.Aeo:
                    commonEmployeeAttachment.ProtectedEarningsIsPercentage = true;
                    commonEmployeeAttachment.ProtectedEarnings = 60;
                    break;
            }
        }

        /// <summary>
        /// Selects holiday, authorised, compassionate and unauthorised absences that end on or
        /// after 6 April of Payroll.Year. A null ToDate is treated as that date, so open-ended
        /// absences are always kept. For example, with Year 2023 an absence ending 2023-03-31 is
        /// dropped and one ending 2023-05-01 is kept.
        /// </summary>
        public bool GetEmployeeNonStatutoryLeaves(CommonEmployee commonEmployee)
        {
            var query =
                $@"SELECT 
                    AbsenceType,
                    FromDate,
                    ToDate,
                    WorkDays,
                    FreeComment
                FROM
                    Absence AS ABS INNER JOIN
                    Employee AS EMP ON ABS.EmployeeID = EMP.EmployeeID
                WHERE
                    ABS.EmployeeID = {commonEmployee.Id} AND AbsenceType IN ('HOLIDAY', 'AUTHORISED', 'COMPASSION', 'UNAUTHORISED') AND IIF(ToDate IS NULL, DateSerial({commonEmployee.Payroll.Year}, 4, 6), cDate(ToDate)) >= DateSerial({commonEmployee.Payroll.Year}, 4, 6)";

            return PopulateItems(commonEmployee, query, PopulateEmployeeOtherAbsences);
        }

        private bool PopulateEmployeeOtherAbsences(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Each absence row fills the next slot after the leaves already held.
            var absence = commonEmployee.EmployeeNonStatutoryLeaves.Item(commonEmployee.EmployeeNonStatutoryLeaves.Count + 1, true, true);
            absence.NonStatutoryLeaveType = dataReader.Read<string>("AbsenceType").ToCommonNoneStatutoryLeaveType();
            absence.LeaveDates.From = dataReader.Read("FromDate", default(DateTime));
            absence.LeaveDates.To = dataReader.Read("ToDate", default(DateTime));
            absence.WorkingDays = dataReader.Read("WorkDays", default(decimal));
            absence.Notes = dataReader.Read<string>("FreeComment");
            return true;
        }

        public bool GetEmployeeNotes(CommonEmployee commonEmployee)
        {
            var query = $@"SELECT Notes, NotesAlertDate
                  FROM EmployeeSupplement WHERE EmployeeID = {commonEmployee.Id}";
            return PopulateItems(commonEmployee, query, PopulateEmployeeNotes);
        }

        private bool PopulateEmployeeNotes(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Rows whose notes are empty or whitespace add nothing, but still return true.
            if (!string.IsNullOrWhiteSpace(dataReader.Read<string>("Notes")))
            {
                // NotesAlertDate is read with no fallback value, unlike the other date reads in
                // this class.
                commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote
                {
                    NoteDate = dataReader.Read<DateTime>("NotesAlertDate"),
                    NoteText = dataReader.Read<string>("Notes")
                });
            }
            return true;
        }

        /// <summary>
        /// Loads fixed adjustments first and then one-off adjustments for the current period.
        /// Elements flagged RateIsMultiplier are excluded from both. True is returned whatever the
        /// two loads report.
        /// </summary>
        public bool GetEmployeeAdjustments(CommonEmployee commonEmployee)
        {
            var query =
                $@"SELECT FPE.ElementCode, FPE.Pay, FPE.NetPay, FPE.FromDate, FPE.ToDate
                        FROM FixedPayElement AS FPE INNER JOIN PayElement AS PE ON FPE.ElementCode = PE.ElementCode 
                        WHERE FPE.EmployeeID = {commonEmployee.Id} AND NOT PE.RateIsMultiplier";

            // The result of this load is ignored.
            this.PopulateItems(commonEmployee, query, PopulateFixedPayAdjustments);

            // One off
            PopulateOneOffPayAdjustment(commonEmployee);

            return true;
        }

        /// <summary>
        /// Takes only non-generated period elements in _12PayTaxYear and the payroll's current
        /// period number.
        /// </summary>
        private bool PopulateOneOffPayAdjustment(CommonEmployee commonEmployee)
        {
            var query =
                $@"SELECT PPE.Variation, PPE.PayValue, PPE.NetPay
                        FROM PeriodPayElement AS PPE INNER JOIN PayElement AS PE ON PPE.Variation = PE.ElementCode 
                        WHERE PPE.EmployeeID={commonEmployee.Id} AND NOT PPE.Generated AND PPE.PAYEYear={_12PayTaxYear} AND PPE.Period={commonEmployee.Payroll.CurrentPeriodNumber} AND NOT PE.RateIsMultiplier";

            return this.PopulateItems(commonEmployee, query, PopulateEmployeeOneOffPayAdjustments);
        }

        /// <summary>
        /// Source codes with no matching company adjustment are skipped. If codes are duplicated,
        /// FirstOrDefault picks the first match.
        /// </summary>
        private bool PopulateFixedPayAdjustments(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            var companyAdjusment =
                commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(
                    compAdj => compAdj.Code == dataReader.Read<string>("ElementCode"));
            if (companyAdjusment != null)
            {
                PopulatePayAdjustments(commonEmployee, companyAdjusment, companyAdjusment.Id,
                    dataReader.Read("Pay", default(decimal)),
                    dataReader.Read("NetPay", false),
                    dataReader.Read("FromDate", default(DateTime)),
                    dataReader.Read("ToDate", default(DateTime)));
            }

            return true;
        }

        /// <summary>
        /// Period rows carry no dates of their own, so the pay date of the first payroll period is
        /// used as both the from date and the to date. If there are no periods, DateTime.MinValue
        /// is passed to the blank checks instead.
        /// </summary>
        private bool PopulateEmployeeOneOffPayAdjustments(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            var companyAdjusment =
                commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(
                    compAdj => compAdj.Code == dataReader.Read<string>("Variation"));
            if (companyAdjusment != null)
            {
                var commonPayrollPeriod = commonEmployee.Payroll.PayrollPeriods.FirstOrDefault();

                PopulatePayAdjustments(commonEmployee, companyAdjusment, companyAdjusment.Id,
                    dataReader.Read("PayValue", default(decimal)),
                    dataReader.Read("NetPay", false),
                    commonPayrollPeriod?.PayDate ?? DateTime.MinValue,
                    commonPayrollPeriod?.PayDate ?? DateTime.MinValue);
            }

            return true;
        }

        /// <summary>
        /// Appends an employee adjustment linked to the company adjustment. The company
        /// adjustment's Id becomes AdjustmentNo.
        /// </summary>
        private static void PopulatePayAdjustments(CommonEmployee commonEmployee, CommonAdjustment companyAdjusment,
            int adjustmentNo, decimal payValue, bool isNetToGross, DateTime effectiveFromDate, DateTime effectiveToDate)
        {
            var adjustment = commonEmployee.EmployeeAdjustments.Item(commonEmployee.EmployeeAdjustments.Count + 1, true,
                true);
            adjustment.AdjustmentNo = adjustmentNo;
            adjustment.Value = payValue;
            adjustment.Code = companyAdjusment.Code;
            adjustment.IsNetToGross = isNetToGross;
            // The net-to-gross target mirrors the value, so a value of 200 gives a target of 200.
            adjustment.TargetNetToGrossValue = adjustment.Value;

            // Each date is set only when it is not blank, so a blank date leaves that end of the
            // range as it was.
            if (!effectiveFromDate.IsBlank())
            {
                adjustment.EffectiveDatesRange.From = effectiveFromDate;
            }

            if (!effectiveToDate.IsBlank())
            {
                adjustment.EffectiveDatesRange.To = effectiveToDate;
            }

            adjustment.Adjustment = companyAdjusment;
        }

        public bool GetEmployeeRates(CommonEmployee commonEmployee)
        {
            return true;
        }

        public bool GetEmployeeLoans(CommonEmployee commonEmployee)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Selects every absence type except the four non-statutory types and SICKNESS, with no
        /// date filter. The join adds the employee's child-related date columns, which repeat on
        /// each absence row.
        /// </summary>
        public bool GetEmployeeStatutoryLeaves(CommonEmployee commonEmployee)
        {
            var query =
                $@"SELECT 
                    ABS.AbsenceType,
                    ABS.FromDate,
                    ABS.ToDate,
                    ABS.SecondLeaveDate,                    
                    ABS.SXPAvgWklyEarnings,
                    ABS.FreeComment,
                    ABS.SXPExclusionReason,
                    ABS.SXPValuePaid,
                    ABS.OverrideEarnings,
                    ABS.ChildDeathDate,
                    ABS.PayPartWeek,
                    ABS.FirstLeaveWeekCount,
                    ABS.SecondLeaveWeekCount,
                    EMP.SXPBabyDueDate,
                    EMP.SXPBabyBornDate,
                    EMP.SAPDateMatchNotified,
                    EMP.SAPChildExpectedDate,
                    EMP.SAPChildPlacedDate
                FROM
                    Absence AS ABS INNER JOIN
                    Employee AS EMP ON ABS.EmployeeID = EMP.EmployeeID
                WHERE
                    ABS.EmployeeID = {commonEmployee.Id} AND ABS.AbsenceType NOT IN ('HOLIDAY', 'AUTHORISED', 'COMPASSION', 'UNAUTHORISED', 'SICKNESS')";

            return this.PopulateItems(commonEmployee, query, PopulateEmployeeStatutoryLeaves);
        }

        /// <summary>
        /// The start of the tax year is 6 April of the year before _12PayTaxYear, so a
        /// _12PayTaxYear of 2024 gives 6 April 2023.
        /// </summary>
        private DateTime TaxYearStartDate
        {
            get { return new DateTime(_12PayTaxYear-1, 4, 6); }
        }
    }
}
