/*
 * Describes a pay rate with a default value and flags for tax, NI, pension, qualifying and
 * unsupported types. New rates start as taxable and NI-able.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonRate : CommonData, IDisposable
    {
        public bool IsTaxable { get; set; } = true;
        public bool IsNiable { get; set; } = true;

        public CommonRate()
        { }

        public bool IsPensionable { get; set; }
        public bool IsQualifying { get; set; }

        public decimal DefaultValue { get; set; }

        public bool IsUnsupportedType { get; set; }
    }
}
