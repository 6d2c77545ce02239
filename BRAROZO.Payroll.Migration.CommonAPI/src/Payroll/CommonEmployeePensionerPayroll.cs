using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Pensioner payroll details for one employee.
    /// </summary>
    public class CommonEmployeePensionerPayroll
    {
        public bool InReceiptOfPension { get; set; }
        public bool Bereaved { get; set; }
        public decimal Amount { get; set; }

        /// <summary>
        /// This should only ever be set to true in the <see cref="Controllers.CompanyController.PreSetupMigrateEmployees"/> or
        /// <see cref="Controllers.CompanyController.PreSetupUpdateExistingEmployees"/>. It does not pass validation when
        /// <see cref="EmployeeAPIFactory"/> calls the normal method. This is because we want to catch what the customer has entered in the aqua portal.
        /// So we cannot have a toggle and have to make two data types so we can have two methods.
        /// </summary>
        public bool StartDateNotPopulatedInSource { get; set; } = true;

        /// <summary>
        /// Used in the aqua portal when sent in the new format. The PensionSchemeStartDateType depends on what data is sent from BRAROZO.Payroll.Aqua.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }
        /// <summary>
        /// Records whether the NI letter was forced to X for this pensioner.
        /// </summary>
        public bool ForcedNILetterChangeToX { get; set; }
    }
}
