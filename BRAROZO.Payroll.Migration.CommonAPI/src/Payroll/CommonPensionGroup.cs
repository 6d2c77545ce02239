/*
 * Holds a company's pension group: the id of its pension fund and a flag that excludes it from
 * company-based funds. The company comes through the JSON-ignored parent link.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonPensionGroup : CommonData, IDisposable
    {
        public CommonPensionGroup()
        {}

        #region Parent

        [JsonIgnore]
        public CommonCompany Company { get => this.GetParent<CommonCompany>(); }

        #endregion

        #region Properties

        public int PensionFundId { get; set; }

        public bool ExcludeFromCompanyBasedFunds { get; set; }

        #endregion
    }
}   
