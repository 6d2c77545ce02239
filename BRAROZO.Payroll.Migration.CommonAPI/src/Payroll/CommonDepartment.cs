/*
 * Holds one department's accounting code and address. The address is created empty, so Address is
 * non-null until it is replaced. Company finds the owning company through the parent link that
 * CommonCompany gives its Departments list.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonDepartment : CommonData
        , IDisposable
    {

        public CommonDepartment() : base()
        {
            Address = new CommonAddress();
        }

        /// <summary>
        /// Represents the accounting code of the department.
        /// </summary>
        public string AccountingCode { get; set; }

        [JsonIgnore]
        public CommonCompany Company => this.GetParent<CommonCompany>();

        public CommonAddress Address { get; set; }
    }
}
