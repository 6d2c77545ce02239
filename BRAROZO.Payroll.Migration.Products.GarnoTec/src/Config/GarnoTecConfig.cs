/*
 * Finds where the source payroll data lives by reading PPClient.ini in the install folder,
 * following its ServerIniPath entry to a server ini, and taking T2DataPath and AppFilesPath from
 * that file. The constructor starts from a default install folder and fills the locations, then
 * may override the install folder and tax year from a JSON settings file. Setting
 * SourceInstallLocation clears the three extra database entries and reruns both lookups, so
 * SourceDataLocation and AdditionalDatabases follow the current install folder. Both lookups run
 * in the same order each time, and the second passes the dictionary left by the first to
 * Utils.IsSQLP2Admin.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Config
{
    /// <summary>
    /// Settings for the source product, built from its client and server ini files; the migration
    /// config file it is given may name the install folder and the tax year.
    /// </summary>
    public class GarnoTecConfig : IConfig
    {
        /// <summary>
        /// File name of the system database; CompanyConfigLocation joins it to SourceDataLocation,
        /// and SetSourceDataLocation trims this many characters off the end of T2DataPath.
        /// </summary>
        private const string ACCESS_T2_NAME = "T2DATA.MDB";

        private string _sourceInstallLocation;

        private T2s _t2s;

        /// <summary>
        /// Keys used here are "T2S", "Tax&amp;ni" and "P2ADMIN", each mapped to a full file path.
        /// </summary>
        private Dictionary<string, string> _additionalDatabases = new Dictionary<string, string>();

        public string Token { get; set; }

        public string SystemDBName { get { return ACCESS_T2_NAME; } }

        public string CompanyConfigLocation { get { return Path.Combine(SourceDataLocation, SystemDBName); } }

        public string SourceDataLocation { get; private set; }

        public string SourceInstallLocation
        {
            get { return _sourceInstallLocation; }
            set
            {
                _sourceInstallLocation = value;
                // Old entries go first so that a new install folder whose ini files lack these
                // paths keeps no value from the previous folder; Remove on a missing key does
                // nothing.
                AdditionalDatabases.Remove("T2S");
                AdditionalDatabases.Remove("Tax&ni");
                AdditionalDatabases.Remove("P2ADMIN");
                SetSourceDataLocation();
                SetAdditonalSourceDataLocation();
            }

        }

        /// <summary>
        /// The setter swaps the whole dictionary, and later install folder changes remove and add
        /// keys on whichever dictionary is current.
        /// </summary>
        public Dictionary<string, string> AdditionalDatabases { get { return _additionalDatabases; } set { _additionalDatabases = value; } }

        public string SourceApiDirectory { get; set; }

        public int TaxYear { get; set; }

        public GarnoTecConfig(string migrationConfigFileLocation)
        {
            // Default install folder before any settings file is read; the lookups below run
            // against it at once.
            _sourceInstallLocation = Path.Combine(GetWindowsProgramFilesFolder(), @"Star\Payroll");

            SetSourceDataLocation();
            SetAdditonalSourceDataLocation();

            TaxYear = DateTime.Now.TaxYear();

            // The settings file, when there is one, names the install folder and the tax year.
            if (File.Exists(migrationConfigFileLocation))
            {
                dynamic json = File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();
                // Assigning through the property rather than the field makes a changed install
                // folder also refresh the data location and extra databases; the current value is
                // the fallback when the JSON has no such key.
                SourceInstallLocation = CommonUtils.GetPropertyValueFromDynamic(json, nameof(SourceInstallLocation), SourceInstallLocation);
                TaxYear = CommonUtils.GetPropertyValueFromDynamic(json, nameof(TaxYear), TaxYear);
            }
        }

        string GetWindowsProgramFilesFolder()
        {
            // On 64-bit Windows the default points at the 32-bit Program Files folder.
            if (!Environment.Is64BitOperatingSystem)
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            else
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        }

        string GetWindowsProgramDataFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        /// <summary>
        /// Returns CommonFilesPath from the XML file, else CommonFilesLocation, else a folder under
        /// ProgramData when the file or both nodes are missing.
        /// </summary>
        string GetFolderFromIPPInstall(string commonXmlFileLocation)
        {
            if (File.Exists(commonXmlFileLocation))
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(commonXmlFileLocation);
                var node = xmlDoc.SelectSingleNode("/configuration/CommonFilesPath");
                if (node != null)
                    return node.InnerText;
                node = xmlDoc.SelectSingleNode("/configuration/CommonFilesLocation");
                if (node != null)
                    return node.InnerText;
            }

            return Path.Combine(GetWindowsProgramDataFolder(), "BRAROZO Software Ltd");
        }

        void SetSourceDataLocation()
        {
            // Reset first so a missing client ini, ServerIniPath or T2DataPath leaves it empty
            // rather than holding the previous folder's value.
            SourceDataLocation = string.Empty;
            var iniFilePath = Path.Combine(_sourceInstallLocation, "PPClient.ini");
            if (File.Exists(iniFilePath))
            {
                var serverIniPath = String.Empty;
                using (StreamReader sr = File.OpenText(iniFilePath))
                {
                    String readLine;
                    while ((readLine = sr.ReadLine()) != null)
                    {
                        // The key match ignores case, but the value is everything after the first
                        // '=' exactly as written, spaces included.
                        if (readLine.ToLower().StartsWith("serverinipath="))
                        {
                            serverIniPath = readLine.Substring(readLine.IndexOf("=") + 1);
                            break;
                        }
                    }
                }

                if (serverIniPath.Length > 0)
                {
                    if (File.Exists(serverIniPath))
                    {
                        using (StreamReader sr = File.OpenText(serverIniPath))
                        {
                            String readLine;
                            while ((readLine = sr.ReadLine()) != null)
                            {
                                if (readLine.ToLower().StartsWith("t2datapath="))
                                {
                                    SourceDataLocation = readLine.Substring(readLine.IndexOf("=") + 1);
                                    // Example: "D:\Data\T2DATA.MDB" has 18 characters; cutting the
                                    // 10 of SystemDBName leaves "D:\Data\" with its trailing
                                    // separator. A value shorter than 10 characters makes
                                    // Substring throw.
                                    SourceDataLocation = SourceDataLocation.Substring(0, SourceDataLocation.Length - SystemDBName.Length);

                                    // When ".t2s" appears anywhere on the line, the full
                                    // T2DataPath value, file name included, is also kept under
                                    // "T2S".
                                    if (readLine.ToLower().Contains(".t2s"))
                                    {
                                        SetupAdditionalDatabaseEntry("T2S");
                                        AdditionalDatabases["T2S"] = readLine.Substring(readLine.IndexOf("=") + 1);
                                    }
                                    // Only the first T2DataPath line is used.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads the client ini to find the server ini again, then builds two database paths
        /// from the first AppFilesPath line.
        /// </summary>
        void SetAdditonalSourceDataLocation()
        {
            var iniFilePath = Path.Combine(_sourceInstallLocation, "PPClient.ini");
            if (File.Exists(iniFilePath))
            {
                var serverIniPath = String.Empty;
                using (StreamReader sr = File.OpenText(iniFilePath))
                {
                    String readLine;
                    while ((readLine = sr.ReadLine()) != null)
                    {
                        if (readLine.ToLower().StartsWith("serverinipath="))
                        {
                            serverIniPath = readLine.Substring(readLine.IndexOf("=") + 1);
                            break;
                        }
                    }
                }

                if (serverIniPath.Length > 0)
                {
                    if (File.Exists(serverIniPath))
                    {
                        using (StreamReader sr = File.OpenText(serverIniPath))
                        {
                            String readLine;
                            while ((readLine = sr.ReadLine()) != null)
                            {
                                if (readLine.ToLower().StartsWith("appfilespath="))
                                {
                                    // P2ADMIN is added only when Utils.IsSQLP2Admin returns false
                                    // for the dictionary as SetSourceDataLocation left it;
                                    // otherwise no P2ADMIN entry is set here.
                                    if (!Utils.IsSQLP2Admin(AdditionalDatabases))
                                    {
                                        SetupAdditionalDatabaseEntry("P2ADMIN");
                                        AdditionalDatabases["P2ADMIN"] = Path.Combine(readLine.Substring(readLine.IndexOf("=") + 1), "P2ADMIN.MDB");
                                    }

                                    SetupAdditionalDatabaseEntry("Tax&ni");
                                    // Example: AppFilesPath=C:\App gives "C:\App\Tax&ni.MDB"; this
                                    // entry is set whatever the P2ADMIN check decided.
                                    AdditionalDatabases["Tax&ni"] = Path.Combine(readLine.Substring(readLine.IndexOf("=") + 1), "Tax&ni.MDB");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures the key exists with an empty value whether or not it was already there, so the
        /// assignment that follows each call works in both cases.
        /// </summary>
        private void SetupAdditionalDatabaseEntry(string key)
        {
            if (AdditionalDatabases.ContainsKey(key))
                AdditionalDatabases[key] = String.Empty;
            else
                AdditionalDatabases.Add(key, String.Empty);
        }
    }
}
