using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI;
using static BRAROZO.Payroll.Migration.CommonAPI.Extensions.PopulationExtensions;

#nullable enable
namespace BRAROZO.Payroll.Migration.Products.FlexiPay
{
    /// <summary>
    /// Provides Concrete implementation of interface IProductAPI
    /// </summary>
    public class ConcreteProductAPI : CommonAPI.ProductAPI.ProductAPI, IDisposable
    {
        #region Basic Product Requirements
        /// <summary>
        /// The name of the concrete product
        /// </summary>
        public override string ProductName => "FlexiPay";

        /// <summary>
        /// Product AuthentionMethod
        /// </summary>
        public override AuthenticationMethod AuthMethod => AuthenticationMethod.BearerToken;

        /// <summary>
        /// The product SourceDataLocationType
        /// </summary>
        public override SourceDataLocationType SourceDataLocationType => SourceDataLocationType.ApiDirectoryStorage;

        /// <summary>
        /// Can Product have Blank Username flag
        /// </summary>
        public override bool CanHaveBlankUsername => false;

        /// <summary>
        /// Can Product have Blank Password flag
        /// </summary>
        public override bool CanHaveBlankPassword => false;

        /// <summary>
        /// Invalid Login Message
        /// </summary>
        public override string InvalidSourceLoginMessage => "Invalid authenication token.";

        /// <summary>
        /// RequiredInstall flag.
        /// </summary>
        public override bool RequiredInstallDirectory => true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileName">The FilePath of the StandardMigrationLog.</param>
        /// <param name="audit">The API auditing to be applied.</param>
        public ConcreteProductAPI(string? fileName = null, CommonAPI.Audit.APIAuditUpgrade? audit = null)
            : base(productName: "FlexiPay",
                   sourceInterfaceAssemblyName: "BRAROZO.Payroll.Migration.Products.FlexiPay.Services.SourceService",
                   configuration: new Config.FlexiPayConfig("FlexiPay.config"),
                   fileName: fileName,
                   audit: audit)
        { }
        #endregion

        #region Open

        /// <summary>
        /// Always reports that this source can be upgraded to live.
        /// </summary>
        public override bool SourceCanUpgradetoLive => true;

        /// <summary>
        /// Validate Install Location
        /// </summary>
        /// <param name="installLocation">The Install Location path</param>
        public override bool ValidateInstallLocation(string installLocation)
        {
            // Every location is accepted, even though an install directory is required.
            return true;
        }

        /// <summary>
        /// Ensures that the source TaxYear Data is present.
        /// </summary>
        /// <param name="taxyear">The taxyear being checked.</param>
        /// <returns>Returns true if there is taxyear data.</returns>
        public override bool TaxYearDataExists(int taxyear)
        {
            // Always reports data as present for any tax year.
            return true;
        }

        /// <summary>
        /// Retrieves the source licenceno
        /// </summary>
        /// <returns>Returns the licenceno.</returns>
        public override string GetLicenceNo()
        {
            // The source exposes no licence number.
            return string.Empty;
        }

        /// <summary>
        /// Used to validate the user authentication.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="loginUserId">The login userid.</param>
        /// <param name="directory">The flexipay directory.</param>
        /// <returns>Returns true if authentication successful.</returns>
        public override bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "")
        {
            // The token arrives in the password argument.
            Client client = Client.Instance(password);
            client.UpdateToken(password);
            // The source install location is used as the API base URL.
            client.UpdateBaseUrl(Configuration.SourceInstallLocation);
            // Authentication is judged by whether this directory's companies can be listed, so an
            // empty directory gives "directories//companies".
            var response = client.GetResponse("directories/" + directory + "/companies");
            // Dispose does nothing here, so the shared instance stays usable for later calls.
            client.Dispose();
            return response.IsValid;
        }

        /// <summary>
        /// Lists the directories the token can see and returns an empty list on any non-success
        /// status.
        /// </summary>
        public override List<string> GetAPIDirectories(string token)
        {
            Client client = Client.Instance(token);
            client.UpdateToken(token);
            client.UpdateBaseUrl(Configuration.SourceInstallLocation);
            var response = client.GetResponse("directories");
            client.Dispose();
            // Content is only dereferenced after a 200 or 201, and a body that does not parse as a
            // string list is not caught here.
            return response.IsValid ? response.Content!.JConvert<List<string>>()
                                    : new List<string>();
        }
        #endregion
    }
}
