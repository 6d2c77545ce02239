/*
 * Source connection settings: database name, data, install and API locations, company config
 * location, string-keyed extra databases, tax year and token; only SourceInstallLocation,
 * SourceApiDirectory, TaxYear and Token are settable.
 */
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.CommonAPI.ProductAPI
{
    public interface IConfig
    {
        string SystemDBName { get; }
        string SourceDataLocation { get; }
        string SourceInstallLocation { get; set; }
        string SourceApiDirectory { get; set; }
        string CompanyConfigLocation { get; }
        Dictionary<string, string> AdditionalDatabases { get; }
        int TaxYear { get; set; }
        string Token { get; set; }
    }
}
