/*
 * Records an employee's EVC identifier and three right flags, each paired with a nullable time it
 * was last actioned, so a right that has not been actioned holds null.
 */
using System;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonEmployeeEVCSettings
    {
        public string EvcId { get; set; }
        public bool RightToDelete { get; set; }
        public bool RightToRestrict { get; set; }
        public bool RightToSAR { get; set; }
        public DateTime? RightToDeleteLastActioned { get; set; }
        public DateTime? RightToRestrictLastActioned { get; set; }
        public DateTime? RightToSARLastActioned { get; set; }
    }
}
