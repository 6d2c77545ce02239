/*
 * Works out where the source payroll data, install folder and company ini file are, and which tax
 * year applies, all at construction time. The constructor checks three sources in order and stops
 * at the first that applies: the migration config file passed in, then an ini file in the Windows
 * folder, then fixed defaults. CompanyConfigLocation joins the resolved data folder with the fixed
 * SystemDBName, so it depends on the constructor having set SourceDataLocation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Lanviria.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Lanviria.Config
{
    public class LanviriaConfig : IConfig
    {
        public string Token { get; set; }
        /// <summary>
        /// Fixed name that CompanyConfigLocation joins to the data folder; it is separate from
        /// CompanyIniFile, which the constructor resolves on its own.
        /// </summary>
        public string SystemDBName
        {
            get { return "Company.ini"; }
        }

        /// <summary>
        /// Rebuilt from the windir environment variable on every read; if that variable is unset,
        /// Path.Combine throws ArgumentNullException, so construction fails whenever the migration
        /// file is absent.
        /// </summary>
        private string ProductConfigLocation
        {
            get
            {
                var locationIniFile = "Lanviria Payroll.ini";           
                var path = Path.Combine(System.Environment.GetEnvironmentVariable("windir"), locationIniFile);

                return path;
            }
        }

        public string CompanyConfigLocation
        {
            get { return Path.Combine(SourceDataLocation, SystemDBName); }
        }

        /// <summary>
        /// Get-only, so only the constructor sets it and CompanyConfigLocation sees whatever value
        /// it chose.
        /// </summary>
        public string SourceDataLocation { get; }

        public string SourceInstallLocation { get; set; }

        public string SourceApiDirectory { get; set; }

        // ReSharper disable once InconsistentNaming
        public Dictionary<string, string> AdditionalDatabases { get; private set; }
        public string CompanyIniFile { get; }
        public int TaxYear { get; set; }


        /// <summary>
        /// Token, SourceApiDirectory and AdditionalDatabases are set by none of the three branches
        /// and keep their default values.
        /// </summary>
        public LanviriaConfig(string migrationConfigFileLocation)
        {
             if (File.Exists(migrationConfigFileLocation))
                {
                    // The whole file is read and converted to a dynamic object; each key below is
                    // looked up by name, with the given fallback used in its place.
                    var configContents =
                        File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();
                    SourceDataLocation = CommonUtils.GetPropertyValueFromDynamic(configContents, "SourceDataLocation", string.Empty);
                    SourceInstallLocation = CommonUtils.GetPropertyValueFromDynamic(configContents, "SourceInstallLocation", string.Empty);
                    CompanyIniFile = CommonUtils.GetPropertyValueFromDynamic(configContents, "SourceIniFile", string.Empty);
                    TaxYear = CommonUtils.GetPropertyValueFromDynamic(configContents, "TaxYear", DateExtensions.TaxYear(DateTime.Now));
                    // Returning here stops the ini file and the fixed defaults from overwriting
                    // the values just read.
                    return;
                }

                if (File.Exists(ProductConfigLocation))
            {
                var iniFile = new IniFile(ProductConfigLocation);
                // The ini values fall back to the current properties, which are still null at this
                // point, so a blank ini entry leaves the property null; the data path falls back to
                // the default data folder instead.
                SourceInstallLocation = iniFile.Read("ExePath", "Controls").ValidString(SourceInstallLocation);
                SourceDataLocation = iniFile.Read("DataPath", "Controls").ValidString(@"C:\Lanviria Payroll\Data");
                CompanyIniFile = iniFile.Read("CompanyIniFile", "Controls").ValidString(CompanyIniFile);
                // Dates up to and including the fifth day of month 4 count as the previous year:
                // month 4, day 5 gives Year - 1, while month 4, day 6 gives Year.
                TaxYear = (DateTime.Now.Month <= 4 && (DateTime.Now.Month != 4 || DateTime.Now.Day <= 5)) ? DateTime.Now.Year - 1 : DateTime.Now.Year;
            }
            else
            {
                SourceDataLocation = @"C:\Lanviria Payroll\Data"; // Default
                SourceInstallLocation = @"C:\Lanviria Payroll "; // Default
                CompanyIniFile = @"company.ini"; // Default
                // Same year rule as the ini branch, so both branches agree on the tax year.
                TaxYear = (DateTime.Now.Month <= 4 && (DateTime.Now.Month != 4 || DateTime.Now.Day <= 5)) ? DateTime.Now.Year - 1 : DateTime.Now.Year;
            }
        }
    }
}
