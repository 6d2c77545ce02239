/*
 * Fetches the companies listed under one directory from the remote service, picks the one whose
 * company_number matches the common company's Id, and copies its fields onto the CommonCompany
 * model. The matched record is stored in the _fpCompany field rather than a local variable. The
 * PAYE reference is split, and the allowance and levy amounts are zeroed when their flag is off or
 * the amount is negative. Several settings are fixed values, not read from the source. The method
 * returns true on every path that completes.
 */
#nullable  disable
namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
  using BRAROZO.Payroll.Migration.CommonAPI;
  using BRAROZO.Payroll.Migration.CommonAPI.Base;
  using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
  using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
  using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
  using BRAROZO.Payroll.Migration.Products.FlexiPay;
  using System;
  using System.Collections.Generic;

  public partial class SourceService
  {
    private bool PopulateCompany(CommonCompany commonCompany, string directoryPath)
    {
      Client client = Client.Instance(this._configuration.Token);
      // directoryPath is inserted into the request path exactly as given, between the two fixed
      // segments.
      Response response = client.GetResponse("directories/" + directoryPath + "/companies");
      List<dynamic> source = response.Content.JConvert<List<dynamic>>();
      // The client is disposed once the response has been converted to a list, since the lookups
      // below only use that list.
      client.Dispose();
      // Both sides are compared as strings. If no company matches, Find returns null and the next
      // line's indexing throws.
      this._fpCompany = source.Find(x => x["company_number"].ToString() == ((CommonData) commonCompany).Id.ToString());
      ((CommonData) commonCompany).Name = this._fpCompany["name"].ToString();
      string str1 = this._fpCompany["paye_ref"].ToString();
      if (!string.IsNullOrWhiteSpace(str1))
      {
        // For example, "123/AB456" becomes district "123" and employer reference "AB456". Any
        // value that does not split into exactly two parts leaves both fields unchanged.
        string[] strArray = str1.Split('/');
        if (strArray.Length == 2)
        {
          commonCompany.TaxDistrictNo = strArray[0];
          commonCompany.TaxEmployerRef = strArray[1];
        }
      }
      commonCompany.Address.Line1 = this._fpCompany["address_line_1"].ToString();
      commonCompany.Address.Line2 = this._fpCompany["address_line_2"].ToString();
      commonCompany.Address.Line3 = this._fpCompany["address_line_3"].ToString();
      commonCompany.Address.Line4 = this._fpCompany["address_line_4"].ToString();
      commonCompany.Address.Postcode = this._fpCompany["address_post_code"].ToString();
      commonCompany.TaxDistrictName = this._fpCompany["tax_district_name"].ToString();
      commonCompany.TaxAccountNo = ((string) this._fpCompany["accounts_office_reference"].Value).ToUpper();
      commonCompany.SmallEmployerRelief = this._fpCompany["small_employer_relief_this_year"].Value;
      commonCompany.EmploymentAllowance = this._fpCompany["claiming_employment_allowance"].ToString().ToLower() == "yes";
      // The amount is read only when the flag equals "yes" in any letter case. Otherwise it is 0.
      commonCompany.MaxEmploymentAllowance = commonCompany.EmploymentAllowance ? this._fpCompany["maximum_annual_employment_allowance"].Value : 0;
      // A negative amount such as -5 is clamped to 0.
      if (commonCompany.MaxEmploymentAllowance < 0M)
        commonCompany.MaxEmploymentAllowance = 0M;
      commonCompany.SAUTR = this._fpCompany["self_assessment_utr"].ToString();
      commonCompany.CoTaxRef = this._fpCompany["corporation_tax_ref"].ToString();
      commonCompany.ApprenticeshipLevyEnabled = this._fpCompany["paying_apprentice_levy"].ToString().ToLower() == "yes";
      // Follows the same rule as the employment allowance: the amount is used only when the flag
      // is "yes", and a negative value becomes 0.
      commonCompany.MaxApprenticeshipLevy = commonCompany.ApprenticeshipLevyEnabled ? this._fpCompany["apprentice_levy_allowance_allocated"].Value : 0;
      if (commonCompany.MaxApprenticeshipLevy < 0M)
        commonCompany.MaxApprenticeshipLevy = 0M;
      commonCompany.QuarterlyReturns = this._fpCompany["quarterly_returns"].Value;
      // The sender is always "BUREAU", whatever the source record holds.
      commonCompany.IROSSender = "BUREAU";
      commonCompany.IROSLogon.Username = this._fpCompany["gateway_user_id"].ToString();
      commonCompany.IROSContact.Forename = this._fpCompany["contact_forename"].ToString();
      commonCompany.IROSContact.Surname = this._fpCompany["contact_surname"].ToString();
      commonCompany.IROSContact.Telephone = this._fpCompany["contact_phone"].ToString();
      commonCompany.IROSContact.Email = this._fpCompany["contact_email"].ToString();
      commonCompany.IROSInBound = this._fpCompany["hmrc_messages_active"].Value;
      // A null date in the source falls back to DateTime.MinValue, here and on the next two lines.
      commonCompany.AutoEnrolmentSettings.StagingDate = this._fpCompany["enrolment_staging_date"].Value ?? DateTime.MinValue;
      commonCompany.AutoEnrolmentSettings.ReEnrolmentDate = this._fpCompany["reenrolment_date"].Value ?? DateTime.MinValue;
      commonCompany.AutoEnrolmentSettings.PreviousReEnrolmentDate = this._fpCompany["previous_reenrolment_date"].Value ?? DateTime.MinValue;
      // All four deferral settings are fixed to None with a length of 1 and are not taken from the
      // source.
      commonCompany.AutoEnrolmentSettings.DeferralPeriodNewStarter = DeferralPeriod.None;
      commonCompany.AutoEnrolmentSettings.DeferralPeriodNewStarterLength = 1;
      commonCompany.AutoEnrolmentSettings.DeferralPeriodEligibleJobholderLength = 1;
      commonCompany.AutoEnrolmentSettings.DeferralPeriodEligibleJobholder = DeferralPeriod.None;
      ((CommonData) commonCompany.AutoEnrolmentSettings.PensionFund).Code = this._fpCompany["pension_to_enrol"].ToString();
      // The BACS format and the bank-detail rejection rule are set as constants for every company.
      commonCompany.DefaultBACSOutputFormat = BankPaymentInstructionsCsvFormat.Bankline;
      commonCompany.RejectInvalidEmployeeBankDetails = true;
      return true;
    }
  }
}
