/*
 * Connects the migration framework to a local installation of the source payroll product. It
 * declares the product's login rules and passes the source service type name and a LanviriaConfig
 * to the base class. It answers install, data-year, licence and login checks by reading files, the
 * registry and Access databases over OLE DB. Both TaxYearDataExists and ValidateUserAuthentication
 * read ParamPath from the Controls section of the company config INI and open a PayParam database
 * for the year.
 */
using System;
using System.Data.OleDb;
using System.IO;
using Microsoft.Win32;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Lanviria.Config;
using BRAROZO.Payroll.Migration.Products.Lanviria.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Lanviria
{
    public class ConcreteProductAPI : ProductAPI, IDisposable
    {
        public override string ProductName => "Lanviria Payroll";

        public override AuthenticationMethod AuthMethod => AuthenticationMethod.UsernameAndPassword;
        public override SourceDataLocationType SourceDataLocationType => SourceDataLocationType.DataFileStorage;
        public override bool CanHaveBlankUsername => false;
        public override bool CanHaveBlankPassword => false;
        public override string InvalidSourceLoginMessage => "Invalid username and/or password.";
        public override bool RequiredInstallDirectory => true;

        public ConcreteProductAPI(string fileName = null, APIAuditUpgrade audit = null) : base(
            "Lanviria Payroll", "BRAROZO.Payroll.Migration.Products.Lanviria.Services.SourceService",
            new LanviriaConfig("lanviria.config"), fileName, audit) { }

        public override bool SourceCanUpgradetoLive => true;

        public override bool ValidateInstallLocation(string installLocation)
        {
            return File.Exists(Path.Combine(installLocation, "KeyPay.exe"));
        }

        public override bool TaxYearDataExists(int taxyear)
        {
            // The config file is checked first, so a missing file returns false before the INI is
            // read. The database name uses the tax year minus 2000, so 2023 gives PayParam23.mdb.
            return File.Exists(Configuration.CompanyConfigLocation) &&
                   File.Exists(Path.Combine(new IniFile(Configuration.CompanyConfigLocation).Read("ParamPath", "Controls"),
                       $"PayParam{taxyear - 2000}.mdb"));
        }

        public override string GetLicenceNo()
        {
            var licenceNo = string.Empty;
            // Any failure in the registry read, connection or query is logged as an error, and the
            // empty licence number is returned.
            try
            {
                var Key =
                    Registry.CurrentUser.OpenSubKey(
                        @"SOFTWARE\VB and VBA Program Settings\CM+\Controls");

                if (Key != null)
                {
                    var dataPath = Key.GetValue("DataPath")?.ToString();
                    if (dataPath != null && Directory.Exists(dataPath))
                    {
                        var dataFile = dataPath + @"\ClientDB09a.mdb";
                        // The client database has its own password setting, so a non-empty
                        // password is passed and AsConnectionString does not fall back to the
                        // default database password.
                        var password =
                            CommonUtils.GetAppSettingsValueFromConfig("x.LanviriaClientDatabasePassword");
                        using
                            (var clientConn =
                                new OleDbConnection(
                                    DataExtensions.AsConnectionString(dataFile, password)))
                        {
                            clientConn.Open();
                            if ((clientConn).ConnectionIsOpen())
                            {
                                var sql = "Select TOP 1 Serial from RegDetails Where Active = true And Product = 0";

                                var cmdSelect = new OleDbCommand(sql, clientConn);
                                // With no active row, ExecuteScalar returns null, ToString throws,
                                // and the catch leaves the result empty.
                                licenceNo = cmdSelect.ExecuteScalar().ToString();
                            }
                            clientConn.Close();
                        }
                    }
                }
            }
            catch (Exception e) { Audit.Add(e.GetAllExceptionMessages(), APIAuditLevel.Error); }
            return licenceNo;
        }

        public override bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "")
        {
            // Each ASCII byte becomes a three-digit group, so "AB" gives "065066". This encoded
            // form is compared with the stored AdminLogin value.
            var passwordEncrypted = password.EncryptPassword();

            var adminLogin = "";

            if (File.Exists(Configuration.CompanyConfigLocation))
            {
                var paramaterPath = new IniFile(Configuration.CompanyConfigLocation).Read("ParamPath", "Controls");

                var dataFile = $@"{paramaterPath}\PayParam{Configuration.TaxYear - 2000}.mdb";

                // An empty password makes AsConnectionString use the configured database password.
                // Here, unlike GetLicenceNo, exceptions from Open or ExecuteScalar reach the
                // caller.
                using (var conn = new OleDbConnection(DataExtensions.AsConnectionString(dataFile, "")))
                {
                    conn.Open();

                    if ((conn).ConnectionIsOpen())
                    {
                        var sql = "Select TOP 1 AdminLogin from Config";

                        var cmdSelect = new OleDbCommand(sql, conn);

                        adminLogin = cmdSelect.ExecuteScalar().ToString();
                    }
                    else return false;

                    conn.Close();
                }

                // The comparison uses the current culture and is case-sensitive. A missing config
                // file or a mismatch both return false.
                if (!adminLogin.EqualsString(passwordEncrypted, StringComparison.CurrentCulture))
                {
                    return false;
                }
                return true;
            }

            return false;
        }
    }
}
