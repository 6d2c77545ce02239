/*
 * Identifies the Earnie product and its implementing assembly by fixed name strings.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Earnie
{
    public class ProductProperties : IProductProperties
    {
        public string Product { get { return "Earnie"; } }
        public string AssemblyName { get { return "BRAROZO.Payroll.Migration.Products.Earnie"; } }
    }
}
