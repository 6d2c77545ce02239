/*
 * Loads an employee's pay elements from the source payroll database into the common migration
 * model: rates, adjustments, loans and statutory absence records. Each public Get method builds a
 * SQL text for one employee and hands it, with the company's IsSQL flag and a per-row callback, to
 * PopulateItems. The callbacks match each row's pay component ID against the company adjustments
 * already loaded on the payroll, so those must be in place before these methods run. Matched rows
 * become employee rates, adjustments or loans, and suspended components turn into warnings on the
 * employee instead.
 */
using System;
using System.Data.Common;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Services;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Maps a source attachment type to the common attachment order type; only CCAEO also looks
        /// at the attachment, splitting on the year of ApplyFrom, and any value not listed falls to
        /// AeoNp.
        /// </summary>
        private AttachmentOrderType GetAttachmentOrderType(IPPAttachmentType input, CommonEmployeeAttachment commonEmployeeAttachment)
        {
            switch (input)
            {
                case IPPAttachmentType.CCAEO:
                    // A 1992 boundary is inclusive: ApplyFrom in 1991 gives CcPre92, while any
                    // date in 1992 or later gives CcPost92.
                    return (commonEmployeeAttachment.ApplyFrom.Year >= 1992) ? AttachmentOrderType.CcPost92 : AttachmentOrderType.CcPre92;
                case IPPAttachmentType.CTAEO:
                    return AttachmentOrderType.Ctaeo;
                case IPPAttachmentType.ISDN:
                    return AttachmentOrderType.Isd;
                case IPPAttachmentType.SCAO:
                    return AttachmentOrderType.Cao;
                case IPPAttachmentType.SCMA:
                    return AttachmentOrderType.Maintenance;
                case IPPAttachmentType.SEA:
                    return AttachmentOrderType.Ea;
                case IPPAttachmentType.FAEO:
                    return AttachmentOrderType.Mcaeo;
                case IPPAttachmentType.DEA:
                    return AttachmentOrderType.Dea;
                case IPPAttachmentType.DEAHIGHER:
                    return AttachmentOrderType.DeaHigher;
                case IPPAttachmentType.WCTAEO:
                    return AttachmentOrderType.CtaeoWales;
                case IPPAttachmentType.DEOCSA:
                    return AttachmentOrderType.Csa;
                case IPPAttachmentType.PAEO:
                    return AttachmentOrderType.AeoP;
                case IPPAttachmentType.DEOCMS:
                    return AttachmentOrderType.Cma;
                default:
                    return AttachmentOrderType.AeoNp;
            }
        }

        /// <summary>
        /// Selects components that are neither unit based nor balance descending; rates take the
        /// unit-based ones and loans the balance-descending ones, so the three queries split an
        /// employee's components by these two flags.
        /// </summary>
        private string EmployeeAdjustmentQuery(CommonEmployee commonEmployee)
        {
            // Boolean literals are built by Utils from the IsSQL flag so the same query text can
            // be used against either database kind the company may use.
            return $@"SELECT [EeComponents].[EeID], 
                    [EeComponents].[PCompID],
                    [EeComponents].[ECRate],
                    [EeComponents].[ECUnits],
                    [EeComponents].[Suspended],
                    [PayComponents].[PCNettoGross],
                    [PayComponents].[PCDescr]
                    FROM [EeComponents]
                    INNER JOIN [PayComponents] ON [EeComponents].[PCompID] = [PayComponents].[PCompID]
                    WHERE [EeComponents].[EeID] = {commonEmployee.EmployeeNo}
                    AND [PayComponents].[PCUnitBased] = {Utils.GetSqlStringForBooleanDataType(false, commonEmployee.Company.IsSQL)}
                    AND [PayComponents].[PCDecendBal] = {Utils.GetSqlStringForBooleanDataType(false, commonEmployee.Company.IsSQL)}";
        }

        /// <summary>
        /// Differs from the adjustment query only in requiring PCUnitBased to be true; a component
        /// with PCDecendBal true is left to the loan query.
        /// </summary>
        private string EmployeeRateQuery(CommonEmployee commonEmployee)
        {
            return $@"SELECT [EeComponents].[EeID], 
                    [EeComponents].[PCompID],
                    [EeComponents].[ECRate],
                    [EeComponents].[ECUnits],
                    [EeComponents].[Suspended],
                    [PayComponents].[PCNettoGross],
                    [PayComponents].[PCDescr]
                    FROM [EeComponents]
                    INNER JOIN [PayComponents] ON [EeComponents].[PCompID] = [PayComponents].[PCompID]
                    WHERE [EeComponents].[EeID] = {commonEmployee.EmployeeNo}
                    AND [PayComponents].[PCUnitBased] = {Utils.GetSqlStringForBooleanDataType(true, commonEmployee.Company.IsSQL)}
                    AND [PayComponents].[PCDecendBal] = {Utils.GetSqlStringForBooleanDataType(false, commonEmployee.Company.IsSQL)}";
        }

        /// <summary>
        /// Joins Loans on both component and employee, so a component yields a row only where this
        /// employee has a loan record for it; the PayComponents join is there to filter on
        /// PCDecendBal.
        /// </summary>
        private string EmployeeLoanQuery(CommonEmployee commonEmployee)
        {
            return $@"SELECT [EeComponents].[EeID], 
                    [EeComponents].[PCompID],
                    [EeComponents].[ECAccBal],
                    [EeComponents].[ECPayYrBal],
                    [EeComponents].[ECRate],
                    [EeComponents].[Suspended],
                    [Loans].[DateCommenced],
                    [Loans].[Description]
                    FROM (([EeComponents]
                    INNER JOIN [Loans] ON [EeComponents].[PCompID] = [Loans].[PCompID] AND [EeComponents].[EeID] = [Loans].[EeID])
                    INNER JOIN [PayComponents] ON [EeComponents].[PCompID] = [PayComponents].[PCompID])
                    WHERE [EeComponents].[EeID] = {commonEmployee.EmployeeNo}
                    AND [PayComponents].[PCDecendBal] = {Utils.GetSqlStringForBooleanDataType(true, commonEmployee.Company.IsSQL)}";
        }

        /// <summary>
        /// Returns whatever PopulateItems reports; the rows themselves are added to the employee by
        /// PopulateEmployeeRate.
        /// </summary>
        public bool GetEmployeeRates(CommonEmployee commonEmployee)
        {
            return PopulateItems(commonEmployee,
                EmployeeRateQuery(commonEmployee),
                commonEmployee.Company.IsSQL,
                PopulateEmployeeRate);
        }

        public bool GetEmployeeAdjustments(CommonEmployee commonEmployee)
        {
            return PopulateItems(commonEmployee,
                EmployeeAdjustmentQuery(commonEmployee),
                commonEmployee.Company.IsSQL,
                PopulateEmployeeAdjustment);
        }

        public bool GetEmployeeLoans(CommonEmployee commonEmployee)
        {
            return PopulateItems(commonEmployee,
                EmployeeLoanQuery(commonEmployee),
                commonEmployee.Company.IsSQL,
                PopulateEmployeeLoan);
        }

        /// <summary>
        /// These three wrappers give the Populate methods the bool-returning shape PopulateItems
        /// takes, returning true whenever the work finishes without an exception.
        /// </summary>
        private bool PopulateEmployeeRate(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            PopulateRate(commonEmployee, dataReader);
            return true;
        }

        private bool PopulateEmployeeAdjustment(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            PopulateAdjustment(commonEmployee, dataReader);
            return true;
        }

        private bool PopulateEmployeeLoan(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            PopulateLoan(commonEmployee, dataReader);
            return true;
        }

        /// <summary>
        /// Rows whose PCompID matches no company adjustment are dropped without a warning; if
        /// several adjustments share the ID, FirstOrDefault takes the first.
        /// </summary>
        private void PopulateRate(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            // A missing PCompID reads as 0, so such a row can only match an adjustment whose Id is
            // 0.
            var comp = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Id == dataReader.Read("PCompID", 0));
            if (comp != null)
            {
                // A missing Suspended value reads as false, so such a row is migrated.
                if (!dataReader.Read("Suspended", false))
                {
                    // ECRate fills both Value and TargetNetToGrossValue, so a net-to-gross rate of
                    // 250 carries 250 in each; Hours comes from ECUnits.
                    CommonEmployeeRate newEmployeeRate = new CommonEmployeeRate()
                    {
                        Id = comp.Id,
                        Hours = dataReader.Read("ECUnits", default(decimal)),
                        Value = dataReader.Read("ECRate", default(decimal)),
                        IsNetToGross = dataReader.Read("PCNettoGross", false),
                        TargetNetToGrossValue = dataReader.Read("ECRate", default(decimal)),
                        Code = comp.Code
                    };
                    commonEmployee.EmployeeRates.Add(newEmployeeRate);
                }
                else
                {
                    // The suspended component is reported by ID and description, and no rate is
                    // added for it.
                    commonEmployee.WarningsToAdd.Add(new CommonMessage()
                    {
                        Message = $"Employee [{commonEmployee.Code}] - Pay component ID {dataReader.Read("PCompID", 0)} ({dataReader.Read("PCDescr", (string)null)}) is suspended, unable to migrate."
                    });
                }
            }
        }

        /// <summary>
        /// Follows the same match and suspension rules as PopulateRate, but takes no units, and
        /// also records the matched adjustment and its Id as AdjustmentNo.
        /// </summary>
        private void PopulateAdjustment(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            var comp = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Id == dataReader.Read("PCompID", 0));
            if (comp != null)
            {
                if (!dataReader.Read("Suspended", false))
                {
                    CommonEmployeeAdjustment newEmployeeAdjustment = new CommonEmployeeAdjustment()
                    {
                        Id = comp.Id,
                        Value = dataReader.Read("ECRate", default(decimal)),
                        IsNetToGross = dataReader.Read("PCNettoGross", false),
                        TargetNetToGrossValue = dataReader.Read("ECRate", default(decimal)),
                        Code = comp.Code,
                        AdjustmentNo = comp.Id,
                        Adjustment = comp
                    };
                    commonEmployee.EmployeeAdjustments.Add(newEmployeeAdjustment);
                }
                else
                {
                    commonEmployee.WarningsToAdd.Add(new CommonMessage()
                    {
                        Message = $"Employee [{commonEmployee.Code}] - Pay component ID {dataReader.Read("PCompID", 0)} ({dataReader.Read("PCDescr", (string)null)}) is suspended, unable to migrate."
                    });
                }
            }
        }

        /// <summary>
        /// Matching and suspension checks are the same as for rates, but an accepted row fills a
        /// loan object taken from the employee's Loans collection.
        /// </summary>
        private void PopulateLoan(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            var comp = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Id == dataReader.Read("PCompID", 0));
            if (comp != null)
            {
                if (!dataReader.Read("Suspended", false))
                {
                    // The key passed is one past the current Loans count, so each accepted row
                    // asks for the next number after those already held, and the returned object
                    // is then filled in place.
                    CommonEmployeeLoan commonEmployeeLoan = commonEmployee.Loans.Item(commonEmployee.Loans.Count + 1, true, true);
                    commonEmployeeLoan.IssueDate = dataReader.Read("DateCommenced", default(DateTime));
                    commonEmployeeLoan.Reference = dataReader.Read("Description", (string)null);
                    commonEmployeeLoan.Code = comp.Code;
                    // The amount lent is the outstanding balance plus what has been paid this
                    // year, with the latter also stored as PreviouslyPaid: ECAccBal 600 and
                    // ECPayYrBal 400 give LoanAmount 1000 and PreviouslyPaid 400.
                    commonEmployeeLoan.LoanAmount = dataReader.Read("ECAccBal", default(decimal)) + dataReader.Read("ECPayYrBal", default(decimal));
                    commonEmployeeLoan.PreviouslyPaid = dataReader.Read("ECPayYrBal", default(decimal));
                    // ECRate is taken as the sum deducted each period.
                    commonEmployeeLoan.PeriodAmount = dataReader.Read("ECRate", default(decimal));
                }
                else
                {
                    // The warning names the loan by its description rather than by component ID.
                    commonEmployee.WarningsToAdd.Add(new CommonMessage()
                    {
                        Message = $"Employee [{commonEmployee.Code}] - The loan '{dataReader.Read("Description", (string)null)}' is attached to a suspended pay component, unable to migrate."
                    });
                }
            }
        }

        /// <summary>
        /// Runs two queries in order, keyed on commonEmployee.Id rather than EmployeeNo, and
        /// returns true whatever either PopulateItems call reports.
        /// </summary>
        public bool GetEmployeeStatutoryLeaves(CommonEmployee commonEmployee)
        {
            // Takes absence types 1 and 2 whose payments stop on or after 6 April of the company
            // year; with Year 2023 the cutoff is 6 April 2023, so records that ended earlier are
            // left out.
            var query = string.Format(
                @"SELECT [EeAbsence_Record].[AbsenceTypeID],
                    [EeAbsence_Record].[IsAutopayExactPeriod],
                    [EeAbsence_Record].[PaymentsStart] AS StartDate,
                    [EeAbsence_Record].[PaymentsStop] AS EndDate,
                    [EeAbsence_Record].[OtherDate1],
                    [EeAbsence_Record].[OtherDate2],
                    [EeAbsence_Record].[OtherDate3],
                    [EeAbsence_Record].[OtherDate4],
                    [EeAbsence_Record].[OtherDate6],
                    [EeAbsence_Record].[AWE],
                    [EeAbsence_Record].[BackpayAdjust],
                    [EeAbsence_Record].[ATGTotal],
                    [EeAbsence_Record].[OffsetTotal]
                    FROM [EeAbsence_Record]
                    WHERE [EeAbsence_Record].[EeID] = {0}
                    AND [EeAbsence_Record].[AbsenceTypeID] >= 1
                    AND [EeAbsence_Record].[AbsenceTypeID] <= 2
                    AND [EeAbsence_Record].[PaymentsStop] >= {1}",
                commonEmployee.Id,
                Utils.GetSqlStringForDateDataType(new DateTime(commonEmployee.Company.Year, 4, 6), commonEmployee.Company.IsSQL));

            PopulateItems(commonEmployee, query, commonEmployee.Company.IsSQL, PopulateEmployeeStatutoryLeaves);

            // Takes absence types 3, 4 and 9 to 12 with their leave rows of status 1, one result
            // row per leave row, with no date cutoff.
            query = string.Format(
                @"SELECT [EeAbsence_Record].[AbsenceTypeID],
                    [EeAbsence_Record].[AbsenceRecordID],
                    [EeAbsence_Record].[IsAutopayExactPeriod],
                    [EeAbsence_Record].[OtherDate1],
                    [EeAbsence_Record].[OtherDate2],
                    [EeAbsence_Record].[OtherDate3],
                    [EeAbsence_Record].[OtherDate4],
                    [EeAbsence_Record].[OtherDate6],
                    [EeAbsence_Record].[AWE],
                    [EeAbsence_Record].[BackpayAdjust],
                    [EeAbsence_Record].[ATGTotal],
                    [EeAbsence_Record].[OffsetTotal],
                    [EeAbsence_Record_Leave].[Start_Date] AS StartDate,
                    [EeAbsence_Record_Leave].[End_Date] AS EndDate,
                    [EeAbsence_Record_Leave].[No_Of_Weeks] AS NumberOfWeeks,
                    [EeAbsence_Record_Leave].[Tier_Type_ID] AS TierTypeID
                    FROM [EeAbsence_Record]
                    INNER JOIN [EeAbsence_Record_Leave] ON [EeAbsence_Record].[AbsenceRecordID] = [EeAbsence_Record_Leave].[AbsenceRecordID]
                    WHERE [EeAbsence_Record].[EeID] = {0}
                    AND (([EeAbsence_Record].[AbsenceTypeID] >= 9
                    AND [EeAbsence_Record].[AbsenceTypeID] <= 12) OR ([EeAbsence_Record].[AbsenceTypeID] >= 3
                    AND [EeAbsence_Record].[AbsenceTypeID] <= 4))
                    AND [EeAbsence_Record_Leave].[Status_Type_ID] = 1
                    ORDER BY [EeAbsence_Record_Leave].[Start_Date] ASC, [EeAbsence_Record].[AbsenceRecordID] ASC",
                commonEmployee.Id);

            PopulateItems(commonEmployee, query, commonEmployee.Company.IsSQL, PopulateEmployeeStatutoryLeavesByWeek);

            return true;
        }
    }
}
