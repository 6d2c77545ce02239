/*
 * Describes one statutory leave spell for an employee: its dates, the child-related dates that the
 * leave types rely on, and the earnings and payment settings. The constructor creates LeaveDates
 * so it starts non-null, and the employee is read from the parent chain.
 * NeonatalCareLeaveIsTooEarly is the only computed check.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonEmployeeStatutoryLeave : CommonData, IDisposable
    {
        public CommonEmployeeStatutoryLeave()
        {
            LeaveDates = new CommonDateRange();
        }

        [JsonIgnore]
        public CommonEmployee Employee => this.GetParent<CommonEmployee>();

        public CommonDateRange LeaveDates { get; set; }
        public DateTime BabyDueDate { get; set; }
        public DateTime BabyBornDate { get; set; }
        public DateTime ChildDeathDate { get; set; }
        public DateTime MatchingDate { get; set; }
        public DateTime PlacementDate { get; set; }
        public DateTime ExpectedPlacementDate { get; set; }
        public DateTime NeonatalCareDate { get; set; }
        public StatutoryLeaveType StatutoryLeaveType { get; set; }
        public decimal AverageEarnings { get; set; }
        public string Notes { get; set; }
        public decimal OpeningBalance { get; set; }
        public bool IsLeavePaySplit { get; set; }
        public bool OffsetPay { get; set; }
        public int SncpPaymentTier { get; set; }
        /// <summary>
        /// Starts as WeeksInPeriod unless set.
        /// </summary>
        public StatutoryPayFrequency PayFrequency { get; set; } = StatutoryPayFrequency.WeeksInPeriod;

        /// <summary>
        /// Only neonatal care leave is checked, and every other type returns false. If the care
        /// date is day 1, adding seven gives day 8, so leave from day 5 is too early and leave from
        /// day 8 is not, because the comparison is strictly greater.
        /// </summary>
        public bool NeonatalCareLeaveIsTooEarly
        {
            get
            {
                if (StatutoryLeaveType == StatutoryLeaveType.NeonatalCare)
                    return NeonatalCareDate.AddDays(7) > LeaveDates.From;
                return false;
            }
        }
    }
}
