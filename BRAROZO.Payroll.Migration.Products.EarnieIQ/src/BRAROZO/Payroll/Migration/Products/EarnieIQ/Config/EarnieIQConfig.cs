/*
 * Builds the EarnieIQ migration settings in the constructor from the first source it finds: a JSON
 * config file, then a registry ServerName value, then a literal fallback. Only the file branch
 * reads SourceInstallLocation and TaxYear from input. In the other branches SourceInstallLocation
 * keeps its initial value and TaxYear is the tax year of the current date.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using System;
using System.Collections.Generic;
using System.IO;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Config
{
    public class EarnieIQConfig : IConfig
    {
        public EarnieIQConfig(string migrationConfigFileLocation)
        {
            // An existing file takes precedence even when its keys are missing: each absent key
            // yields its default, and the registry is never consulted.
            if (File.Exists(migrationConfigFileLocation))
            {
                dynamic configContents = File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();
                SourceDataLocation = CommonUtils.GetPropertyValueFromDynamic<string>(configContents, "SourceDataLocation", string.Empty);
                SourceInstallLocation = CommonUtils.GetPropertyValueFromDynamic<string>(configContents, "SourceInstallLocation", string.Empty);
                TaxYear = CommonUtils.GetPropertyValueFromDynamic<int>(configContents, "TaxYear", DateTime.Now.TaxYear());
            }
            else if (InstallLocationFromRegistry.Populated())
            {
                // The property getter runs again here, so the registry is read twice on this path.
                SourceDataLocation = InstallLocationFromRegistry;
                TaxYear = DateTime.Now.TaxYear();                
            }
            else
            {
                // Reached only when there is no config file and neither registry key holds a
                // ServerName that is not blank.
                SourceDataLocation = "(local)";
                TaxYear = DateTime.Now.TaxYear();
            }
        }       

        public string Token { get; set; }        
        public string SystemDBName { get => "eIQSystem"; }        

        /// <summary>
        /// For example, "C:\Data" gives "C:\Data\eIQSystem". SourceInstallLocation defaults to empty,
        /// which gives just the database name.
        /// </summary>
        public string CompanyConfigLocation => Path.Combine(SourceInstallLocation, SystemDBName);

        /// <summary>
        /// This property is get-only, so it is fixed by whichever constructor branch runs.
        /// </summary>
        public string SourceDataLocation { get; }

        public string SourceInstallLocation { get; set; } = string.Empty;

        public string SourceApiDirectory { get; set; }

        public Dictionary<string, string> AdditionalDatabases { get; private set; }

        public string CompanyIniFile { get; }

        public int TaxYear { get; set; }

        private string InstallLocationFromRegistry {
            get
            {
                // The WOW6432Node key, used by 32-bit installs on 64-bit Windows, is tried first.
                // The native key is read only if that gives a null, empty or whitespace value.
                string result = "Software\\WOW6432Node\\Obvezo Software\\EarnieIQ".LocalMachineRegistryValueString("ServerName");
                if (string.IsNullOrWhiteSpace(result))
                {
                    result = "Software\\Obvezo Software\\EarnieIQ".LocalMachineRegistryValueString("ServerName");
                }
                return result;
            }
        }
    }
}
