/*
 * Builds migration settings from a JSON file when the given path exists, otherwise from a location
 * found in the current user's registry. The company configuration path is derived from the install
 * location plus a fixed database file name, so it follows any later change to
 * SourceInstallLocation.
 */
using System.Collections.Generic;
using System.IO;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Config
{
  public class EarnieConfig : IConfig
  {
    public string Token { get; set; }
    public string SystemDBName { get {return "e32-sys.mdb"; } }
    /// <summary>
    /// For example, an install location of C:\Data gives C:\Data\e32-sys.mdb.
    /// </summary>
    public string CompanyConfigLocation { get { return Path.Combine(SourceInstallLocation, SystemDBName); } }
    public string SourceDataLocation { get; }
    public string SourceInstallLocation { get; set; }
    public string SourceApiDirectory { get; set; } 
    public Dictionary<string, string> AdditionalDatabases { get; private set; }
    public string CompanyIniFile { get;}
    public int TaxYear { get; set; }

    public EarnieConfig(string migrationConfigFileLocation)
    {
      if (File.Exists(migrationConfigFileLocation))
      {
        var migrationConfig = File.ReadAllText(migrationConfigFileLocation).JConvert<dynamic>();
        SourceDataLocation = CommonUtils.GetPropertyValueFromDynamic(migrationConfig, "SourceDataLocation", string.Empty);
        SourceInstallLocation = CommonUtils.GetPropertyValueFromDynamic(migrationConfig, "SourceInstallLocation", string.Empty);
        // A missing TaxYear falls back to the tax year of the current date.
        TaxYear = CommonUtils.GetPropertyValueFromDynamic(migrationConfig, "TaxYear", DateExtensions.TaxYear(System.DateTime.Now));
      }
      else
      {
        // Without a config file, data and install locations are the same directory.
        SourceDataLocation = InstallLocationFromRegistry;
        SourceInstallLocation = SourceDataLocation;
        TaxYear = DateExtensions.TaxYear(System.DateTime.Now);
      }
    }

    private string InstallLocationFromRegistry 
    { 
      get
      {
        // Tries a second registry key, then a fixed default directory; blank or whitespace values
        // count as missing.
        var e32Location = StringExtensions.CurrentUserRegistryValueString(@"SOFTWARE\Intex\Earnie32", "Location");

        if (string.IsNullOrWhiteSpace(e32Location))
        {
          e32Location = StringExtensions.CurrentUserRegistryValueString(@"SOFTWARE\Pegasus\CapGoldPayroll", "Location");

          if (string.IsNullOrWhiteSpace(e32Location))
          {
            e32Location = "C:\\Earnie";
          }
        }

        return e32Location;
      }
    }   
  }
}
