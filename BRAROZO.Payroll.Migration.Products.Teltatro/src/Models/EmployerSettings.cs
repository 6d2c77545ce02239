/*
 * Carries the employer JSON's "settings" block, whose one value, whether net pay may go negative,
 * is copied from the company's AllowNegativeNetPay.
 */
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class EmployerSettings
    {
        [JsonProperty("allowNegativePay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AllowNegativePay { get; set; }

        public static EmployerSettings Populate(CommonCompany commonCompany)
        {
            return new EmployerSettings()
            {
                AllowNegativePay = commonCompany.AllowNegativeNetPay
            };
        }
    }
}
