/*
 * Builds a CommonEmployee's adjustments, loans and statutory leaves from export responses already
 * held in fields of this class. Each method scans an export list for the first entry whose
 * EmployeeNumber equals the employee's EmployeeNo. It then reads values from that entry's
 * ExportVariableValues array, either in repeating groups or at fixed positions. Adjustments
 * combine two responses and resolve each item through a number-to-id lookup to a company
 * adjustment, so the company's CompanyAdjustments must be filled before GetEmployeeAdjustments
 * runs or nothing is added. Loans and leaves both read the employees response, and each leave type
 * is switched on by one date slot.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;
using System;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services
{
    public partial class SourceService
    {
        #region Adjustments

        /// <summary>
        /// Rebuilds EmployeeAdjustments from the components response and then appends entries from
        /// the deductions response. A response field that is null is skipped, and the method
        /// returns true whenever it finishes.
        /// </summary>
        public bool GetEmployeeAdjustments(CommonEmployee commonEmployee)
        {
            GetEmployeesExport filteredResponse = null;
            if (_quanelinGetEmployeeResponseComponents != null)
            {
                foreach (var empResponse in _quanelinGetEmployeeResponseComponents.GetEmployeesExport)
                {
                    // The search stops at the first matching entry, so a later entry with the same
                    // employee number in the same response is ignored.
                    if (empResponse.EmployeeNumber == commonEmployee.EmployeeNo)
                    {
                        filteredResponse = empResponse;
                        break;
                    }
                }
                // The list is recreated once a components response exists, even when no entry
                // matches this employee. In that case the employee ends with an empty adjustments
                // list unless the deductions pass below adds to it.
                commonEmployee.EmployeeAdjustments = new CommonDataList<CommonEmployeeAdjustment, CommonEmployee>(commonEmployee);

                // Component values come in groups of five: offset 1 holds the component number, 2
                // the value and 4 the value to date, while offsets 0 and 3 are not read here.
                // Integer division drops a trailing incomplete group, so 12 values give two
                // groups. A null filteredResponse ends the loop before any group is read.
                for (int j = 0; filteredResponse != null && j < filteredResponse.ExportVariableValues.Length / 5; j++)
                {
                    // For group j = 2, loopIndex is 10 and the slots read are 11, 12 and 14.
                    int loopIndex = j * 5;

                    var componentNumber = filteredResponse.ExportVariableValues[loopIndex + 1].Value.ToInt(0);
                    // The component number is translated to an adjustment id through a lookup held
                    // by this class, and that id is then matched against the company's
                    // adjustments.
                    var adjustmentId = _componentNumberToAdjustmentId[componentNumber];
                    var compAdjustment = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdjustment => compAdjustment.Id == adjustmentId);
                    // An item whose id has no matching company adjustment is skipped without any
                    // message.
                    if (compAdjustment != null)
                    {
                        // Both Id and AdjustmentNo take the company adjustment's id, and Code and
                        // the Adjustment reference come from the same company record. Only the two
                        // amounts come from the export.
                        var currentAdj = new CommonEmployeeAdjustment
                        {
                            Id = compAdjustment.Id,
                            Value = filteredResponse.ExportVariableValues[loopIndex + 2].Value.ToDecimal(),
                            ValueToDate = filteredResponse.ExportVariableValues[loopIndex + 4].Value.ToDecimal(),
                            Code = compAdjustment.Code,
                            AdjustmentNo = compAdjustment.Id,
                            Adjustment = compAdjustment
                        };

                        commonEmployee.EmployeeAdjustments.Add(currentAdj);
                    }
                }
            }

            // The deductions pass reuses filteredResponse, so it is cleared first. Otherwise a
            // components match would be used for an employee who has no deductions entry.
            if (_quanelinGetEmployeeResponseDeductions != null)
            {
                filteredResponse = null;
                foreach (var empResponse in _quanelinGetEmployeeResponseDeductions.GetEmployeesExport)
                {
                    if (empResponse.EmployeeNumber == commonEmployee.EmployeeNo)
                    {
                        filteredResponse = empResponse;
                        break;
                    }
                }
                if (filteredResponse != null)
                {
                    // Deduction values come in groups of four: offset 1 is the deduction number, 2
                    // the value and 3 the value to date. For j = 1, loopIndex is 4 and slots 5, 6
                    // and 7 are read.
                    for (int j = 0; j < filteredResponse.ExportVariableValues.Length / 4; j++)
                    {
                        int loopIndex = j * 4;

                        var deductionNumber = filteredResponse.ExportVariableValues[loopIndex + 1].Value.ToInt(0);
                        // Deduction numbers go through their own lookup, separate from the
                        // component one, but both resolve to ids in the same CompanyAdjustments
                        // collection.
                        var adjustmentId = _deductionNumberToAdjustmentId[deductionNumber];

                        var compAdjustment = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdjustment => compAdjustment.Id == adjustmentId);
                        if (compAdjustment != null)
                        {
                            var currentAdj = new CommonEmployeeAdjustment
                            {
                                Id = compAdjustment.Id,
                                Value = filteredResponse.ExportVariableValues[loopIndex + 2].Value.ToDecimal(),
                                ValueToDate = filteredResponse.ExportVariableValues[loopIndex + 3].Value.ToDecimal(),
                                Code = compAdjustment.Code,
                                AdjustmentNo = compAdjustment.Id,
                                Adjustment = compAdjustment
                            };

                            // Deduction-based adjustments are appended after the component-based
                            // ones in the same list.
                            commonEmployee.EmployeeAdjustments.Add(currentAdj);
                        }
                    }
                }
            }
            // True is returned whether or not anything was added.
            return true;
        }

        #endregion

        /// <summary>
        /// Replaces Loans with up to three loans read from fixed slots of the employees response.
        /// Each loan uses a block of five slots holding issue date, amount, period amount,
        /// previously paid and reference, at 259 to 263, 264 to 268 and 269 to 273.
        /// </summary>
        public bool GetEmployeeLoans(CommonEmployee commonEmployee)
        {
            GetEmployeesExport filteredResponse = null;
            if (_quanelinGetEmployeeResponseEmployees != null)
            {
                foreach (var empResponse in _quanelinGetEmployeeResponseEmployees.GetEmployeesExport)
                {
                    if (empResponse.EmployeeNumber == commonEmployee.EmployeeNo)
                    {
                        filteredResponse = empResponse;
                        break;
                    }
                }
                // The loan list is rebuilt from scratch, so loans set on the employee before this
                // call are discarded.
                commonEmployee.Loans = new CommonDataList<CommonEmployeeLoan, CommonEmployee>(commonEmployee);

                var firstLoanAmt = filteredResponse.ExportVariableValues[260].Value.ToDecimal();
                // A loan is created only for an amount above zero; a zero or negative amount
                // leaves that loan out.
                if (firstLoanAmt > 0)
                {
                    // Id and Code are fixed per slot block rather than counted. A lone second loan
                    // therefore still gets Id 2 and MIGRATIONLOAN2 instead of being renumbered.
                    var firstLoan = new CommonEmployeeLoan
                    {
                        Id = 1,
                        Code = "MIGRATIONLOAN1",
                        IssueDate = filteredResponse.ExportVariableValues[259].Value.ToDateTime(),
                        LoanAmount = firstLoanAmt,
                        PeriodAmount = filteredResponse.ExportVariableValues[261].Value.ToDecimal(),
                        PreviouslyPaid = filteredResponse.ExportVariableValues[262].Value.ToDecimal(),
                        Reference = filteredResponse.ExportVariableValues[263].Value
                    };

                    commonEmployee.Loans.Add(firstLoan);
                }

                // Second loan block: the amount is at 265 and the issue date at 264, the same
                // layout as the first block shifted by five.
                var secondLoanAmt = filteredResponse.ExportVariableValues[265].Value.ToDecimal();
                if (secondLoanAmt > 0)
                {
                    var secondLoan = new CommonEmployeeLoan
                    {
                        Id = 2,
                        Code = "MIGRATIONLOAN2",
                        IssueDate = filteredResponse.ExportVariableValues[264].Value.ToDateTime(),
                        LoanAmount = secondLoanAmt,
                        PeriodAmount = filteredResponse.ExportVariableValues[266].Value.ToDecimal(),
                        PreviouslyPaid = filteredResponse.ExportVariableValues[267].Value.ToDecimal(),
                        Reference = filteredResponse.ExportVariableValues[268].Value
                    };

                    commonEmployee.Loans.Add(secondLoan);
                }

                // Third loan block, shifted by a further five slots.
                var thirdLoanAmt = filteredResponse.ExportVariableValues[270].Value.ToDecimal();
                if (thirdLoanAmt > 0)
                {
                    var thirdLoan = new CommonEmployeeLoan
                    {
                        Id = 3,
                        Code = "MIGRATIONLOAN3",
                        IssueDate = filteredResponse.ExportVariableValues[269].Value.ToDateTime(),
                        LoanAmount = thirdLoanAmt,
                        PeriodAmount = filteredResponse.ExportVariableValues[271].Value.ToDecimal(),
                        PreviouslyPaid = filteredResponse.ExportVariableValues[272].Value.ToDecimal(),
                        Reference = filteredResponse.ExportVariableValues[273].Value
                    };

                    commonEmployee.Loans.Add(thirdLoan);
                }
            }
            return true;
        }

        /// <summary>
        /// Adds statutory leave entries from fixed slots of the employees response, one block per
        /// leave type. Each block is created only when its trigger slot holds a date other than
        /// DateTime.MinValue, or, for sick leave, a positive balance. Entries are appended to the
        /// existing StatutoryLeaves collection, which is not cleared here, in this order:
        /// maternity, paternity, adoption, paternity adoption, shared parental, shared parental
        /// adoption, bereavement, sick and neonatal care.
        /// </summary>
        public bool GetEmployeeStatutoryLeaves(CommonEmployee commonEmployee)
        {
            GetEmployeesExport filteredResponse = null;
            if (_quanelinGetEmployeeResponseEmployees != null)
            {
                foreach (var empResponse in _quanelinGetEmployeeResponseEmployees.GetEmployeesExport)
                {
                    if (empResponse.EmployeeNumber == commonEmployee.EmployeeNo)
                    {
                        filteredResponse = empResponse;
                        break;
                    }
                }
                // Slot 274 only acts as the maternity trigger; its date is not copied onto the
                // leave.
                if (filteredResponse.ExportVariableValues[274].Value.ToDateTime() != DateTime.MinValue)
                {
                    // Asking for Count + 1 requests the position after the existing entries. Each
                    // block counts again, so entries added by earlier blocks push later ones
                    // along.
                    var mate = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    mate.StatutoryLeaveType = StatutoryLeaveType.Maternity;
                    mate.AverageEarnings = filteredResponse.ExportVariableValues[275].Value.ToDecimal();
                    mate.LeaveDates.From = filteredResponse.ExportVariableValues[276].Value.ToDateTime();
                    mate.LeaveDates.To = filteredResponse.ExportVariableValues[277].Value.ToDateTime();
                    mate.OpeningBalance = filteredResponse.ExportVariableValues[278].Value.ToDecimal();
                    // Every leave type except sick leave is set to WeeksInPeriod.
                    mate.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                    mate.BabyDueDate = filteredResponse.ExportVariableValues[279].Value.ToDateTime();
                }
                if (filteredResponse.ExportVariableValues[280].Value.ToDateTime() != DateTime.MinValue)
                {
                    var pate = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    pate.StatutoryLeaveType = StatutoryLeaveType.Paternity;
                    pate.AverageEarnings = filteredResponse.ExportVariableValues[281].Value.ToDecimal();
                    pate.LeaveDates.From = filteredResponse.ExportVariableValues[282].Value.ToDateTime();
                    pate.LeaveDates.To = filteredResponse.ExportVariableValues[283].Value.ToDateTime();
                    pate.OpeningBalance = filteredResponse.ExportVariableValues[284].Value.ToDecimal();
                    pate.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                    pate.BabyDueDate = filteredResponse.ExportVariableValues[285].Value.ToDateTime();
                    // Paternity also records the birth date from slot 286, which maternity does
                    // not.
                    pate.BabyBornDate = filteredResponse.ExportVariableValues[286].Value.ToDateTime();

                    // A date in slot 374 means the paternity leave is taken as two separate weeks,
                    // so the single entry is split into two one-week entries.
                    var secondWeekStart = filteredResponse.ExportVariableValues[374].Value.ToDateTime();
                    if (secondWeekStart != DateTime.MinValue)
                    {
                        // The first week is cut to seven days, From plus six days counted
                        // inclusively, which replaces the end date read from slot 283.
                        pate.LeaveDates.To = pate.LeaveDates.From.AddDays(6);
                        var totalBalance = pate.OpeningBalance;
                        // The balance is halved and rounded to two places, and the second week
                        // takes the remainder so the two parts always add up to the original.
                        // Math.Round on a decimal rounds midpoints to even, so 75.25 gives 37.62
                        // here and 37.63 for the second week.
                        pate.OpeningBalance = Math.Round(totalBalance / 2, 2);

                        var secondWeek = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                        // The second week starts as a copy of the first. The assignments that
                        // follow run after the copy, so they decide its split flag, dates and
                        // balance.
                        CopyCommonEmployeeStatutoryLeaveSpp(pate, secondWeek);
                        secondWeek.IsLeavePaySplit = true;
                        secondWeek.LeaveDates.From = secondWeekStart;
                        secondWeek.LeaveDates.To = secondWeek.LeaveDates.From.AddDays(6);
                        // The original total is kept in totalBalance because OpeningBalance on the
                        // first week has already been halved; subtracting that value from itself
                        // would give zero.
                        secondWeek.OpeningBalance = totalBalance - pate.OpeningBalance;
                    }
                }
                if (filteredResponse.ExportVariableValues[287].Value.ToDateTime() != DateTime.MinValue)
                {
                    var adop = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    adop.StatutoryLeaveType = StatutoryLeaveType.Adoption;
                    adop.AverageEarnings = filteredResponse.ExportVariableValues[288].Value.ToDecimal();
                    adop.LeaveDates.From = filteredResponse.ExportVariableValues[289].Value.ToDateTime();
                    adop.LeaveDates.To = filteredResponse.ExportVariableValues[290].Value.ToDateTime();
                    adop.OpeningBalance = filteredResponse.ExportVariableValues[291].Value.ToDecimal();
                    adop.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                    adop.MatchingDate = filteredResponse.ExportVariableValues[292].Value.ToDateTime();
                    // Slot 293 holds the expected placement date and slot 294 the actual one, so
                    // these two assignments read the slots out of order.
                    adop.PlacementDate = filteredResponse.ExportVariableValues[294].Value.ToDateTime();
                    adop.ExpectedPlacementDate = filteredResponse.ExportVariableValues[293].Value.ToDateTime();
                }
                if (filteredResponse.ExportVariableValues[295].Value.ToDateTime() != DateTime.MinValue)
                {
                    var pateAdop = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    pateAdop.StatutoryLeaveType = StatutoryLeaveType.PaternityAdoption;
                    pateAdop.AverageEarnings = filteredResponse.ExportVariableValues[296].Value.ToDecimal();
                    pateAdop.LeaveDates.From = filteredResponse.ExportVariableValues[297].Value.ToDateTime();
                    pateAdop.LeaveDates.To = filteredResponse.ExportVariableValues[298].Value.ToDateTime();
                    pateAdop.OpeningBalance = filteredResponse.ExportVariableValues[299].Value.ToDecimal();
                    pateAdop.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                    pateAdop.MatchingDate = filteredResponse.ExportVariableValues[300].Value.ToDateTime();
                    pateAdop.PlacementDate = filteredResponse.ExportVariableValues[302].Value.ToDateTime();
                    pateAdop.ExpectedPlacementDate = filteredResponse.ExportVariableValues[301].Value.ToDateTime();

                    // Paternity adoption is split in the same way as paternity, with the second
                    // week's start date in slot 375.
                    var secondWeekStart = filteredResponse.ExportVariableValues[375].Value.ToDateTime();
                    if (secondWeekStart != DateTime.MinValue)
                    {
                        pateAdop.LeaveDates.To = pateAdop.LeaveDates.From.AddDays(6);
                        var totalBalance = pateAdop.OpeningBalance;
                        pateAdop.OpeningBalance = Math.Round(totalBalance / 2, 2);

                        var secondWeek = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                        CopyCommonEmployeeStatutoryLeaveSpp(pateAdop, secondWeek);
                        secondWeek.IsLeavePaySplit = true;
                        secondWeek.LeaveDates.From = secondWeekStart;
                        secondWeek.LeaveDates.To = secondWeek.LeaveDates.From.AddDays(6);
                        secondWeek.OpeningBalance = totalBalance - pateAdop.OpeningBalance;
                    }
                }
                // For shared parental leave the trigger date is itself the baby due date, so it is
                // read once and reused.
                var shppDueDate = filteredResponse.ExportVariableValues[303].Value.ToDateTime();
                if (shppDueDate != DateTime.MinValue)
                {
                    var shpp = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    shpp.StatutoryLeaveType = StatutoryLeaveType.SharedParental;
                    shpp.AverageEarnings = filteredResponse.ExportVariableValues[304].Value.ToDecimal();
                    shpp.LeaveDates.From = filteredResponse.ExportVariableValues[305].Value.ToDateTime();
                    shpp.LeaveDates.To = filteredResponse.ExportVariableValues[306].Value.ToDateTime();
                    shpp.OpeningBalance = filteredResponse.ExportVariableValues[307].Value.ToDecimal();
                    shpp.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                    shpp.BabyDueDate = shppDueDate;
                }
                // Likewise, the shared parental adoption trigger is its expected placement date.
                var shpaExpectedPlacement = filteredResponse.ExportVariableValues[308].Value.ToDateTime();
                if (shpaExpectedPlacement != DateTime.MinValue)
                {
                    var shpa = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    shpa.StatutoryLeaveType = StatutoryLeaveType.SharedParentalAdoption;
                    shpa.AverageEarnings = filteredResponse.ExportVariableValues[309].Value.ToDecimal();
                    shpa.LeaveDates.From = filteredResponse.ExportVariableValues[310].Value.ToDateTime();
                    shpa.LeaveDates.To = filteredResponse.ExportVariableValues[311].Value.ToDateTime();
                    shpa.OpeningBalance = filteredResponse.ExportVariableValues[312].Value.ToDecimal();
                    shpa.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                    shpa.MatchingDate = filteredResponse.ExportVariableValues[313].Value.ToDateTime();
                    shpa.PlacementDate = filteredResponse.ExportVariableValues[314].Value.ToDateTime();
                    shpa.ExpectedPlacementDate = shpaExpectedPlacement;
                }
                // Bereavement stores the date of the child's death from slot 320.
                if (filteredResponse.ExportVariableValues[315].Value.ToDateTime() != DateTime.MinValue)
                {
                    var bereavement = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    bereavement.StatutoryLeaveType = StatutoryLeaveType.Bereavement;
                    bereavement.AverageEarnings = filteredResponse.ExportVariableValues[316].Value.ToDecimal();
                    bereavement.LeaveDates.From = filteredResponse.ExportVariableValues[317].Value.ToDateTime();
                    bereavement.LeaveDates.To = filteredResponse.ExportVariableValues[318].Value.ToDateTime();
                    bereavement.OpeningBalance = filteredResponse.ExportVariableValues[319].Value.ToDecimal();
                    bereavement.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                    bereavement.ChildDeathDate = filteredResponse.ExportVariableValues[320].Value.ToDateTime();
                }
                var sickBalance = filteredResponse.ExportVariableValues[373].Value.ToDecimal();
                var sickStart = filteredResponse.ExportVariableValues[371].Value.ToDateTime();
                // Sick leave is created when either a positive balance or a start date is present.
                // It can therefore keep a start of DateTime.MinValue when only the balance is set.
                // Unlike the other types it gets no average earnings and uses DaysInPeriod.
                if (sickBalance > 0 || sickStart != DateTime.MinValue)
                {
                    var sick = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    sick.StatutoryLeaveType = StatutoryLeaveType.Sick;
                    sick.LeaveDates.From = sickStart;
                    sick.LeaveDates.To = filteredResponse.ExportVariableValues[372].Value.ToDateTime();
                    sick.OpeningBalance = sickBalance;
                    sick.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
                }
                // Neonatal care is triggered by the baby's birth date in slot 377, which also
                // becomes BabyBornDate.
                var neonatalBornDate = filteredResponse.ExportVariableValues[377].Value.ToDateTime();
                if (neonatalBornDate != DateTime.MinValue)
                {
                    var neonatal = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                    neonatal.StatutoryLeaveType = StatutoryLeaveType.NeonatalCare;
                    neonatal.AverageEarnings = filteredResponse.ExportVariableValues[378].Value.ToDecimal();
                    neonatal.LeaveDates.From = filteredResponse.ExportVariableValues[379].Value.ToDateTime();
                    neonatal.LeaveDates.To = filteredResponse.ExportVariableValues[380].Value.ToDateTime();
                    neonatal.OpeningBalance = filteredResponse.ExportVariableValues[381].Value.ToDecimal();
                    neonatal.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;
                    neonatal.NeonatalCareDate = filteredResponse.ExportVariableValues[382].Value.ToDateTime();
                    neonatal.BabyBornDate = neonatalBornDate;

                    // The created entry is always recorded as tier one.
                    neonatal.SncpPaymentTier = 1;

                    // A tier two start date in slot 387 does not create a second entry. It only
                    // adds a warning to the company's WarningsToAdd naming the employee code and
                    // the date, so the tier two leave has to be added by hand.
                    var tierTwo = filteredResponse.ExportVariableValues[387].Value.ToDateTime();
                    if (tierTwo != DateTime.MinValue)
                    {
                        commonEmployee.Company.WarningsToAdd.Add(new CommonMessage { Message = $"Employee [{commonEmployee.Code}] Neonatal Care leave Tier Two with start date {tierTwo.ToShortDateString()} could not be upgraded. Please check the end date of the Tier One leave created and add the Tier Two leave manually.", Level = APIAuditLevel.Warning });
                    }
                }
            }
            // As with the other methods, true is returned whenever the method finishes.
            return true;
        }
    }
}
