/*
 * Copies one statutory leave record from a dynamic source object onto a common employee by
 * appending a new statutory leave entry. Common fields are read first, then the leave type parsed
 * from the source's "type" string decides which extra dates are read; absent values fall back to 0
 * or DateTime.MinValue.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        private void PopulateSingleEmployeeStatutoryLeave(CommonEmployee commonEmployee, dynamic leave, DateTime? toDate, string suffix = "")
        {
            // When the check on toDate fails, nothing is added to the employee.
            if (!IncludeStatustoryLeave(toDate))
            {
                return;
            }

            // Index Count + 1 is one past the current count, e.g. 3 when two leaves exist, so each
            // call fills a fresh entry rather than overwriting an earlier one.
            var statutoryAbsence = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
            statutoryAbsence.StatutoryLeaveType = ((string)leave["type"].Value).ToCommonStatutoryLeaveType();
            statutoryAbsence.AverageEarnings = (decimal?)leave["average_earnings"].Value ?? 0;
            // The suffix selects alternative keys: with the default empty suffix these read
            // "start" and "end", with suffix "_x" they read "start_x" and "end_x".
            statutoryAbsence.LeaveDates.From = (DateTime?)leave["start" + suffix].Value ?? DateTime.MinValue;
            statutoryAbsence.LeaveDates.To = (DateTime?)leave["end" + suffix].Value ?? DateTime.MinValue;

            // Types not listed here keep only the common fields set above.
            switch (statutoryAbsence.StatutoryLeaveType)
            {
                case StatutoryLeaveType.SharedParental:
                    statutoryAbsence.BabyDueDate = (DateTime?)leave["due_date"].Value ?? DateTime.MinValue;
                    statutoryAbsence.BabyBornDate = (DateTime?)leave["date_of_birth"].Value ?? DateTime.MinValue;
                    break;

                case StatutoryLeaveType.Maternity:
                case StatutoryLeaveType.Paternity:
                    statutoryAbsence.BabyDueDate = (DateTime?)leave["due_date"].Value ?? DateTime.MinValue;
                    statutoryAbsence.BabyBornDate = (DateTime?)leave["date_of_birth"].Value ?? DateTime.MinValue;
                    break;

                case StatutoryLeaveType.Adoption:
                    statutoryAbsence.BabyDueDate = (DateTime?)leave["due_date"].Value ?? DateTime.MinValue;
                    statutoryAbsence.BabyBornDate = (DateTime?)leave["date_of_birth"].Value ?? DateTime.MinValue;
                    statutoryAbsence.MatchingDate = (DateTime?)leave["matching_date"].Value ?? DateTime.MinValue;
                    statutoryAbsence.PlacementDate = (DateTime?)leave["placement_date"].Value ?? DateTime.MinValue;
                    statutoryAbsence.ExpectedPlacementDate = (DateTime?)leave["expected_placement_date"].Value ?? DateTime.MinValue;
                    break;

                case StatutoryLeaveType.Bereavement:
                    // Bereavement reads its single date from the "date" key.
                    statutoryAbsence.ChildDeathDate = (DateTime?)leave["date"].Value ?? DateTime.MinValue;
                    break;
            }
        }
    }
}
