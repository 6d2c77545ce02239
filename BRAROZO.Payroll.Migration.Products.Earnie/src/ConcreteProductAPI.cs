/*
 * Connects the Earnie payroll source to the migration framework's ProductAPI base class. Fixed
 * property answers tell the base that Earnie logs in with a username and password, neither of
 * which may be blank, and that its data sits in database files under a required install folder.
 * The constructor hands the base the product name, the source service class name and settings read
 * from Earnie.config. Each query method opens a Jet database through AsConnectionString, using
 * SourceInstallLocation as the folder for the system database. On any exception these methods add
 * an Error entry to Audit and return false or an empty string instead of throwing.
 */
using System;
using System.Data.OleDb;
using System.IO;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Earnie.Config;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
using BRAROZO.Payroll.Migration.Products.Earnie.Services;

namespace BRAROZO.Payroll.Migration.Products.Earnie
{
    public class ConcreteProductAPI : ProductAPI, IDisposable
    {
        public override string ProductName
        {
            get
            {
                return "Earnie";
            }
        }

        public override AuthenticationMethod AuthMethod
        {
            get
            {
                return AuthenticationMethod.UsernameAndPassword;
            }
        }

        public override SourceDataLocationType SourceDataLocationType
        {
            get
            {
                return SourceDataLocationType.DataFileStorage;
            }
        }

        /// <summary>
        /// Indicates whether the local authentication can have blank username
        /// </summary>
        public override bool CanHaveBlankUsername
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates whether the local authentication can have blank password
        /// </summary>
        public override bool CanHaveBlankPassword
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This is the message prompted when the login is unsuccessful
        /// </summary>
        public override string InvalidSourceLoginMessage
        {
            get
            {
                return "Invalid username and/or password.";
            }
        }

        public override bool RequiredInstallDirectory { get { return true; } }

        /// <summary>
        /// Indicates whether the selected source system can migrate a source live data on an E32 comapny.
        /// </summary>
        public override bool SourceCanUpgradetoLive { get { return true; } }

        /// <summary>
        /// The base receives the source service's fully qualified class name as a string, plus
        /// configuration loaded from Earnie.config; fileName and audit are passed straight through.
        /// </summary>
        public ConcreteProductAPI(string fileName = null, APIAuditUpgrade audit = null) : base("Earnie",
            "BRAROZO.Payroll.Migration.Products.Earnie.Services.SourceService",
            new EarnieConfig("Earnie.config"), fileName, audit)
        {
        }

        #region Public Interface

        /// <summary>
        /// Validate the specified install directory
        /// </summary>
        /// <param name="installLocation"></param>
        /// <returns></returns>
        public override bool ValidateInstallLocation(string installLocation)
        {
            // The folder counts as valid only when Payroll.exe sits directly inside it; subfolders
            // are not searched.
            return File.Exists(Path.Combine(installLocation, "Payroll.exe"));
        }

        public override bool TaxYearDataExists(int taxyear)
        {
            try
            {
                // The tax data lives in intexsys.mdb under the install folder. If that file is
                // missing, the method returns false without adding an audit entry.
                string systemFilePath = Path.Combine(Configuration.SourceInstallLocation, "intexsys.mdb");
                if (File.Exists(systemFilePath))
                {
                    // Passing the install location as the second argument makes the connection
                    // look for its system database file in that same folder.
                    using (OleDbConnection connection = new OleDbConnection(systemFilePath.AsConnectionString(Configuration.SourceInstallLocation)))
                    {
                        connection.Open();
                        if (connection.ConnectionIsOpen())
                        {
                            // Because taxyear is an int, it is formatted as a bare number, so 2019
                            // gives "WHERE TaxYear = 2019".
                            var datecommand = string.Format("SELECT Count(TaxYear) FROM TaxData WHERE TaxYear = {0}", taxyear);
                            // Any matching row counts as existing data; a count of 3 returns true
                            // and a count of 0 returns false.
                            return Convert.ToInt32(new OleDbCommand(datecommand, connection).ExecuteScalar()) > 0;
                        }
                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Audit.Add(ex.GetAllExceptionMessages(), APIAuditLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Returns the Source's Licence Number.
        /// </summary>
        /// <returns></returns>
        public override string GetLicenceNo()
        {
            // The empty string is returned when the company file is missing, the connection is not
            // open, or an error was audited.
            string licenceCode = string.Empty;
            try
            {
                if (File.Exists(Configuration.CompanyConfigLocation))
                {
                    using (OleDbConnection connection = new OleDbConnection(Configuration.CompanyConfigLocation.AsConnectionString(Configuration.SourceInstallLocation)))
                    {
                        connection.Open();
                        if (connection.ConnectionIsOpen())
                        {
                            // ExecuteScalar yields the first column of the first row. If Licensee
                            // is empty it yields null, ToString throws, and the catch leaves
                            // licenceCode empty.
                            licenceCode = new OleDbCommand("SELECT LicenceCode FROM Licensee", connection).ExecuteScalar().ToString();
                        }
                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Audit.Add(ex.GetAllExceptionMessages(), APIAuditLevel.Error);
            }

            return licenceCode;
        }

        /// <summary>
        /// Validates the user credential against the source system.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public override bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "")
        {
            string targetPassword = string.Empty, targetUsername = string.Empty;
            try
            {
                if (File.Exists(Configuration.CompanyConfigLocation))
                {
                    using (OleDbConnection connection = new OleDbConnection(Configuration.CompanyConfigLocation.AsConnectionString(Configuration.SourceInstallLocation)))
                    {
                        connection.Open();
                        OleDbDataReader companyreader = null; //Stores company Databases
                        // OpenReader returns false when the connection is not open or the query
                        // has no rows, so an empty Licensee table fails the login.
                        if (!connection.OpenReader(ref companyreader, "SELECT UserLoginName, UserPassword FROM Licensee", false)) return false;
                        if (companyreader.HasRows)
                        {
                            // OpenReader was told not to read ahead, so this call moves to the
                            // first row; only that row's credentials are compared.
                            companyreader.Read();
                            // Read returns the null default when the column holds DBNull or cannot
                            // be converted to string.
                            targetUsername = companyreader.Read<string>("UserLoginName", null);
                            targetPassword = companyreader.Read<string>("UserPassword", null);
                        }
                        companyreader.CloseReader();
                        connection.Close();
                    }

                    // Both the stored username and the stored password must equal the supplied
                    // values. A null stored value matches only a null argument.
                    return targetPassword.EqualsString(password, StringComparison.CurrentCultureIgnoreCase) && targetUsername.EqualsString(username, StringComparison.CurrentCultureIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                Audit.Add(ex.GetAllExceptionMessages(), APIAuditLevel.Error);
            }

            // Reached when the company file does not exist or an exception was audited.
            return false;
        }
        #endregion
    }
}
