namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    /// <summary>
    /// Earnie's company tables and the codes they hold.
    /// </summary>
    public static class CompanyTablesService
    {
    }
}
