/*
 * Builds the source-location settings for a payroll migration from a JSON config file if one
 * exists, otherwise from one of two fixed defaults. The constructor resolves the data folder,
 * install folder and tax year once, and the helper methods supply real Windows folders for the
 * placeholder tokens in the JSON paths. CompanyConfigLocation is then derived from the resolved
 * data folder.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using System;
using System.Collections.Generic;
using System.IO;

namespace BRAROZO.Payroll.Migration.Products.Pay12.Config
{
    public class Pay12Config : IConfig
    {
        public string Token { get; set; }

        public string SystemDBName => string.Empty;

        /// <summary>
        /// Because SystemDBName is empty, Path.Combine returns SourceDataLocation unchanged, for
        /// example C:\12Pay gives C:\12Pay.
        /// </summary>
        public string CompanyConfigLocation => Path.Combine(SourceDataLocation, SystemDBName);
                
        public string SourceDataLocation { get; }
        public string SourceInstallLocation { get; set; }
        public string SourceApiDirectory { get; set; }

        public Dictionary<string, string> AdditionalDatabases { get; private set; }
        public int TaxYear { get; set; }

        /// <summary>
        /// The JSON file takes precedence. The folder check and the C:\12Pay fallback are reached
        /// only when the file is absent.
        /// </summary>
        public Pay12Config(string migrationConfigFileLocation)
        {
            // Despite its name, this holds the per-user local application data folder, used only
            // by the existence check below.
            string programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if (File.Exists(migrationConfigFileLocation))
            {
                dynamic json = File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();

                // A value such as [%PROGRAMDATA%]\Data becomes the machine-wide common application
                // data folder followed by \Data.
                SourceDataLocation = CommonUtils.GetPropertyValueFromDynamic(json, nameof(SourceDataLocation), string.Empty)
                    .Replace("[%PROGRAMDATA%]", GetWindowsProgramDataFolder());

                SourceInstallLocation = CommonUtils.GetPropertyValueFromDynamic(json, nameof(SourceInstallLocation), string.Empty)
                    .Replace("[%PROGRAMFILES%]", GetWindowsProgramFilesFolder());

                // The current tax year is passed as the default value for this lookup.
                TaxYear = CommonUtils.GetPropertyValueFromDynamic(json, nameof(TaxYear), DateExtensions.TaxYear(DateTime.Now));
            }

            //This is the default installation if none are specified.
            else if (Directory.Exists(programDataFolder + "\\12Pay_Ltd") || Directory.Exists(programDataFolder + "\\Payroll_One_Ltd"))
            {
                SourceDataLocation = string.Empty;
                SourceInstallLocation = string.Empty;
                TaxYear = DateExtensions.TaxYear(DateTime.Now);
            }

            else //default to the known legacy install directory
            {
                SourceDataLocation = @"C:\12Pay";
                SourceInstallLocation = @"C:\12Pay";
                TaxYear = DateExtensions.TaxYear(DateTime.Now);
            }
        }

        private string GetWindowsProgramFilesFolder()
        {
            // A 64-bit OS resolves to the Program Files (x86) folder, and a 32-bit OS to Program
            // Files.
            return Environment.Is64BitOperatingSystem ?
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) :
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }

        private string GetWindowsProgramDataFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }
}
