/*
 * Declares DestinationService, an empty class with no members or behaviour.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Lanviria.Services.Destination
{
    public class DestinationService
    {

    }
}
