/*
 * Adds to the partial SourceService a private enum of three pension pay code kinds, visible only
 * inside SourceService.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using static BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonCar;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
	public partial class SourceService
	{

		#region PRIVATE

		private enum PayCodePensionType
		{
			/// <summary>
			/// Values are implicitly 0, 1 and 2 in declaration order, so reordering members changes
			/// them.
			/// </summary>
			PensionDeathBenefit,
			FlexiblePensionRights,
			SeriousIllHealthLumpSum,
		}

		#endregion
	}
}
