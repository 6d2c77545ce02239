namespace BRAROZO.Payroll.Migration.Products.Lanviria
{
    /// <summary>
    /// The tax years from which Lanviria's databases hold more columns.
    /// </summary>
    public enum ELanviriaTaxYear
    {
        Year2022 = 2022,
        Year2024 = 2024
    }
}
