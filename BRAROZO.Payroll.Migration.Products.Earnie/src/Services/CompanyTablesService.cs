using BRAROZO.Payroll.Migration.Products.EldaFen.Services;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    /// <summary>
    /// Earnie's company tables and the values they hold.
    /// </summary>
    public static class CompanyTablesService
    {
        /// <summary>
        /// An SSP qualifying pattern as Earnie stores it, read as EldaFen's BusinessWorkingDays reads
        /// the same column.
        /// </summary>
        internal class EarnieWorkingDays : BusinessWorkingDays
        {
            public EarnieWorkingDays(string databaseValue) : base(databaseValue) { }
        }
    }
}
