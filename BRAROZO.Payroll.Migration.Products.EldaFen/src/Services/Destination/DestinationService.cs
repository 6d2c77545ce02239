
/*
 * Declares an empty destination service class with no members or behaviour.
 */
namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services.Destination
{
    public class DestinationService
    {
    }
}
