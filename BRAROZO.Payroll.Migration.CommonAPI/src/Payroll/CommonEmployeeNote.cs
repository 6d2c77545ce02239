/*
 * Holds one dated free-text note about an employee as CommonData, with no behaviour.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonEmployeeNote : CommonData, IDisposable
    {
        public DateTime NoteDate { get; set; }
        public string NoteText { get; set; }
    }
}
