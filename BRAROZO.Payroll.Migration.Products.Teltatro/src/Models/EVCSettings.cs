/*
 * Builds the payload for an employee's settings from the common migration model and serializes it
 * with Newtonsoft.Json. Populate copies the flags and sets Parent to the employee. The employee's
 * own Parent supplies the employer Id, so the endpoint path can be built. Only the PUT endpoint is
 * usable, because referencing any other endpoint is a compile error.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
	public class EVCSettings : BaseModel, IRestable
	{
		#region Properties

		[JsonProperty("rightToRestrict", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool RightToRestrict { get; set; }

		[JsonProperty("rightToDelete", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool RightToDelete { get; set; }

		[JsonProperty("subjectAccessRequest", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool SubjectAccessRequest { get; set; }
		#endregion

		#region Implementation of IRestable
		/// <summary>
		/// Needs both Parent and Parent.Parent set, or reading it throws; employer id E and
		/// employee id P give "employers/E/employees/P/".
		/// </summary>
		[JsonIgnore]
		public string URL => "employers/" + Parent.Parent.Id + "/employees/" + Parent.Id + "/";
		/// <summary>
		/// Passing true to Obsolete turns any reference to these endpoints into a compile error.
		/// </summary>
		[JsonIgnore, Obsolete("This property is not implemented", true)]
		public string PostAPIEndPoint { get { throw new NotSupportedException(); } }
		[JsonIgnore]
		public string PutAPIEndPoint => URL + "evcsettings";
		[JsonIgnore, Obsolete("This property is not implemented", true)]
		public string GetAPIEndPoint => URL + "evcsettings";
		[JsonIgnore, Obsolete("This property is not implemented", true)]
		public string GetAllAPIEndPoint { get { throw new NotSupportedException(); } }
		[JsonIgnore, Obsolete("This property is not implemented", true)]
		public string DeleteAPIEndPoint { get { throw new NotSupportedException(); } }
		#endregion

		public static EVCSettings Populate(CommonEmployee commonEmployee, Employee parent, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
		{
			var settings = new EVCSettings
			{
				Parent = parent,
				RightToRestrict = commonEmployee.EVCSettings.RightToRestrict
			};

			// RightToDelete is copied only when RightToRestrict is true; otherwise it stays false
			// and is still serialized.
			if (settings.RightToRestrict)
			{
				settings.RightToDelete = commonEmployee.EVCSettings.RightToDelete;
			}

			settings.SubjectAccessRequest = commonEmployee.EVCSettings.RightToSAR;

			return settings;
		}
	}
}
