/*
 * Declares a destination service class that holds no state and performs no work.
 */
namespace BRAROZO.Payroll.Migration.Products.Pay12.Services.Destination
{
    public class DestinationService
    {
        public DestinationService()
        {
        }
    }
}
