/*
 * Implements the EldaFen product adapter over the shared ProductAPI base. The constructor hands
 * the base a product name, a service type named by string, an EldaFenConfig and optional file and
 * audit objects. The three database methods open Access files through OleDb: TaxYearDataExists
 * reads intexsys.mdb under Configuration.SourceInstallLocation, while GetLicenceNo and
 * ValidateUserAuthentication read the Licensee table at Configuration.CompanyConfigLocation. Each
 * catches every exception, records its messages to Audit as an error, and returns false or an
 * empty string. Callers therefore cannot tell a failure apart from absent data.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using System;
using System.IO;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
using System.Data.OleDb;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.EldaFen.Config;
using BRAROZO.Payroll.Migration.Products.EldaFen.Services;

namespace BRAROZO.Payroll.Migration.Products.EldaFen
{
    /// <summary>
    /// API implementation for EldaFen.
    /// </summary>
    public class ConcreteProductAPI : ProductAPI, IDisposable
    {
        /// <summary>
        /// ProductAPi override Properties
        /// </summary>
        /// 
        #region Properties

        public override string ProductName => "EldaFen";

        /// <summary>
        /// Credentials are a username and password pair, which ValidateUserAuthentication below
        /// compares with the single Licensee row.
        /// </summary>
        public override AuthenticationMethod AuthMethod => AuthenticationMethod.UsernameAndPassword;

        public override SourceDataLocationType SourceDataLocationType => SourceDataLocationType.DataFileStorage;

        public override bool CanHaveBlankUsername => false;

        public override bool CanHaveBlankPassword => false;

        public override string InvalidSourceLoginMessage => "Invalid username and/or password.";

        public override bool RequiredInstallDirectory => true;

        public override bool SourceCanUpgradetoLive => true;
        #endregion

        /// <summary>
        /// The service type is given as a string literal rather than a type reference, so the
        /// compiler does not check it against the SourceService class. Settings come from an
        /// EldaFenConfig built over EldaFen.config.
        /// </summary>
        public ConcreteProductAPI(string fileName = null, APIAuditUpgrade audit = null) 
            : base("EldaFen", 
                 "BRAROZO.Payroll.Migration.Products.EldaFen.Services.SourceService", 
                  new EldaFenConfig("EldaFen.config"), 
                           fileName, audit) { }  

        #region Implemented APIs

        /// <summary>
        /// Validates the install location of EldaFen.
        /// </summary>
        /// <param name="installLocation">The install location.</param>
        /// <returns></returns>
        public override bool ValidateInstallLocation(string installLocation)
        {
            // Only the presence of Payroll.exe directly inside the folder is tested. Path.Combine
            // throws on a null location, and that exception is not caught here.
            var validator = Path.Combine(installLocation, "Payroll.exe");
            return File.Exists(validator);
        }
        /// <summary>
        /// Check if selected Tax Year Data Exists.
        /// </summary>
        /// <param name="taxyear">The tax year.</param>
        /// <returns></returns>
        public override bool TaxYearDataExists(int taxyear)
        {
            try
            {
                // A missing intexsys.mdb skips the query entirely and leads to the final false.
                var taxDataFile = Path.Combine(Configuration.SourceInstallLocation, "intexsys.mdb");
                if (File.Exists(taxDataFile))
                {
                    using (var db = new OleDbConnection(taxDataFile.AsConnectionString(Configuration.SourceInstallLocation)))
                    {
                        db.Open();
                        // The year is an int and is formatted straight into the SQL. Any count
                        // above zero gives true. If the connection is not open, it is closed and
                        // control falls through to the final false.
                        if (db.ConnectionIsOpen())
                            return Convert.ToInt32(new OleDbCommand(string.Format("SELECT Count(TaxYear) FROM TaxData WHERE TaxYear = {0}", taxyear), db).ExecuteScalar()) > 0;
                        else
                            db.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors such as a locked or unreadable database are logged rather than rethrown,
                // so the caller just sees false.
                Audit.Add(ex.GetAllExceptionMessages(), APIAuditLevel.Error);
            }

            return false;
        }
        /// <summary>
        /// Gets the Licence No.
        /// </summary>
        /// <returns></returns>
        public override string GetLicenceNo()
        {
            // The empty string is the result when the company config database is missing, the
            // connection is not open, or any exception occurs.
            string licenceNo = string.Empty;
            try
            {
                if (File.Exists(Configuration.CompanyConfigLocation))
                {
                    using (var db = new OleDbConnection(Configuration.CompanyConfigLocation.AsConnectionString(Configuration.SourceInstallLocation)))
                    {
                        db.Open();
                        if (db.ConnectionIsOpen())
                        {
                            var objCmd = new OleDbCommand("SELECT LicenceCode FROM Licensee", db);
                            // Takes the first column of the first Licensee row. A null scalar
                            // makes ToString throw, which lands in the catch and leaves the result
                            // empty.
                            licenceNo = objCmd.ExecuteScalar().ToString();
                        }
                        db.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Audit.Add(ex.GetAllExceptionMessages(), APIAuditLevel.Error);
            }
            return licenceNo;
        }
        /// <summary>
        /// Validate user login credentials 
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public override bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "")
        {
            string validatePassword = string.Empty;
            string validateUsername = string.Empty;
            try
            {
                if (File.Exists(Configuration.CompanyConfigLocation))
                {
                    using (var db = new OleDbConnection(Configuration.CompanyConfigLocation.AsConnectionString(Configuration.SourceInstallLocation)))
                    {
                        db.Open();
                        OleDbDataReader reader = null;
                        // If the reader cannot be opened, the method returns false at once, and
                        // the using block still disposes the connection.
                        if (db.OpenReader(ref reader, "SELECT UserLoginName, UserPassword FROM Licensee", false))
                        {
                            if (reader.HasRows)
                            {
                                // Only the first Licensee row is read. With no rows both stored
                                // values stay empty, so only an empty username and password would
                                // then match.
                                reader.Read();
                                validateUsername = reader.Read<string>("UserLoginName");
                                validatePassword = reader.Read<string>("UserPassword");
                            }
                            reader.CloseReader();
                        }
                        else
                            return false;
                        db.Close();
                    }
                    // Both comparisons ignore case under the current culture. The password is
                    // compared first, and a mismatch there skips the username check.
                    return validatePassword.EqualsString(password, StringComparison.CurrentCultureIgnoreCase) && validateUsername.EqualsString(username, StringComparison.CurrentCultureIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                Audit.Add(ex.GetAllExceptionMessages(), APIAuditLevel.Error);
            }
            // Reached when the company config file does not exist or an exception was logged
            // above.
            return false;
        }

        #endregion
    }
}
