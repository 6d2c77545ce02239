/*
 * Models an account that holds only an email address, serialized as "emailAddress" and left out of
 * the JSON when null. The endpoint properties are excluded from serialization, and the get path is
 * built on the empty URL.
 */
using Newtonsoft.Json;
using System;

using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class Account : IRestable
    {
        [JsonProperty("emailAddress",
        Required = Required.Default,
        NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string EmailAddress { get; set; }   

		[JsonIgnore]
		public string URL
		{
			get { return string.Empty; }
		}

		[JsonIgnore]
		public string PostAPIEndPoint
		{
			get { throw new NotImplementedException(); }
		}

		[JsonIgnore]
		public string PutAPIEndPoint
		{
			get { throw new NotImplementedException(); }
		}

		[JsonIgnore]
		public string GetAllAPIEndPoint
		{
			get { throw new NotImplementedException(); }
		}

		[JsonIgnore]
		public string GetAPIEndPoint
		{
			// Because URL is empty, this evaluates to the relative path "account/" on its own.
			get { return URL + @"account/"; }
		}

		[JsonIgnore]
		public string DeleteAPIEndPoint
		{
			get { throw new NotImplementedException(); }
		}


	}
}
