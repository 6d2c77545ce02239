/*
 * Identifies this migration product by display name and by the assembly that holds it.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ
{
    public class ProductProperties : IProductProperties
    {
        public string Product => "Earnie IQ";
        public string AssemblyName => "BRAROZO.Payroll.Migration.Products.EarnieIQ";
    }
}
