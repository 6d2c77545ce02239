using System;
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class FpsFields : IEquatable<FpsFields>
    {
        #region Properties

        /// <summary>
        /// Gets or sets whether or not the employee is to be marked as an "Off-payroll Worker" in RTI
        /// </summary>
        [JsonProperty("offPayrollWorker", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? OffPayrollWorker { get; set; }

        /// <summary>
        /// Gets or sets whether or not the employee is an irregular worker and the IrregularPaymentPattern flag should be set in any FPS submissions
        /// </summary>
        [JsonProperty("irregularPaymentPattern", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IrregularPaymentPattern { get; set; }

        /// <summary>
        /// Gets or sets whether or not the employee is to be marked as independent in RTI
        /// </summary>
        [JsonProperty("nonIndividual", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? NonIndividual { get; set; }

        /// <summary>
        /// Gets or sets how many hours this employee normally works in a week
        /// </summary>
        [JsonProperty("hoursNormallyWorked", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public HoursNormallyWorked? HoursNormallyWorked { get; set; }

        #endregion

        /// <summary>
        /// Nullable flags compare by value, so null equals only null; an unset flag does not equal
        /// false.
        /// </summary>
        public bool Equals(FpsFields other)
        {
            return other != null
                && this.OffPayrollWorker == other.OffPayrollWorker
                && this.IrregularPaymentPattern == other.IrregularPaymentPattern
                && this.NonIndividual == other.NonIndividual
                && this.HoursNormallyWorked == other.HoursNormallyWorked;
        }

        /// <summary>
        /// The mapped values are copied as given: a null source flag stays null and is left out of
        /// the JSON.
        /// </summary>
        public static FpsFields Populate(CommonEmployee commonEmployee)
        {
            return new FpsFields
            {
                OffPayrollWorker = commonEmployee.OffPayrollWorker,
				HoursNormallyWorked = commonEmployee.HoursNormallyWorked.ToHoursNormallyWorked(),
				IrregularPaymentPattern = commonEmployee.IrregularPayment,
                NonIndividual = commonEmployee.RTIPaymentnonIndividual,
            };
        }

		/// <summary>
		/// Company-level defaults: only HoursNormallyWorked is filled in, taken from the first
		/// EmployeeDefaults entry; any further entries are ignored.
		/// </summary>
		public static FpsFields Populate(CommonCompany commonCompany)
		{
			if (commonCompany.EmployeeDefaults != null && commonCompany.EmployeeDefaults.Any())
			{
				// The list may hold a null first entry; the null-conditional then leaves
				// HoursNormallyWorked null instead of throwing.
				var commonEmployeeDefaults = commonCompany.EmployeeDefaults.FirstOrDefault();
				return new FpsFields
				{
					HoursNormallyWorked = commonEmployeeDefaults?.HoursNormallyWorked.ToHoursNormallyWorked(),
				};
			}

			// Null, not an empty object, when there are no defaults, so callers must handle a
			// missing value.
			return null;
		}
	}
}
