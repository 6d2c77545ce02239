using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec
{
    /// <summary>
    /// Identifies the GarnoTec product and the assembly that holds its adapter.
    /// </summary>
    public class ProductProperties : IProductProperties
    {
        public string Product => "GarnoTec";
        public string AssemblyName => "BRAROZO.Payroll.Migration.Products.GarnoTec";
    }
}
