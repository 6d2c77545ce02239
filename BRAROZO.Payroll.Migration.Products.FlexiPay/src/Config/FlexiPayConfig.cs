/*
 * Builds migration settings for the FlexiPay source. When the given file exists, it parses the
 * file as JSON and reads each setting under a key equal to its property name, passing a
 * per-setting fallback as the third argument; otherwise it uses fixed demo values.
 * SourceDataLocation can only be set in the constructor. CompanyConfigLocation is derived on every
 * read from SourceDataLocation and SystemDBName.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using System;
using System.Collections.Generic;
using System.IO;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Config
{
    public class FlexiPayConfig : IConfig
    {
        public string Token { get; set; }
        /// <summary>
        /// Always empty, so Path.Combine leaves the data location unchanged; for example "C:\Data"
        /// combined with "" gives "C:\Data".
        /// </summary>
        public string SystemDBName { get => string.Empty; }
        public string CompanyConfigLocation { get => Path.Combine(SourceDataLocation, SystemDBName); }
        public string SourceDataLocation { get; }
        public string SourceInstallLocation { get; set; }
        public string SourceApiDirectory { get; set; }
        public Dictionary<string, string> AdditionalDatabases { get; private set; }
        public int TaxYear { get; set; }
        /// <summary>
        /// The initialiser is overwritten in both constructor branches.
        /// </summary>
        public bool SkipPayCodes { get; set; } = true;

        public FlexiPayConfig(string migrationConfigFileLocation)
        {

            const string DefaultSourceInstallLocation = "https://source-demo.example/";

            if (File.Exists(migrationConfigFileLocation))
            {
                dynamic jsonImportConfig = File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();
                // Keys come from nameof, so the JSON must use the exact property names, such as
                // "TaxYear".
                this.SourceDataLocation = CommonUtils.GetPropertyValueFromDynamic(jsonImportConfig, nameof(this.SourceDataLocation), string.Empty);
                this.SourceInstallLocation = CommonUtils.GetPropertyValueFromDynamic(jsonImportConfig, nameof(this.SourceInstallLocation), DefaultSourceInstallLocation);
                this.TaxYear = CommonUtils.GetPropertyValueFromDynamic(jsonImportConfig, nameof(this.TaxYear), DateTime.Now.TaxYear());
                this.SkipPayCodes = CommonUtils.GetPropertyValueFromDynamic(jsonImportConfig, nameof(this.SkipPayCodes), true);
            }
            else
            {
                // Without a config file, the data location is the literal "DEMO".
                this.SourceDataLocation = "DEMO";
                this.SourceInstallLocation = DefaultSourceInstallLocation;
                this.TaxYear = DateTime.Now.TaxYear();
                this.SkipPayCodes = true;
            }
        }

        /// <summary>
        /// On a 64-bit OS this returns the x86 Program Files folder; otherwise it returns the
        /// normal one.
        /// </summary>
        private string GetWindowsProgramFilesFolder()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }
            else
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
        }
        /// <summary>
        /// Shared data folder for all users, which is ProgramData on Windows.
        /// </summary>
        private string GetWindowsProgramDataFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }
}
