/*
 * Helpers for the partial SourceService that copy FlexiPay JSON into common payroll objects.
 * Company fields are read by key from a dynamic record. PopulateItems fetches a URL with a Client
 * built from the configured token, deserializes the body to a list, and passes each element to a
 * caller-supplied delegate. The Get* helpers re-serialize a named node and parse it again, giving
 * null when any step throws.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;
using Newtonsoft.Json.Linq;



namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
	public partial class SourceService
	{
		private void PopulateCompanyDetails(dynamic fpCompany, CommonAPI.Payroll.CommonCompany commonCompany)
		{
			commonCompany.Name = fpCompany["name"].ToString();
			commonCompany.CeasedTradingDate = fpCompany["cessation_date"].Value;
			// The employee total is converted from its string form rather than cast directly from
			// the dynamic value.
			commonCompany.EmployeeCount = FlexiPayExtensions.ConvertToSafe<int>(fpCompany["total_employees"].ToString());
			commonCompany.AllCalculatedPeriodsFinalised = true;
		}

		/// <summary>
		/// The delegate's bool result is ignored, so this overload and the next one always return
		/// true.
		/// </summary>
		private bool PopulateItem<T>(T commonData, string directoryPath, Func<T, string, bool> populateFunction)
		{
			populateFunction(commonData, directoryPath);
			return true;
		}

		private bool PopulateItem<T>(T commonData, string directoryPath, string id, Func<T, string, string, bool> populateFunction)
		{
			populateFunction(commonData, directoryPath, id);
			return true;
		}

		private bool PopulateItems<T>(T commonData, string url, Func<T, object, bool> populateFunction)
		{
			var client = Client.Instance(_configuration.Token);
			var response = client.GetResponse(url);

			var collection = new List<object>();
			collection = response.Content.JConvert<List<object>>();
			client.Dispose();

			// A body that deserializes to null counts as success with no items processed.
			if (collection == null)
			{
				return true;
			}

			foreach (dynamic item in collection)
			{
				populateFunction(commonData,item);
			}
			return true;
		}
		#region Helper Methods

		public object GetJArray(dynamic item, string name)
		{
			try
			{
				// A missing key or unparsable text throws, and the catch turns that into null, so
				// callers must null-check the result.
				string json = item[name].ToString();
				return json.JConvert<JArray>();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public object GetComplexNode(dynamic item, string name)
		{
			try
			{
				string json = item[name].ToString();
				return json.JConvert<object>();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public List<object> GetComplexNodeList(dynamic item, string name)
		{
			try
			{
				string json = item[name].ToString();
				return json.JConvert<List<object>>();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public List<object> GetComplexNodeList(dynamic item, string name, string secondName)
		{
			try
			{
				// Both the outer and the inner key must exist, or the result is null.
				string json = item[name][secondName].ToString();
				return json.JConvert<List<object>>();
			}
			catch (Exception)
			{
				return null;
			}
		}

		internal partial class FlexiPayPayGroup
		{

			public dynamic PayGroup
			{
				get;
				set;
			}
		}

		#endregion
	}
}
