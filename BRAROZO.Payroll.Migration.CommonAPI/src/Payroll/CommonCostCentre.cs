/*
 * Describes a cost centre as CommonData carrying a title and an accounting code, with no behaviour
 * of its own.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonCostCentre : CommonData, IDisposable
    {
        public string Title { get; set; }
        public string AccountingCode { get; set; }
    }
}
