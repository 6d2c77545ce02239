/*
 * Models an analysis category that belongs to an employer: its POST path is built from the parent
 * employer's id, and Populate creates a category named "Default" under a given employer. Name must
 * be present and 1 to 100 characters long; Id is omitted from the JSON when null and rejected if
 * the JSON carries an explicit null.
 */
using BRAROZO.Payroll.Migration.Products.Teltatro;
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class AnalysisCategory : BaseModel, IRestable
    {
        [JsonProperty("name", Required = Required.Always)]
        [Required]
        [StringLength(100, MinimumLength = 1)]
        public string Name { get; set; }

        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

		[JsonIgnore]
		public string URL
		{
            // Parent must be assigned before this is read; for example, a parent with id 5 gives
            // "employers/5/".
            get { return string.Format(@"employers/{0}/", Parent.Id); }
		}

		[JsonIgnore]
		public string PostAPIEndPoint
		{
			get { return URL + @"analysiscategories"; }
		}

		[Obsolete("This property is not implemented", true), JsonIgnore]
		public string PutAPIEndPoint
		{
			get { throw new NotImplementedException(); }
		}

		[Obsolete("This property is not implemented", true), JsonIgnore]
		public string GetAllAPIEndPoint
		{
			get { throw new NotImplementedException(); }
		}

		[Obsolete("This property is not implemented", true), JsonIgnore]
		public string GetAPIEndPoint
		{
			get { throw new NotImplementedException(); }
		}

		[Obsolete("This property is not implemented", true), JsonIgnore]
		public string DeleteAPIEndPoint
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// JsonIgnore keeps this value in memory only, so it never appears in serialized requests.
		/// </summary>
		[JsonIgnore]
		public int? SourceId { get; set; }

		/// <summary>
		/// Populates a default Analysis Category model
		/// </summary>
		public static AnalysisCategory Populate(Employer parent)
		{
			// Id stays null here, so the serialized category carries no id.
			var category = new AnalysisCategory
			{
				Parent = parent,
				Name = "Default",
			};
			return category;
		}
    }
}
