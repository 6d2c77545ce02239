/*
 * Describes the 12Pay product to the migration framework. Most members return fixed answers about
 * login rules, where the source data lives and install checks. The constructor hands the base
 * class a display name, the namespace of the source service and a Pay12Config built over
 * "Pay12.config". The licence number is the only value read at run time, from a user config file.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Pay12.Config;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Pay12
{
    public class ConcreteProductAPI : ProductAPI, IDisposable
    {
        /// <summary>
        /// Joins the rebrand names with backslashes, giving "12Pay\Ibcos Goldpay\Payroll One". The
        /// display name passed to the base constructor uses slashes instead.
        /// </summary>
        public override string ProductName => string.Join("\\", Rebrands);

        public override AuthenticationMethod AuthMethod => AuthenticationMethod.UsernameAndPassword;

        public override SourceDataLocationType SourceDataLocationType => SourceDataLocationType.DataFileStorage;

        public override bool CanHaveBlankUsername => false;

        public override bool CanHaveBlankPassword => false;

        public override string InvalidSourceLoginMessage => "Invalid username and/or password.";

        public override List<string> Rebrands { get; } = new List<string> { "12Pay", "Ibcos Goldpay", "Payroll One" };

        public override bool RequiredInstallDirectory => false;

        public override bool SourceCanUpgradetoLive => true;

        public ConcreteProductAPI(string fileName = null, APIAuditUpgrade audit = null) : base("12Pay/Ibcos Goldpay/Payroll One", "BRAROZO.Payroll.Migration.Products.Pay12.Services.SourceService", new Pay12Config("Pay12.config"), fileName: fileName, audit: audit)
        {

        }

        public override bool ValidateInstallLocation(string installLocation)
        {
            return true;
        }

        public override bool TaxYearDataExists(int taxyear) => true;

        public override string GetLicenceNo()
        {            
            // When Product is null, a null rebrand name is passed on. When no config file is
            // found, the licence number is an empty string.
            var fileInfo = Utils.GetLatestConfigFile(Product?.RebrandName);
            
            if (fileInfo == null)
                return string.Empty;

            // The licence is the inner text of the XML value held by the LicenceNumber setting in
            // that file.
            var setting = Utils.GetSettingElementFromUserConfig(fileInfo, "LicenceNumber");

            return setting.Value.ValueXml.InnerText.ToString();
        }
        
        public override bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "")
        {
            return true;
        }
    }
}
