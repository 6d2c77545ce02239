/*
 * Supplies the fixed product name and assembly name that this migration product reports through
 * the common product API.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Pay12
{
    public class ProductProperties : IProductProperties
    {
        public string Product => "12Pay";
        public string AssemblyName => "BRAROZO.Payroll.Migration.Products.Pay12";
    }
}
