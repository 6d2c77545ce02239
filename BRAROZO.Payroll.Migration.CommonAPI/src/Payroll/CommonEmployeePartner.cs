using BRAROZO.Payroll.Migration.CommonAPI.Base;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// The employee's partner, for shared parental leave.
    /// </summary>
    [Serializable]
    public class CommonEmployeePartner : CommonObject
    {
        public string Forename { get; set; }
        public string Initials { get; set; }
        public string Surname { get; set; }
        public string NINo { get; set; }
    }
}
