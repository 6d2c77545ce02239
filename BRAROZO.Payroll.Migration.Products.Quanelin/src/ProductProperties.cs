/*
 * Gives the product name and assembly name that IProductProperties asks for, both fixed strings.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Quanelin
{
    public class ProductProperties : IProductProperties
    {
        public string Product => "Quanelin";

        public string AssemblyName => "BRAROZO.Payroll.Migration.Products.Quanelin";
    }
}
