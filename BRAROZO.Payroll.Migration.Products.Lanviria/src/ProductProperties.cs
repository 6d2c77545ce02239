/*
 * Supplies the product display name and assembly name that identify this Lanviria migration
 * module.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Lanviria
{
    public class ProductProperties : IProductProperties
    {
        public string Product => "Lanviria Payroll";
        public string AssemblyName => "BRAROZO.Payroll.Migration.Products.Lanviria";
    }
}
