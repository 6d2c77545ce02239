using BRAROZO.Payroll.Migration.CommonAPI.Base;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonEmployee : CommonData
    {
        [JsonIgnore]
        public CommonPayroll Payroll => this.GetParent<CommonPayroll>();

        [JsonIgnore]
        public CommonCompany Company => Payroll?.Company;

        public CommonEmployeeHolidaySettings EmployeeHolidaySettings { get; set; } = new CommonEmployeeHolidaySettings();

        public decimal PreviousEmploymentGrossTaxable { get; set; }

        public decimal PreviousEmploymentTaxPaid { get; set; }
    }
}
