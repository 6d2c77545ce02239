/*
 * Fetches a company's pay codes from the FlexiPay source API and passes the parsed result to the
 * addition and deduction passes, and maps a FlexiPay car record onto a car allocation for an
 * employee.
 */
using System;
using System.Linq;
using System.Net.Http;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Config;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        public bool GetAdjustments(CommonCompany commonCompany)
        {
            // The config is read from file again on every call, so a change to SkipPayCodes takes
            // effect on the next company.
            _config = new FlexiPayConfig("FlexiPay.config");
            // Skipping still returns true, so callers see success whether or not pay codes were
            // read.
            if (_config == null || _config.SkipPayCodes)
                return true;

            var client = Client.Instance(_configuration.Token);
            var resPayCodes = client.GetResponse($"directories/{_configuration.SourceApiDirectory}/pay_codes?company_number={commonCompany.Id}");
            // The parsed pay codes are kept in a field and also passed on directly to both passes
            // below.
            _fpPayCodes = resPayCodes.Content.JConvert<dynamic>();
            client.Dispose();
            GetAdditionsFromFlexiPay(commonCompany, _fpPayCodes);
            GetDeductionsFromGrossFromFlexiPay(commonCompany, _fpPayCodes);
            return true;
        }

        private void PopulateCarAllocationBenefit(CommonEmployee commonEmployee, dynamic item)
        {
            // The reg_number is matched to a company car code ignoring case, and the first match
            // wins; with no match, nothing is added.
            var common = commonEmployee.Payroll.Company.Cars.FirstOrDefault(c => c.Code.ToLower() == ((string)item["reg_number"].Value).ToLower());
            if (common != null)
            {
                var carAllocation = commonEmployee.CarAllocations.Item(commonEmployee.CarAllocations.Count + 1, true, true);
                carAllocation.Car = common;
                // A missing date becomes DateTime.MinValue rather than null.
                carAllocation.AllocationDates.From = (DateTime?)item["start_date"].Value ?? DateTime.MinValue;
                carAllocation.AllocationDates.To = (DateTime?)item["end_date"].Value ?? DateTime.MinValue;
                carAllocation.FuelDates.From = (DateTime?)item["free_fuel_start_date"].Value ?? DateTime.MinValue;
                carAllocation.FuelDates.To = (DateTime?)item["free_fuel_end_date"].Value ?? DateTime.MinValue;
                // Fuel is set only when fuel is supplied for private use and not paid in full; for
                // example, supplied true and paid-in-full false gives true.
                carAllocation.Fuel = (bool)item["fuel_supplied_for_private_use"].Value ? !(bool)item["fuel_for_private_use_paid_in_full"].Value : false;
                carAllocation.PriceOfAccessories = 0;
                carAllocation.CarContribution = 0;
                carAllocation.UsageContribution = 0;
            }
        }
    }
}
