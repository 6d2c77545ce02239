/*
 * Declares the DestinationService class, which has no members.
 */
namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services.Destination
{
    public class DestinationService
    {
    }
}
