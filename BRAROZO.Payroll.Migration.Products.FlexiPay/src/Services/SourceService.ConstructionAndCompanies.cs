/*
 * Loads companies and departments from a remote payroll API into a common product model, logging
 * through an audit sink. The constructor stores the audit sink and configuration that every later
 * call reads, and Dispose nulls both, so Get methods cannot run after it. GetCompanies reads the
 * company list, keeps companies in the configured tax year and passes each to
 * PopulateCompanyDetails. GetDepartments builds a per-company URL and hands PopulateDepartment to
 * PopulateItems as the per-item callback.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;
using CommonCar = BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonCar;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
	public partial class SourceService 
	{
		private List<string> _adjustmentCodes = new List<string>();

		public SourceService(IConfig config, IAPIAuditUpgrade commonAudit)
		{
			_commonAudit = commonAudit;
			_commonAudit.Add("Connected To FlexiPay", APIAuditLevel.Information);
			_configuration = config;
		}

		public bool Dispose()
		{
			_commonAudit = null;
			_configuration = null;
			return true;
		}

		#region Private Methods

		/// <summary>
		/// Maps a fuel description to the common enum; input matching no case, including null,
		/// falls back to Gas. Only lowercase "diesel" matches by name, and the other fuels are
		/// matched by numeric code strings.
		/// </summary>
		private static CommonCar.EFuelType ToCommonFuelType(string fuelTypedescription)
		{
			var type = CommonCar.EFuelType.Gas;

			switch (fuelTypedescription)
			{
				case "diesel":
					type = CommonCar.EFuelType.Diesel;
					break;
				case "1":
					type = CommonCar.EFuelType.Petrol;
					break;
				case "2":
					type = CommonCar.EFuelType.Electric;
					break;
				case "3":
					type = CommonCar.EFuelType.Gas;
					break;
				case "4":
					type = CommonCar.EFuelType.Unknown;
					break;
			}

			return type;
		}

		#endregion

		#region Get Methods

		#region GetDepartments
		public bool GetDepartments(CommonCompany commonCompany)
		{
			return PopulateItems(commonCompany, $"directories/{_configuration.SourceApiDirectory}/departments?company_number={commonCompany.Id}", PopulateDepartment);
		}

		private bool PopulateDepartment(CommonCompany commonCompany, dynamic fpDepartment)
		{
			int departmentNumber = FlexiPayExtensions.ConvertToSafe<int>(fpDepartment["department_number"].ToString());

			var commonDepartment = commonCompany.Departments.Item(departmentNumber, true, true);

			// The "00" format pads to at least two digits: 7 becomes "07", while 123 stays "123".
			commonDepartment.Code = departmentNumber.ToString("00");
			commonDepartment.Name = fpDepartment["name"].ToString();

			return true;
		}

		#endregion

		#region GetCompanies
		public bool GetCompanies(CommonProduct commonProduct)
		{
			var client = Client.Instance(_configuration.Token);
			var response = client.GetResponse($"directories/{_configuration.SourceApiDirectory}/companies");

			// With any status other than OK, no companies are added, yet the method still returns
			// true.
			if (response.StatusCode == System.Net.HttpStatusCode.OK)
			{
				var Companies = response.Content.JConvert<List<dynamic>>();
				client.Dispose();

				foreach (var Company in Companies)
				{
					// Companies whose current tax year differs from the configured one are
					// skipped.
					if (Company["current_tax_year"].Value == _configuration.TaxYear)
					{
						CommonCompany commonCompany = commonProduct.Companies.Item(Convert.ToInt32(Company["company_number"].ToString()), true);
						commonCompany.FileLocation = "";
						commonCompany.DatabaseYearVersion = _configuration.TaxYear;
						commonCompany.CompanyUsesProductPassword = false;
						PopulateCompanyDetails(Company, commonCompany);
					}
				}
			}

			return true;
		}
		#endregion

		#endregion Get Methods
	}
}
