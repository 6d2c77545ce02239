namespace BRAROZO.Payroll.Migration.CommonAPI.ProductAPI
{
    /// <summary>
    /// Names a product and the assembly that holds it.
    /// </summary>
    public interface IProductProperties
    {
        string Product { get; }
        string AssemblyName { get; }
    }
}
