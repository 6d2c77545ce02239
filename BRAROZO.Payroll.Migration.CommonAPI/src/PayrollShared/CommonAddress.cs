/*
 * A postal address of up to five lines, with postcode and country.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.PayrollShared
{
    [Serializable]
    public class CommonAddress : CommonObject
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string Line4 { get; set; }
        public string Line5 { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }

        public override bool Populated => Line1.Populated() || Postcode.Populated();
    }
}
