/*
 * Holds an empty destination service, a class whose only member is a parameterless constructor
 * that does nothing.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.PAYEMaster.Extensions;
using BRAROZO.Payroll.Migration.Products.PAYEMaster.Services.SourceService;

namespace BRAROZO.Payroll.Migration.Products.PAYEMaster.Services.Destination
{
    public class DestinationService
    {
        public DestinationService() { }
    }
}
