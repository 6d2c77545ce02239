/*
 * Empty service with only a parameterless constructor and no state or behaviour.
 */
namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services.Destination
{
    public class DestinationService
    {
        public DestinationService()
        {
        }
    }
}
