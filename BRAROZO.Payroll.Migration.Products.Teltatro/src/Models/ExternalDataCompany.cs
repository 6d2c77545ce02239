using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;


namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
	/// <summary>
	/// Company entry matched on Name and SchemeName, not on its server Id.
	/// </summary>
	public class ExternalDataCompany : BaseModel, ICanReturnId, IEquatable<ExternalDataCompany>
	{
		#region Properties

		/// <summary>
		/// Gets the unique ID of this item
		/// </summary>
		[JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public Guid? Id { get; set; }

		/// <summary>
		/// Get the Name of the tax scheme
		/// </summary>		
		[JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public string Name { get; set; }

		/// <summary>
		/// Get the Name of the pension scheme
		/// </summary>		
		[JsonProperty("schemeName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public string SchemeName { get; set; }

		#endregion

		/// <summary>
		/// Id is left out, so an item read back from the service with an Id equals a local one with
		/// the same names. Two null names count as equal.
		/// </summary>
		public bool Equals(ExternalDataCompany other)
		{
			return other != null
				&& this.Name == other.Name
				&& this.SchemeName == other.SchemeName;
		}
	}
}
