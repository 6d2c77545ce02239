/*
 * Resolves where the source payroll data and install live, and which tax year to migrate, for the
 * migration's IConfig. The constructor tries three sources in turn: a JSON migration config file
 * if it exists, then the shared Common.Xml settings under ProgramData, then fixed folders under
 * ProgramData and Program Files. Helper methods supply the Windows special folders, and the XML
 * reader takes the data folder from Common.Xml. Derived paths such as CompanyConfigLocation are
 * computed on each read from SourceDataLocation, so they follow whichever source the constructor
 * chose.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using System;
using System.Collections.Generic;
using System.IO;

namespace BRAROZO.Payroll.Migration.Products.PAYEMaster.Config
{
    public class PAYEMasterConfig : IConfig
    {
        public string Token { get; set; }

        public string SystemDBName
        {
            get { return "Central.DAT"; }
        }
        
        public string CompanyConfigLocation
        {
            // Example: a SourceDataLocation of C:\Data gives C:\Data\Central.DAT.
            get { return Path.Combine(SourceDataLocation, SystemDBName); }
        }
        
        /// <summary>
        /// Get-only, so it is fixed once the constructor picks a source.
        /// </summary>
        public string SourceDataLocation { get; }
        public string SourceInstallLocation { get; set; }

        public string SourceApiDirectory { get; set; }

        public Dictionary<string, string> AdditionalDatabases { get; private set; }
        public int TaxYear { get; set; }
        
        public PAYEMasterConfig(string migrationConfigFileLocation)
        {
            if (File.Exists(migrationConfigFileLocation))
            {
                var configfile = File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();
                // Literal [%PROGRAMDATA%] and [%PROGRAMFILES%] placeholders in the JSON values are
                // replaced by this machine's real folders, and a missing key yields an empty
                // string.
                this.SourceDataLocation = (string)CommonUtils.GetPropertyValueFromDynamic(configfile, "SourceDataLocation", string.Empty).Replace(@"[%PROGRAMDATA%]", GetWindowsProgramDataFolder());
                this.SourceInstallLocation = (string)CommonUtils.GetPropertyValueFromDynamic(configfile, "SourceInstallLocation", string.Empty).Replace(@"[%PROGRAMFILES%]", GetWindowsProgramFilesFolder());
                // Without a TaxYear key, the tax year for the current date is used.
                this.TaxYear = (int)CommonUtils.GetPropertyValueFromDynamic(configfile, "TaxYear", DateTime.Now.TaxYear());
                return;
            }

            if (File.Exists(Path.Combine(GetWindowsProgramDataFolder(), @"BRAROZO Software Ltd\Common.Xml")))
            {
                this.SourceDataLocation = GetFolderFromPAYEMasterInstall(Path.Combine(GetWindowsProgramDataFolder(), @"BRAROZO Software Ltd\Common.Xml"));
                this.SourceInstallLocation = Path.Combine(GetWindowsProgramFilesFolder(), @"BRAROZO Software Ltd\PAYE-Master.NET");
                this.TaxYear = DateTime.Now.TaxYear();
                return;
            }

            this.SourceDataLocation = Path.Combine(GetWindowsProgramDataFolder(), @"BRAROZO Software Ltd");
            this.SourceInstallLocation = Path.Combine(GetWindowsProgramFilesFolder(), @"BRAROZO Software Ltd\PAYE-Master.NET");
            this.TaxYear = DateTime.Now.TaxYear();
        }

        private string GetWindowsProgramFilesFolder()
        {
			string programFilesFolder;
			
			// On a 64-bit OS this returns the x86 Program Files folder, so install paths built
			// from it point there.
			if (Environment.Is64BitOperatingSystem)
			{
				programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			}
			else
            {
				programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

			return programFilesFolder;
		}

		private string GetWindowsProgramDataFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
		}

        private string GetFolderFromPAYEMasterInstall(string commonXmlFileLocation)
        {
            if (File.Exists(commonXmlFileLocation))
            {
                var xdoc = new System.Xml.XmlDocument();
                // Clearing the resolver stops external references in the XML from being fetched
                // during Load.
                xdoc.XmlResolver = null;
                xdoc.Load(commonXmlFileLocation);
                // CommonFilesPath wins over CommonFilesLocation when both are present, and if
                // neither exists or the file is missing, the default vendor folder under
                // ProgramData is returned.
                var classicCommonPathsNode = xdoc.SelectSingleNode("/configuration/CommonFilesPath");
                if (classicCommonPathsNode !=null)
                {
                    return classicCommonPathsNode.InnerText;
                }
                
                var modenCommonPathsNode = xdoc.SelectSingleNode("/configuration/CommonFilesLocation");
                if (modenCommonPathsNode != null)
                {
                    return modenCommonPathsNode.InnerText;
                }
            }
            
            return Path.Combine(GetWindowsProgramDataFolder(), @"BRAROZO Software Ltd");
        }
    }
}
