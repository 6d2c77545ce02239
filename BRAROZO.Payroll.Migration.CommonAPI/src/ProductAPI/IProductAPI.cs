/*
 * Defines what each source payroll product supplies: how its users log in and where its data is
 * kept, checks on the install location, tax years and companies, and generic Get and Save calls
 * that load common model items or write them back. It also carries the upgrade audit and the
 * company currently being audited.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System;
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.CommonAPI.ProductAPI
{
    /// <summary>
    /// A source payroll product: its login checks and the loading of its data into the common model.
    /// </summary>
    public interface IProductAPI : IDisposable
    {
        string ProductName { get; }
        string ProductOrRebrandName { get; }
        List<string> Rebrands { get; }
        AuthenticationMethod AuthMethod { get; }
        SourceDataLocationType SourceDataLocationType { get; }
        bool CanHaveBlankUsername { get; }
        bool CanHaveBlankPassword { get; }
        string InvalidSourceLoginMessage { get; }
        bool RequiredInstallDirectory { get; }
        bool SourceCanUpgradetoLive { get; }
        bool IncludeWizardCompanyNameInLoad { get; }
        CompanyScreenConfig CompanyScreenConfig { get; }
        IConfig Configuration { get; }
        CommonProduct Product { get; }
        APIAuditUpgrade Audit { get; }
        IAPIAuditCompany AuditCompany { get; set; }

        bool ValidateInstallLocation(string installLocation);
        bool TaxYearDataExists(int taxyear);
        string GetLicenceNo();
        /// <summary>
        /// loginUserId is passed by ref, so an implementation can hand back the id of the user who
        /// logged in; directory defaults to an empty string.
        /// </summary>
        bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "");
        bool GetCompanies(object commonProduct);
        List<string> GetAPIDirectories(string token);
        /// <summary>
        /// The reasons a company is skipped come back in reasonsSkipped; the SQL flag, integrated
        /// security, port and server details describe how the company's database is reached.
        /// </summary>
        bool CompanyNeedsToSkipUpgrade(string companyDatabasePath, out List<string> reasonsSkipped, bool isSQL, bool useIntegratedSecurity, string portNumber, string sqlServerAddressDetails = "");

        bool Get<T>(T item) where T : CommonData;
        /// <summary>
        /// The non-generic Get takes the type to load and the parent item the loaded data belongs
        /// under.
        /// </summary>
        bool Get(Type type, CommonData parent);
        bool Save<T>(T item) where T : CommonData;
    }
}
