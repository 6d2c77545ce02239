/*
 * Describes Quanelin to the migration framework through fixed product settings, a constructor that
 * hands the base class a config file and a service type name, and a login check that calls the
 * shared Client.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Quanelin
{
    /// <summary>
    /// Quanelin is read through its API, whose address is the configuration's install location. It
    /// asks for no login of its own: the API answering is the check.
    /// </summary>
    public class ConcreteProductAPI : ProductAPI, IDisposable
    {
        public override string ProductName => "Quanelin";
        /// <summary>
        /// Both blank username and password are allowed, and ValidateUserAuthentication never reads
        /// either.
        /// </summary>
        public override AuthenticationMethod AuthMethod => AuthenticationMethod.UsernameAndPassword;
        public override SourceDataLocationType SourceDataLocationType => SourceDataLocationType.ApiDirectoryStorage;
        public override bool CanHaveBlankUsername => true;
        public override bool CanHaveBlankPassword => true;
        public override string InvalidSourceLoginMessage => "The Quanelin API could not be reached.";
        public override bool RequiredInstallDirectory => false;
        public override bool SourceCanUpgradetoLive => true;

        public ConcreteProductAPI(string fileName = null, APIAuditUpgrade audit = null)
            : base("Quanelin", "BRAROZO.Payroll.Migration.Products.Quanelin.Services.SourceService",
                   new Config.QuanelinConfig("Quanelin.config"), fileName, audit) { }

        /// <summary>
        /// Always true, since the location is an API address rather than a directory.
        /// </summary>
        public override bool ValidateInstallLocation(string installLocation) => true;

        public override bool TaxYearDataExists(int taxyear) => true;

        public override string GetLicenceNo() => string.Empty;

        public override bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "")
        {
            var client = Client.Instance();
            // The base address is set on the process-wide instance before each request, so every
            // other user of Client sees it too.
            client.UpdateBaseUrl(Configuration.SourceInstallLocation);
            try
            {
                // The install location is joined directly with "payroll/GetAll".
                return client.GetResponse(Client.PayrollEndpoint + "/GetAll").IsValid;
            }
            catch (AggregateException)
            {
                // The blocking .Result wraps request failures in AggregateException; other
                // exception types still propagate.
                return false;
            }
        }
    }
}
