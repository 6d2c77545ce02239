/*
 * Declares an empty destination service with only a parameterless constructor.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services.Destination
{
    public class DestinationService
    {
        public DestinationService() { }
    }
}
