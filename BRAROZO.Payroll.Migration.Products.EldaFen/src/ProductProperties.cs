using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.EldaFen
{
    /// <summary>
    /// Product and AssemblyName must match the name given to the base constructor and this
    /// assembly's name, or the product cannot be paired with its plug-in.
    /// </summary>
    public class ProductProperties : IProductProperties
    {
        /// <summary>
        /// Product Name.
        /// </summary>
        public string Product => "EldaFen";
        /// <summary>
        /// ProductAPI Assembly name.
        /// </summary>
        public string AssemblyName => "BRAROZO.Payroll.Migration.Products.EldaFen";
    }
}
