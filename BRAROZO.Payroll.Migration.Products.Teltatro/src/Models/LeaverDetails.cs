using System;


namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
	/// <summary>
	/// Nullable flags let unset fields be left out of the JSON, because NullValueHandling.Ignore
	/// skips them.
	/// </summary>
	public class LeaverDetails : IEquatable<LeaverDetails>
	{
		/// <summary>
		/// Mandatory. Set to true if the Employee has left the company. If set then LeaveDate must also be provided.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("hasLeft", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? HasLeft { get; set; }

		/// <summary>
		/// Mandatory if HasLeft is true. Sets the Employees last day with the company.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("leaveDate", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		[Newtonsoft.Json.JsonConverter(typeof(DateFormatConverter))]
		public DateTime? LeaveDate { get; set; }

		/// <summary>
		/// Optional, will default to false. Set to true if the employee is deceased. 
		/// </summary>
		[Newtonsoft.Json.JsonProperty("isDeceased", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? IsDeceased { get; set; }

		/// <summary>
		/// Optional. Set to true if payments will be made to this employee after their last day.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("paymentAfterLeaving", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? PaymentAfterLeaving { get; set; }

		/// <summary>
		/// Optional. Used to indicate that the p45 has been sent. If set to true when creating the employee then the p45 will be ignored.
		/// If set to false then p45 generation will not be automatically handled by Teltatro after the next payrun.
		/// If set to true and already false then the p45 will not be regenerated but will be deleted.
		/// If not set then p45 generation will be automatically handled within 48 hours of producing any final payrun.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("p45Sent", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? P45Sent { get; set; }

		public bool Equals(LeaverDetails other)
		{
			// A null other is never equal, even when every field on this instance is null.
			if (other == null)
				return false;

			// The ?. is redundant after the null check above, so each flag is just whether other
			// has that field set.
			bool gotHasLeft = other?.HasLeft != null;
			bool gotLeaveDate = other?.LeaveDate != null;
			bool gotIsDeceased = other?.IsDeceased != null;
			bool gotPaymentAfterLeaving = other?.PaymentAfterLeaving != null;
			bool gotP45Sent = other?.P45Sent != null;

			// Only fields set on this instance are compared, so a null field here matches anything
			// in other. This makes Equals one-sided: a.Equals(b) can be true while b.Equals(a) is
			// false.
			if (!HasLeft.HasValue || (gotHasLeft && HasLeft.Equals(other.HasLeft)))
			{
				if (!LeaveDate.HasValue || (gotLeaveDate && LeaveDate.Equals(other.LeaveDate)))
				{
					if (!IsDeceased.HasValue || (gotIsDeceased && IsDeceased.Equals(other.IsDeceased)))
					{
						if (!PaymentAfterLeaving.HasValue || (gotPaymentAfterLeaving && PaymentAfterLeaving.Equals(other.PaymentAfterLeaving)))
						{
							return !P45Sent.HasValue || (gotP45Sent && P45Sent.Equals(other.P45Sent));
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Copies the leaver fields straight across with no checks, so HasLeft can be true while
		/// LeaveDate stays null if EmploymentDates.To is unset.
		/// </summary>
		public static LeaverDetails Populate(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonEmployee commonEmployee)
		{
			LeaverDetails leaverDetails = new LeaverDetails()
			{
				HasLeft = commonEmployee.IsALeaver,
				P45Sent = commonEmployee.P45Sent,
				IsDeceased = commonEmployee.Deceased,
				LeaveDate = commonEmployee.EmploymentDates.To,
				PaymentAfterLeaving = commonEmployee.PayAfterLeaving,
			};

			return leaverDetails;
		}
	}
}
