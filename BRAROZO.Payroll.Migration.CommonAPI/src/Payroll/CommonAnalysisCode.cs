/*
 * An analysis code with its title; its company comes from the parent link and is not written to
 * JSON.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonAnalysisCode : CommonData
    {
        [JsonIgnore]
        public CommonCompany Company => this.GetParent<CommonCompany>();

        public string Title { get; set; }
    }
}
