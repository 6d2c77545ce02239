/*
 * A user name and password; it counts as filled once the user name is set, whatever the password
 * holds.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.PayrollShared
{
    [Serializable]
    public class CommonLogon : CommonObject
    {
        public string Username { get; set; }
        public string Password { get; set; }

        public override bool Populated => Username.Populated();
    }
}
