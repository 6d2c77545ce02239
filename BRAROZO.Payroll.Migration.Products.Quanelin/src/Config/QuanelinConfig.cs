/*
 * Holds the Quanelin migration settings. It starts from built-in defaults, then reads the settings
 * file as JSON if that file exists, looking up SourceInstallLocation and TaxYear and passing each
 * current default as the lookup's fallback value.
 */
using System.Collections.Generic;
using System.IO;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Config
{
    public class QuanelinConfig : IConfig
    {
        public string Token { get; set; }

        public string SystemDBName => "";
        public string CompanyConfigLocation => Path.Combine(SourceDataLocation, SystemDBName);
        public string SourceDataLocation { get; }
        public string SourceInstallLocation { get; set; }
        public string SourceApiDirectory { get; set; }
        public Dictionary<string, string> AdditionalDatabases { get; private set; }
        public int TaxYear { get; set; }

        /// <summary>
        /// The settings file, where there is one, gives the API address (SourceInstallLocation) and
        /// the tax year.
        /// </summary>
        public QuanelinConfig(string migrationConfigFileLocation)
        {
            SourceDataLocation = "";
            // Default install path; the settings file read below may replace it.
            SourceInstallLocation = "c:\\paywrite";
            // Defaults to the tax year given by the TaxYear extension for the current local date;
            // the settings file may replace it.
            TaxYear = System.DateTime.Now.TaxYear();
            if (File.Exists(migrationConfigFileLocation))
            {
                // Each lookup below passes the value assigned above as its fallback, so the
                // defaults must be set before this point.
                dynamic json = File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();
                SourceInstallLocation = CommonUtils.GetPropertyValueFromDynamic(json, nameof(SourceInstallLocation), SourceInstallLocation);
                TaxYear = CommonUtils.GetPropertyValueFromDynamic(json, nameof(TaxYear), TaxYear);
            }
        }
        /// <summary>
        /// Returns the 32-bit Program Files folder on 64-bit Windows and the ordinary Program Files
        /// folder otherwise.
        /// </summary>
        private string GetWindowsProgramFilesFolder()
        {
            return System.Environment.Is64BitOperatingSystem
                ? System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86)
                : System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
        }
        /// <summary>
        /// Returns the machine-wide application data folder shared by all users.
        /// </summary>
        private string GetWindowsProgramDataFolder()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        }
    }
}
