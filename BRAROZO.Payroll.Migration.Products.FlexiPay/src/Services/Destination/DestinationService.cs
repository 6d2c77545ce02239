/*
 * Declares a stateless destination service whose only member is an empty public constructor.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services.Destination
{
	public class DestinationService
    {
        public DestinationService()
        { }
    }
}
