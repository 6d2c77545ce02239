/*
 * Turns absence rows from the source payroll database into statutory leave entries on a
 * CommonEmployee. PopulateEmployeeStatutoryLeaves maps one reader row per absence and takes the
 * opening balance from totals on that row. PopulateEmployeeStatutoryLeavesByWeek instead builds
 * the balance by querying that absence's weekly payments through
 * PopulateEmployeeLeaveOpeningBalance and its row callback. That path keeps its progress in the
 * _absenceCurrentRecordID, _absenceCurrentWeekNumber, _absenceNumberOfWeeks,
 * _absenceWeekStartNumber and _absenceAccumulateTotal fields between calls, so later rows of the
 * same absence record carry on where the previous row stopped. PopulateEmployeeStatutoryLeaveSSP
 * separately folds daily sick rows into runs of consecutive days.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using DateTime = System.DateTime;
using String = System.String;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Maps one absence row to a new statutory leave. Rows whose type converts to NoAbsence,
        /// Other, ASPPA or ASPPB add nothing, and the method returns true in every case.
        /// </summary>
        private bool PopulateEmployeeStatutoryLeaves(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            switch (dataReader.Read(@"AbsenceTypeID", 0).ToIPPStatutoryLeaveType())
            {
                case IPPStatutoryLeaveType.NoAbsence:
                    break;
                case IPPStatutoryLeaveType.Other:
                    break;
                default:
                    // A second filter on the same converted type: ASPPA and ASPPB are also left
                    // out, and every other type gets a leave entry.
                    switch (dataReader.Read(@"AbsenceTypeID", 0).ToIPPStatutoryLeaveType())
                    {
                        case IPPStatutoryLeaveType.ASPPA:
                        case IPPStatutoryLeaveType.ASPPB:
                            break;
                        default:
                            // Count + 1 is one past the number of leaves the employee already
                            // holds, including those added by earlier rows.
                            var commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                            commonEmployeeStatutoryLeave.StatutoryLeaveType = dataReader.Read(@"AbsenceTypeID", 0).ToCommonStatutoryLeaveType();
                            commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read(@"StartDate", DateTime.MinValue);
                            commonEmployeeStatutoryLeave.LeaveDates.To = dataReader.Read(@"EndDate", DateTime.MinValue);
                            // A true IsAutopayExactPeriod maps to WeeksInPeriod, and anything else
                            // maps to DaysInPeriod.
                            commonEmployeeStatutoryLeave.PayFrequency = dataReader.Read(@"IsAutopayExactPeriod", false) ? StatutoryPayFrequency.WeeksInPeriod : StatutoryPayFrequency.DaysInPeriod;
                            // The opening balance is the sum of two totals: for example, ATGTotal
                            // 500.00 and OffsetTotal 120.00 give 620.00. The by-week variant
                            // builds this value from weekly payments instead.
                            commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read(@"ATGTotal", Decimal.Zero) + dataReader.Read(@"OffsetTotal", Decimal.Zero);
                            // AWE plus the backpay adjustment, e.g. 300.00 + 15.00 gives 315.00.
                            commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read(@"AWE", Decimal.Zero) + dataReader.Read(@"BackpayAdjust", Decimal.Zero);
                            // Which OtherDate column holds which date depends on the absence type.
                            // Types with no case here keep only the fields set above.
                            switch (dataReader.Read(@"AbsenceTypeID", 0).ToIPPStatutoryLeaveType())
                            {
                                case IPPStatutoryLeaveType.SAP:
                                case IPPStatutoryLeaveType.OSPPA:
                                    commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.ExpectedPlacementDate = dataReader.Read(@"OtherDate2", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.PlacementDate = dataReader.Read(@"OtherDate3", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.SMP:
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read(@"OtherDate6", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.OSPPB:
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read(@"OtherDate4", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.ShPPA:
                                    commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.PlacementDate = dataReader.Read(@"OtherDate2", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate2", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.ShPPB:
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.SPBP:
                                    commonEmployeeStatutoryLeave.ChildDeathDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.SNCP:
                                    commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    break;
                            }

                            // When CheckIsAddToGross returns false for this type and employee, the
                            // leave is still kept and only a warning is queued. The warning shows
                            // the leave start as dd/MM/yyyy.
                            if (!this.CheckIsAddToGross(dataReader.Read(@"AbsenceTypeID", 0).ToIPPStatutoryLeaveType(), commonEmployee.Id))
                            {
                                commonEmployee.WarningsToAdd.Add(new CommonMessage
                                {
                                    Message = string.Format(@"Employee [{0}] Statutory Leave of {1} starting {2} set as Offset (record only which doesn't effect the employees pay but is included in P32 /EPS etc), Teltatro doesn't have an equivalent setting so will be migrated as Statutory Pay.", commonEmployee.Id, commonEmployeeStatutoryLeave.StatutoryLeaveType, commonEmployeeStatutoryLeave.LeaveDates.From.ToString("dd/MM/yyyy"))
                                });
                            }

                            break;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Same mapping as PopulateEmployeeStatutoryLeaves, but for rows that each cover a block of
        /// weeks of one absence record. The opening balance comes from the weekly payment table,
        /// SNCP also gets a neonatal care date and a tier, and leaves that ended before the tax
        /// year start are dropped after being built.
        /// </summary>
        private bool PopulateEmployeeStatutoryLeavesByWeek(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            switch (dataReader.Read(@"AbsenceTypeID", 0).ToIPPStatutoryLeaveType())
            {
                case IPPStatutoryLeaveType.NoAbsence:
                    break;
                case IPPStatutoryLeaveType.Other:
                    break;
                default:
                    switch (dataReader.Read(@"AbsenceTypeID", 0).ToIPPStatutoryLeaveType())
                    {
                        case IPPStatutoryLeaveType.ASPPA:
                        case IPPStatutoryLeaveType.ASPPB:
                            break;
                        default:
                            // Rows sharing an AbsenceRecordID continue from the week where the
                            // previous row's accumulation stopped, and a row with a different ID
                            // restarts at week 1. This only works when rows of one record arrive
                            // one after another.
                            if (_absenceCurrentRecordID != dataReader.Read(@"AbsenceRecordID", 0))
                            {
                                _absenceCurrentWeekNumber = 1;
                            }

                            // These fields must be set before PopulateEmployeeLeaveOpeningBalance
                            // is called, because its query and row callback read them. The start
                            // week is cleared so that the callback takes the first paid week of
                            // this row's block.
                            _absenceCurrentRecordID = dataReader.Read(@"AbsenceRecordID", 0);
                            _absenceNumberOfWeeks = dataReader.Read(@"NumberOfWeeks", 0);
                            _absenceWeekStartNumber = 0;

                            var commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                            commonEmployeeStatutoryLeave.StatutoryLeaveType = dataReader.Read(@"AbsenceTypeID", 0).ToCommonStatutoryLeaveType();
                            commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read(@"StartDate", DateTime.MinValue);
                            commonEmployeeStatutoryLeave.LeaveDates.To = dataReader.Read(@"EndDate", DateTime.MinValue);
                            commonEmployeeStatutoryLeave.PayFrequency = dataReader.Read(@"IsAutopayExactPeriod", false) ? StatutoryPayFrequency.WeeksInPeriod : StatutoryPayFrequency.DaysInPeriod;

                            // Adds paid weekly amounts to OpeningBalance and moves
                            // _absenceCurrentWeekNumber forward for the next row of the same
                            // record.
                            this.PopulateEmployeeLeaveOpeningBalance(commonEmployee, commonEmployeeStatutoryLeave);

                            commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read(@"AWE", Decimal.Zero) + dataReader.Read(@"BackpayAdjust", Decimal.Zero);

                            switch (dataReader.Read(@"AbsenceTypeID", 0).ToIPPStatutoryLeaveType())
                            {
                                case IPPStatutoryLeaveType.SAP:
                                case IPPStatutoryLeaveType.OSPPA:
                                    commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.ExpectedPlacementDate = dataReader.Read(@"OtherDate2", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.PlacementDate = dataReader.Read(@"OtherDate3", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.SMP:
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read(@"OtherDate6", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.OSPPB:
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read(@"OtherDate4", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.ShPPA:
                                    commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.PlacementDate = dataReader.Read(@"OtherDate2", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate2", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.ShPPB:
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.SPBP:
                                    commonEmployeeStatutoryLeave.ChildDeathDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    break;
                                case IPPStatutoryLeaveType.SNCP:
                                    commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.BabyBornDate = dataReader.Read(@"OtherDate1", DateTime.MinValue);
                                    // For SNCP the baby dates share OtherDate1, so the neonatal
                                    // care date and tier come from separate columns.
                                    commonEmployeeStatutoryLeave.NeonatalCareDate = dataReader.Read(@"OtherDate2", DateTime.MinValue);
                                    commonEmployeeStatutoryLeave.SncpPaymentTier = dataReader.Read(@"TierTypeID", 0);
                                    break;
                            }

                            // Same warning rule as the single-row mapping.
                            if (!this.CheckIsAddToGross(dataReader.Read(@"AbsenceTypeID", 0).ToIPPStatutoryLeaveType(), commonEmployee.Id))
                            {
                                commonEmployee.WarningsToAdd.Add(new CommonMessage
                                {
                                    Message = string.Format(@"Employee [{0}] Statutory Leave of {1} starting {2} set as Offset (record only which doesn't effect the employees pay but is included in P32 /EPS etc), Teltatro doesn't have an equivalent setting so will be migrated as Statutory Pay.", commonEmployee.Id, commonEmployeeStatutoryLeave.StatutoryLeaveType, commonEmployeeStatutoryLeave.LeaveDates.From.ToString("dd/MM/yyyy"))
                                });
                            }

                            //exclude leaves finished before the tax year
                            if (dataReader.Read(@"EndDate", DateTime.MinValue) < commonEmployee.Company.Year.TaxYearStartDate())
                            {
                                // The removal happens only after the weekly query has run, so
                                // _absenceCurrentWeekNumber still advances for the next row of
                                // this record even when this block is dropped.
                                commonEmployee.StatutoryLeaves.Remove(commonEmployeeStatutoryLeave);
                            }

                            break;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Queries the weekly paid amounts of the current absence record from
        /// _absenceCurrentWeekNumber onwards and passes each row to the callback overload.
        /// Ascending week order matters, because the callback fixes its start week on the first
        /// paid week it sees.
        /// </summary>
        private void PopulateEmployeeLeaveOpeningBalance(CommonEmployee commonEmployee, CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave)
        {
            var sqlStatement = String.Format(
                @"SELECT [EeAbsence_Record_Week].[WeekNo],
                              [EeAbsence_Record_Week].[Paid_Amount_TD],
                              [EeAbsence_Record_Week].[AbsenceRecordID]
                              FROM [EeAbsence_Record_Week]
                              WHERE [EeAbsence_Record_Week].[AbsenceRecordID] = {0} AND WeekNo >= {1}
                              ORDER BY [EeAbsence_Record_Week].[WeekNo] ASC", _absenceCurrentRecordID, _absenceCurrentWeekNumber);

            // Re-armed on every call. The callback clears it once a week falls past the
            // compensable period, and it ignores every row after that.
            _absenceAccumulateTotal = true;
            PopulateItems(commonEmployeeStatutoryLeave, sqlStatement, commonEmployee.Company.IsSQL, PopulateEmployeeLeaveOpeningBalance);
        }

        /// <summary>
        /// Accumulate the total of the first compensable absence
        /// </summary>
        private bool PopulateEmployeeLeaveOpeningBalance(CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave, DbDataReader dataReader)
        {
            // Example with _absenceNumberOfWeeks = 3 and weeks 1 (0.00), 2 (100), 3 (100), 4 (50),
            // 5 (80). The start week becomes 2, and weeks 2 to 4 add 250. Week 5 stops the
            // accumulation and becomes the next starting week.
            if (_absenceAccumulateTotal)
            {
                var amount = dataReader.Read(@"Paid_Amount_TD", Decimal.Zero);

                if (amount > Decimal.Zero)
                {
                    // Unpaid weeks before the first paid week are skipped without fixing the
                    // start, so the period is counted from the first positive payment.
                    if (_absenceWeekStartNumber == 0)
                    {
                        _absenceWeekStartNumber = dataReader.Read(@"WeekNo", 0);
                    }

                    //if not exceed first compensable period
                    if (dataReader.Read(@"WeekNo", 0) < _absenceWeekStartNumber + _absenceNumberOfWeeks)
                    {
                        // Weeks from the start week to start + NumberOfWeeks - 1 count; for
                        // example, start 2 with 3 weeks adds weeks 2, 3 and 4.
                        commonEmployeeStatutoryLeave.OpeningBalance += amount;
                    }
                    //exceed first compensable period
                    else
                    {
                        _absenceAccumulateTotal = false;
                        // The first paid week past the period becomes the starting week of the
                        // next row's query for the same record.
                        _absenceCurrentWeekNumber = dataReader.Read(@"WeekNo", 0);
                    }
                }
                //no compensable payment so stop accumulating
                else
                {
                    //but only if current week is exceeding first compensable period
                    if (_absenceWeekStartNumber > 0 && dataReader.Read(@"WeekNo", 0) >= _absenceWeekStartNumber + _absenceNumberOfWeeks)
                    {
                        // An unpaid week inside the period, or before any paid week, does not stop
                        // accumulation. Only an unpaid week at or past the period end does.
                        _absenceAccumulateTotal = false;
                        _absenceCurrentWeekNumber = dataReader.Read(@"WeekNo", 0);
                    }
                }
            }

            // If no row reaches the end of the period, _absenceCurrentWeekNumber keeps its
            // previous value, and the next row of the same record queries from that same week.
            return true;
        }

        /// <summary>
        /// Groups daily sick rows into runs of consecutive days. Each run is written as a Sick
        /// leave with the run's earliest and latest day and the AWE rate of its earliest day. Rows
        /// are read newest first: a row one day before the run's current start extends the run
        /// backwards, and anything else closes it.
        /// </summary>
        private bool PopulateEmployeeStatutoryLeaveSSP(CommonEmployee commonEmployee, DataTable sickLeaveRecords)
        {
            var currentStartDate = DateTime.MinValue;
            var currentEndDate = DateTime.MinValue;
            Decimal currentAWE = Decimal.Zero;
            // The flag is true while no run is open.
            var startNewRecord = true;

            // Trace with cutoff 6 April 2023 and rows 10 May, 9 May, 2 May, 1 Apr 2023. The rows
            // give a 9–10 May run and a single-day 2 May run. 1 April then fails the cutoff and
            // stops the loop.
            for (var i = 0; i < sickLeaveRecords.Rows.Count; i++)
            {
                var dataRow = sickLeaveRecords.Rows[i];
                var date = dataRow[@"CalendarDay"].ReadDBValue(DateTime.MinValue);

                if (!startNewRecord)
                {
                    //continue existing record
                    if (currentStartDate.AddDays(-1) == date)
                    {
                        // The run grows backwards, so currentEndDate keeps the newest day and the
                        // AWE is overwritten by each older day's rate.
                        currentStartDate = date;
                        currentAWE = dataRow[@"Rate_AWE_SSP"].ReadDBValue(Decimal.Zero);
                    }

                    //if not continue existing record, end current record and write
                    if (currentStartDate != date)
                    {
                        // After an extension, currentStartDate equals date, so reaching here means
                        // the row is neither the previous day nor a repeat of the current start. A
                        // repeated date leaves the run open and unchanged.
                        var commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

                        commonEmployeeStatutoryLeave.StatutoryLeaveType = StatutoryLeaveType.Sick;
                        commonEmployeeStatutoryLeave.LeaveDates.From = currentStartDate;
                        commonEmployeeStatutoryLeave.LeaveDates.To = currentEndDate;
                        commonEmployeeStatutoryLeave.AverageEarnings = currentAWE;

                        // Setting the flag lets this same row open the next run just below.
                        startNewRecord = true;
                    }
                }

                if (startNewRecord)
                {
                    // The cutoff is 6 April of the year before Company.Year, e.g. 6 April 2023 for
                    // Year 2024. Only the newest day of a run is checked, so a run still extends
                    // back across earlier consecutive days before the cutoff.
                    if (date >= new DateTime(commonEmployee.Company.Year - 1, 04, 06))
                    {
                        currentStartDate = date;
                        currentEndDate = date;
                        currentAWE = dataRow[@"Rate_AWE_SSP"].ReadDBValue(Decimal.Zero);
                        startNewRecord = false;
                    }
                    else
                    {
                        // With newest-first rows every later row is older still, so the first row
                        // that would open a run before the cutoff ends the scan. No run is open at
                        // that point, so nothing more is written.
                        break;
                    }
                }
            }

            //write the record still open after the last line
            if (!startNewRecord)
            {
                // Reached when the rows run out while a run is still open, e.g. when the oldest
                // row is on or after the cutoff.
                var commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);

                commonEmployeeStatutoryLeave.StatutoryLeaveType = StatutoryLeaveType.Sick;
                commonEmployeeStatutoryLeave.LeaveDates.From = currentStartDate;
                commonEmployeeStatutoryLeave.LeaveDates.To = currentEndDate;
                commonEmployeeStatutoryLeave.AverageEarnings = currentAWE;
            }

            return true;
        }
    }
}
