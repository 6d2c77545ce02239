/*
 * Returns true for nominal codes, P11 histories, pension funds and pension groups without reading
 * or changing the given company or employee; only bank accounts do work, through
 * PopulateBankAccount.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System.Data.OleDb;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
		public bool GetNominalCodes(CommonCompany commonCompany)
		{
			return true;
		}

		public bool GetP11Histories(CommonEmployee commonEmployee)
		{
			return true;
		}
		public bool GetPensionFunds(CommonCompany commonCompany)
		{
			return true;
		}

		public bool GetPensionGroups(CommonCompany commonCompany)
		{
			return true;
		}

		public bool GetBankAccounts(CommonCompany commonCompany)
		{
			// The caller gets PopulateBankAccount's boolean result unchanged.
			return PopulateBankAccount(commonCompany);
		}
	}
}
