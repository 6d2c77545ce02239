/*
 * Maps a pay code to a nominal code record held as CommonData, with no logic.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonNominalCode : CommonData, IDisposable
    {
        public string PayCode { get; set; }
    }
}
