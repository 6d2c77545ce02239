/*
 * Runs the tool's console commands. The first argument picks products, companies or upgrade, and
 * the arguments after it are read as name and value pairs. Login finds the source product by name
 * or rebrand, checks its install location, tax year data and user, and loads its companies; both
 * companies and upgrade go through it. Upgrade then picks a company, lets the product skip it,
 * reads it, checks the Teltatro account and migrates, before setting the audit company's status
 * and logging the audit records. The exit code is 0 on success and 1 on any refusal or caught
 * exception.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Factories;
using BRAROZO.Payroll.Migration.Products.Teltatro;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace BRAROZO.Payroll.Migration
{
    /// <summary>
    /// The console start of the payroll upgrade tool: lists the source products found beside it,
    /// the companies of one product, and upgrades a company into the destination.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Lists the three commands with their options. Names are given with leading dashes, which
        /// ReadOptions strips.
        /// </summary>
        private const string Usage = "usage: products | companies --product NAME [--user U --password P --directory D]"
                                     + " | upgrade --product NAME [--user U --password P --directory D] --company NAME --email E --apikey K";

        public static int Main(string[] args)
        {
            // Passes Console.Out as the writer, while Run takes any TextWriter, so the same
            // commands can write somewhere else.
            return Run(args, Console.Out);
        }

        public static int Run(string[] args, TextWriter output)
        {
            // Options are read before the command is known, so products ignores any that are
            // given.
            var options = ReadOptions(args);
            var audit = new APIAuditUpgrade();
            try
            {
                // With no arguments the command is null, which falls to default and prints the
                // usage.
                switch (args.FirstOrDefault())
                {
                    case "products":
                        foreach (var product in SourceProducts(audit))
                            output.WriteLine(product.ProductName);
                        return 0;
                    case "companies":
                        var productAPI = Login(options, audit, output);
                        if (productAPI == null)
                            return 1;
                        foreach (var company in productAPI.Product.Companies)
                            output.WriteLine($"{company.Id}\t{company.Name}");
                        return 0;
                    case "upgrade":
                        return Upgrade(options, audit, output);
                    default:
                        output.WriteLine(Usage);
                        return 1;
                }
            }
            catch (Exception ex)
            {
                // Any exception from a command, including one from reading the settings or the
                // source, ends here: only its message is printed, with exit code 1.
                output.WriteLine(ex.Message);
                return 1;
            }
        }

        private static List<IProductAPI> SourceProducts(APIAuditUpgrade audit)
        {
            // The RunMode app setting picks the mode, and Production is used when it is absent. A
            // value that names no RunMode member makes Enum.Parse throw, which Run reports.
            var runMode = (RunMode)Enum.Parse(typeof(RunMode), ConfigurationManager.AppSettings["RunMode"] ?? nameof(RunMode.Production));
            return ProductAPIFactory.GetAllSourceProducts(typeof(Program).Assembly, audit, runMode);
        }

        /// <summary>
        /// Picks the product by its name or one of its rebrands, passes the product's own checks and
        /// loads its companies; null, with the reason printed, when a check refuses.
        /// </summary>
        private static IProductAPI Login(Dictionary<string, string> options, APIAuditUpgrade audit, TextWriter output)
        {
            var name = Option(options, "product");
            // The first product whose name, or one of whose rebrands, equals the given name
            // exactly is taken.
            var productAPI = SourceProducts(audit).FirstOrDefault(p => p.ProductName == name || p.Rebrands.Contains(name));
            if (productAPI == null)
            {
                output.WriteLine($"No source product named '{name}'.");
                return null;
            }

            // The typed name is recorded on the product only when it is a rebrand.
            if (productAPI.Rebrands.Contains(name))
                productAPI.Product.RebrandName = name;

            // Subscribed once the product is found, so from then on each audit entry is printed as
            // its level and message when it is added.
            audit.EntryAdded += (sender, e) => output.WriteLine($"{e.AuditEntry.Level}: {e.AuditEntry.Message}");

            var configuration = productAPI.Configuration;
            // The install location is checked only for products that require one.
            if (productAPI.RequiredInstallDirectory && !productAPI.ValidateInstallLocation(configuration.SourceInstallLocation))
            {
                output.WriteLine($"'{configuration.SourceInstallLocation}' is not an install location of {productAPI.ProductName}.");
                return null;
            }

            if (!productAPI.TaxYearDataExists(configuration.TaxYear))
            {
                output.WriteLine($"{productAPI.ProductName} holds no data for the tax year {configuration.TaxYear}.");
                return null;
            }

            // A missing --directory, --user or --password gives an empty string through Option,
            // never null.
            var directory = Option(options, "directory");
            configuration.SourceApiDirectory = directory;
            var loginUserId = 0;
            // The user's id comes back through loginUserId and is stored on the product only when
            // the check passes.
            if (!productAPI.ValidateUserAuthentication(Option(options, "user"), Option(options, "password"), ref loginUserId, directory))
            {
                output.WriteLine(productAPI.InvalidSourceLoginMessage);
                return null;
            }

            productAPI.Product.LoginUserId = loginUserId;
            // The same --password value is used both for the login check and as the SQL database
            // password.
            productAPI.Product.SqlDatabasePassword = Option(options, "password");
            productAPI.Product.SourceInstallLocation = configuration.SourceInstallLocation;
            // Product.Get runs only after the login id, password and install location are set on
            // the product just above.
            if (!productAPI.Product.Get(productAPI))
            {
                output.WriteLine($"{productAPI.ProductName} could not read its companies.");
                return null;
            }

            return productAPI;
        }

        /// <summary>
        /// Loads the company from the source product, unless the product's own checks skip it, checks
        /// the Teltatro account and migrates the company into it.
        /// </summary>
        private static int Upgrade(Dictionary<string, string> options, APIAuditUpgrade audit, TextWriter output)
        {
            var productAPI = Login(options, audit, output);
            if (productAPI == null)
                return 1;

            var name = Option(options, "company");
            // Company names must match exactly, case included; if two companies share a name, the
            // first is taken.
            var company = productAPI.Product.Companies.FirstOrDefault(c => c.Name == name);
            if (company == null)
            {
                output.WriteLine($"{productAPI.ProductName} has no company named '{name}'.");
                return 1;
            }

            // The company's location and SQL settings go to the product's own check, and each
            // reason it gives for skipping is printed on its own line.
            if (productAPI.CompanyNeedsToSkipUpgrade(company.FileLocation, out var reasonsSkipped, company.IsSQL, company.UseIntegratedSecurity, company.PortNumber, company.SQLServerAddressDetails))
            {
                reasonsSkipped.ForEach(output.WriteLine);
                return 1;
            }

            company.ReportProgress += (sender, e) => output.WriteLine(e.StepName);
            // Progress steps are printed while the company is read.
            if (!company.Get(productAPI))
            {
                output.WriteLine($"Company '{name}' could not be read from {productAPI.ProductName}.");
                return 1;
            }

            var email = Option(options, "email");
            var apiKey = Option(options, "apikey");
            using (var authenticator = new Authenticator())
            {
                // Any response other than Authenticated stops the upgrade and prints the response.
                // The Authenticator is disposed before migration begins.
                var authenticated = authenticator.Authenticate(email, apiKey, productAPI.SourceCanUpgradetoLive);
                if (authenticated != AuthenticateResponse.Authenticated)
                {
                    output.WriteLine($"The Teltatro account of {email} was refused: {authenticated}.");
                    return 1;
                }
            }

            // The destination user is set on the audit that is then handed to the Migrator.
            audit.DestinationUser = email;
            using (var migrator = new Migrator(audit))
                migrator.Migrate(company, apiKey, productAPI.AuditCompany, productAPI.SourceCanUpgradetoLive);

            var auditCompany = productAPI.AuditCompany;
            // A Failed status set during migration is kept; otherwise any Error-level audit entry
            // makes the status CompleteWithWarnings instead of Successful.
            if (auditCompany.Status != UpgradeStatus.Failed)
                auditCompany.Status = audit.AuditEntries.Any(e => e.Level == APIAuditLevel.Error)
                    ? UpgradeStatus.CompleteWithWarnings
                    : UpgradeStatus.Successful;
            output.WriteLine($"{company.Name}: {auditCompany.Status}");

            // Records are logged for every outcome, a failed upgrade included.
            audit.LogRecord();
            auditCompany.LogRecord();
            foreach (var entry in audit.AuditEntries)
            {
                // Each entry takes its company's RowKey as CompanyKey before the entry is logged.
                entry.CompanyKey = entry.Company.RowKey;
                entry.LogRecord();
            }
            return auditCompany.Status == UpgradeStatus.Failed ? 1 : 0;
        }

        private static Dictionary<string, string> ReadOptions(string[] args)
        {
            var options = new Dictionary<string, string>();
            // Pairs start after the command: args[1] with args[2], then args[3] with args[4], and
            // so on. A trailing name with no value is dropped, and a repeated name keeps its last
            // value. For example, upgrade --company A --email e gives company=A and email=e.
            for (var i = 1; i + 1 < args.Length; i += 2)
                options[args[i].TrimStart('-')] = args[i + 1];
            return options;
        }

        private static string Option(Dictionary<string, string> options, string name)
        {
            // A missing option gives an empty string, so callers never see null.
            return options.TryGetValue(name, out var value) ? value : string.Empty;
        }
    }
}
