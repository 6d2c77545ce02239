/*
 * Builds the source settings for a migration run: the data folder, the install folder and the tax
 * year. The constructor takes the first source that applies: a JSON migration config file if it
 * exists, then an install folder from the current user's registry, then a fixed default folder.
 * The system database path is rebuilt from the install folder on each read, so it follows any
 * later change to SourceInstallLocation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Config
{
    public class EldaFenConfig : IConfig
    {
        public string Token { get; set; }
        public string SystemDBName => "e32-sys.mdb";


        /// <summary>
        /// Example: with SourceInstallLocation set to C:\EldaFen this gives C:\EldaFen\e32-sys.mdb,
        /// and an empty install location gives just the file name.
        /// </summary>
        public string CompanyConfigLocation => Path.Combine(SourceInstallLocation, SystemDBName);

        public string SourceDataLocation { get; }
        public string SourceInstallLocation { get; set; }
        public string SourceApiDirectory { get; set; }

        public Dictionary<string, string> AdditionalDatabases { get; private set; }

        public string CompanyIniFile { get; }
        public int TaxYear { get; set; }

        public EldaFenConfig(string migrationConfigFileLocation)
        {
            if (File.Exists(migrationConfigFileLocation))
            {
                // Each setting takes its default when the file lacks it, and a missing TaxYear
                // becomes the current date's tax year; the registry is not read in this branch.
                dynamic config = File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();

                SourceDataLocation = CommonUtils.GetPropertyValueFromDynamic(config, "SourceDataLocation", string.Empty);
                SourceInstallLocation = CommonUtils.GetPropertyValueFromDynamic(config, "SourceInstallLocation", string.Empty);
                TaxYear = CommonUtils.GetPropertyValueFromDynamic(config, "TaxYear", DateTime.Now.TaxYear());
            }
            else
            {
                // The property queries the registry on every access, so this check and the two
                // assignments below each read it again.
                if (InstallLocationFromRegistry.Populated())
                {
                    SourceDataLocation = InstallLocationFromRegistry;
                    SourceInstallLocation = InstallLocationFromRegistry;
                    TaxYear = DateTime.Now.TaxYear();
                }
                else //As a last resort default all paths to C:\EldaFen
                {
                    SourceDataLocation = @"C:\EldaFen";
                    SourceInstallLocation = @"C:\EldaFen";
                    TaxYear = DateTime.Now.TaxYear();
                }

            }
        }

        /// <summary>
        /// Reads the Location value under the first key, and tries the second key only when the
        /// first result is null or whitespace; the result can still be empty if neither key holds a
        /// value.
        /// </summary>
        private string InstallLocationFromRegistry
        {
            get
            {
                string regPath = "Software\\BRAROZO Software Ltd\\BRAROZO Bureau Payroll";
                string regValue = "Location";

                var installLoc = StringExtensions.CurrentUserRegistryValueString(regPath, regValue);

                if (string.IsNullOrWhiteSpace(installLoc))
                {
                    regPath = "Software\\BRAROZO Software Ltd\\EldaFen Business";
                    installLoc = StringExtensions.CurrentUserRegistryValueString(regPath, regValue);
                }

                return installLoc;
            }
        }
    }
}
