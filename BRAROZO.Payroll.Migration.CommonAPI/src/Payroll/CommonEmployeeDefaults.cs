/*
 * Holds one set of default values for new employees, kept in a company's EmployeeDefaults list.
 * Most settings are nullable, so a default can be absent rather than false or zero. A few start
 * with fixed values: NIRate, HoursNormallyWorked and an empty WarningsToAdd list. Company finds
 * the owner through the parent link that CommonCompany gives the list.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonEmployeeDefaults : CommonData
        , IDisposable
    {
        /// <summary>
        /// Starts at CommonUtils.DefaultNILetter and keeps it unless the source sets another
        /// letter.
        /// </summary>
        public string NIRate { get; set; } = CommonUtils.DefaultNILetter;
        public HoursNormallyWorked HoursNormallyWorked { get; set; } = HoursNormallyWorked.MoreThan30;
        public CommonEmployeeDefaults() : base()
        {
            WarningsToAdd = new List<CommonMessage>();
        }

        /// <summary>
        /// Represents a reference back to its parent Company object.
        /// </summary>
        [JsonIgnore]
        public CommonCompany Company => this.GetParent<CommonCompany>();

        public CommonDepartment Department { get; set; }
        /// <summary>
        /// Nullable, so a missing value is kept apart from an explicit false, and the same holds
        /// for the other bool? settings.
        /// </summary>
        public bool? Director { get; set; }

        public DefaultsEmploymentStatus? EmploymentStatus { get; set; }

        public decimal? HolidayEntitlement { get; set; }

        public decimal? HolidayLeft { get; set; }
        public DefaultsHolidayPeriod? HolidayPeriod { get; set; }
        public decimal? HolidayRate { get; set; }
        public string JobTitle { get; set; }
        public bool? Male { get; set; }

        public int? NextPayPeriod { get; set; }
        public string PayFrequency { get; set; }
        public PaymentMethod? PayMethod { get; set; }
        public bool? RoundingActive { get; set; }
        public decimal? Salary { get; set; }
        public decimal? SalaryYTD { get; set; }
        public string TaxCode { get; set; }
        public string Title { get; set; }
        public bool? Week1 { get; set; }
        public MaritalStatus? MaritalStatus { get; set; }
        public bool? ErsNINotPayable { get; set; }

        /// <summary>
        /// Not nullable, so it reads false unless it is set.
        /// </summary>
        public bool WithholdTaxRefundIfPayIsZero { get; set; }

        public List<CommonMessage> WarningsToAdd { get; set; }
    }
}
