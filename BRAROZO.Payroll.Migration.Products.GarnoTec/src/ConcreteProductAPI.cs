/*
 * Authenticates a user against GarnoTec's staff data and decides whether a company datafile may be
 * migrated. ValidateUserAuthentication loads the T2S details when they are configured and reads
 * the logon setup. It then either matches the current Windows account against tblStaff, or looks
 * up the staff row by username and checks the password by Classic or Advanced rules, adding
 * account flags in the Advanced case. Each lookup opens its own connection: SQL Server when T2S
 * data is on SQL, otherwise OLE DB on the company config file. Results go into private fields that
 * later steps read. CompanyNeedsToSkipUpgrade checks the company database and then the admin
 * database, reading _isSQLP2Admin and _t2s, which only authentication sets.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Config;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec
{
    /// <summary>
    /// Source-product adapter for GarnoTec. It authenticates against the staff tables in the T2S
    /// database, or in the company config file when T2S is not on SQL Server. It also decides
    /// whether a company can be upgraded.
    /// </summary>
    public class ConcreteProductAPI : ProductAPI, IDisposable
    {
        #region Class Variables

        /// <summary>
        /// Logon mode read by GetLogonType; it picks the Classic or Advanced password check.
        /// </summary>
        private Utils.EnmLogonType _loginTypeID;
        /// <summary>
        /// When true, the Windows account is matched instead of the username and password, and a
        /// blank password is accepted.
        /// </summary>
        private bool _allowNTLogon;
        /// <summary>
        /// Set only by GetUserDetails when a tblStaff row matches the username.
        /// </summary>
        private bool _validUser;
        /// <summary>
        /// Stored password from tblStaff; for Advanced logons GetsFlags overwrites it with the
        /// value from the staff logon table.
        /// </summary>
        private string _dbPassword;
        private bool _suspended;
        private bool _locked;
        /// <summary>
        /// _locked and _reset come from GetsFlags and are only consulted on the Advanced path.
        /// </summary>
        private bool _reset;
        // ReSharper disable once NotAccessedField.Local
        private string _errorMessage;
        /// <summary>
        /// T2S database details, filled only when Configuration.AdditionalDatabases has a "T2S"
        /// entry; the SQL Server connection strings for staff and admin lookups come from it.
        /// </summary>
        private T2s _t2s;
        /// <summary>
        /// Chooses SqlConnection built from _t2s or OleDbConnection on the company config file for
        /// every staff lookup.
        /// </summary>
        private bool _isSQLT2Data;
        /// <summary>
        /// Chooses whether CompanyNeedsToSkipUpgrade reaches the admin database through _t2s over
        /// SQL Server or through the "P2ADMIN" entry over OLE DB.
        /// </summary>
        private bool _isSQLP2Admin;

        #endregion

        public override string ProductName => "GarnoTec";

        public override AuthenticationMethod AuthMethod => AuthenticationMethod.UsernameAndPassword;

        public override SourceDataLocationType SourceDataLocationType => SourceDataLocationType.DataFileStorage;

        public override bool CanHaveBlankUsername => true;

        public override bool CanHaveBlankPassword => true;

        public override string InvalidSourceLoginMessage => "Invalid username and password, please refer to the GarnoTec " +
                                                            "application to check your account.";

        public override bool RequiredInstallDirectory => true;

        public override bool SourceCanUpgradetoLive => true;

        public override bool IncludeWizardCompanyNameInLoad => false;

        /// <summary>
        /// Passes the base class the product name, the source service type name built from the
        /// namespace, and settings read from GarnoTec.config.
        /// </summary>
        public ConcreteProductAPI(string fileName = null, APIAuditUpgrade audit = null) : base("GarnoTec", "BRAROZO.Payroll.Migration.Products" +
                                                     $".{nameof(GarnoTec)}.Services.SourceService",
                                                     new GarnoTecConfig("GarnoTec.config"), fileName, audit)
        {
            // The company screen hides employee count, ceased trading date and periods finalised,
            // but shows the SQL flag, SQL password and last accessed columns.
            CompanyScreenConfig = new CompanyScreenConfig
            {
                HideEmployeeCount = true,
                HideCeasedTradingDate = true,
                HidePeriodsFinalised = true,
                HideIsSQL = false,
                HideSQLPassword = false,
                HideLastAccessed = false
            };
        }

        public override bool ValidateInstallLocation(string installLocation)
        {
            // An install folder is accepted only if it contains Star.Payroll.GUI.exe.
            return File.Exists(Path.Combine(installLocation, "Star.Payroll.GUI.exe")) == true;
        }

        public override bool TaxYearDataExists(int taxyear)//dummy implementation
        {
            return true;
        }

        public override string GetLicenceNo()
        {
            return string.Empty;
        }

        public override bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "")
        {
            try
            {
                // Per-call results are cleared first so a failed lookup cannot reuse the previous
                // user's password or ID.
                _validUser = false;
                _dbPassword = string.Empty;
                loginUserId = 0;
                _suspended = false;
                Configuration.SourceInstallLocation = directory;

                // Without a T2S entry, _t2s stays unset and the SQL flags keep their earlier
                // values, so lookups use the OLE DB path unless an earlier call set them.
                if (Configuration.AdditionalDatabases.ContainsKey("T2S"))
                {
                    _t2s = new T2s();
                    _t2s.Open(Configuration.AdditionalDatabases["T2S"]);
                    _isSQLT2Data = Utils.IsSQLT2Data(Configuration.AdditionalDatabases);
                    _isSQLP2Admin = Utils.IsSQLP2Admin(Configuration.AdditionalDatabases);
                }

                // Must run before the password test below, because _allowNTLogon comes from the
                // logon setup row.
                GetLogonType();

                // A blank password is rejected unless Windows logon is allowed, even though the
                // product reports that blank passwords are possible.
                if (password.Length == 0 && !_allowNTLogon)
                {
                    return false;
                }

                // With Windows logon allowed, the username and password are ignored and only the
                // current Windows account is checked.
                if (_allowNTLogon)
                {
                    return ValidateNTUser(ref loginUserId);
                }

                // Fills _validUser, _dbPassword, loginUserId and _suspended; when no row matches,
                // _validUser stays false and the method returns false.
                GetUserDetails(username, ref loginUserId);

                if (_validUser)
                {
                    switch (_loginTypeID)
                    {
                        case Utils.EnmLogonType.Classic:
                            return ValidatePassword(password);
                        case Utils.EnmLogonType.Advanced:
                            // Must come before ValidatePasswordAdvanced because it replaces
                            // _dbPassword with the staff logon table's password and sets _locked
                            // and _reset.
                            GetsFlags(loginUserId);
                            // _suspended comes from tblStaff and is checked only for Advanced
                            // logons; the Classic branch does not test it.
                            if (_suspended)
                            {
                                _errorMessage =
                                    $"User account has been suspended, please refer to IPP to reactivate the account.";
                                return false;
                            }

                            if (_locked)
                            {
                                _errorMessage =
                                    $"User account has been locked, please refer to IPP to reactivate the account.";
                                return false;
                            }

                            if (_reset)
                            {
                                _errorMessage =
                                    $"Your password needs to be reset, please refer to IPP to reset your password.";
                                return false;
                            }

                            return ValidatePasswordAdvanced(loginUserId, password);
                    }
                }

                return false;
            }
            catch(Exception ex)
            {
                _errorMessage = ex.GetAllExceptionMessages();
                Audit.Add(ex.GetAllExceptionMessages(), APIAuditLevel.Error);
                return false;
            }
        }

        #region Methods to Validate users based on logon type

        private bool ValidateNTUser(ref int loginUserId)
        {
            string details = string.Empty;
            string domainName = string.Empty;
            string staffRef = string.Empty;

            // Builds "domain/user", for example "CORP/user1"; off Windows NT the machine name
            // takes the place of the domain.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                details += SystemInformation.UserDomainName + "/" + SystemInformation.UserName;
            }
            else
            {
                details += Environment.MachineName + "/" + SystemInformation.UserName;
            }

            // Splits at the first separator, so "CORP/user1" gives domainName "CORP" and staffRef
            // "user1"; with no usable separator both stay empty.
            if (details.Contains("/") && !details.EndsWith("/"))
            {
                domainName = details.Substring(0, details.IndexOf("/"));
                staffRef = details.Substring(details.IndexOf("/") + 1);
            }
            else if (details.Contains("\\") && !details.EndsWith("\\"))
            {
                domainName = details.Substring(0, details.IndexOf("\\"));
                staffRef = details.Substring(details.IndexOf("\\") + 1);
            }

            // GetDomainID returns -1 when no visible domain matches, which fails the domainID > 0
            // test without querying tblStaff.
            int domainID = GetDomainID(domainName);

            if (domainID > 0 && NTUserExists(domainID, staffRef, ref loginUserId))
            {
                return true;
            }

            return false;
        }

        private bool ValidatePassword(string password)
        {
            // Classic logons keep a reversibly encrypted password; it is decrypted and compared
            // with the entered text through EqualsString.
            var decryptPassword = _dbPassword.DecryptPassword(false);
            return password.EqualsString(decryptPassword);
        }

        private bool ValidatePasswordAdvanced(int loginUserId, string password)
        {
            // Advanced logons store an encryption of "<StaffID>_<password>", so for StaffID 42 and
            // password "abc" the stored value must equal StringEncrypt("42_abc").
            var encryptedLoginID = Utils.StringEncrypt(loginUserId + "_" + password);
            return _dbPassword.EqualsString(encryptedLoginID);
        }

        #endregion

        #region Methods to Check for valid user

        private void GetLogonType()
        {
            DbConnection cn;

            if (_isSQLT2Data)
            {
                cn = new SqlConnection(
                    _t2s.DatabaseName.AsConnectionString(true, false, _t2s.PortNumber, _t2s.LoginPassword,
                        _t2s.LoginName, _t2s.ServerName));
            }
            else
            {
                cn = new OleDbConnection(
                    Configuration.CompanyConfigLocation.AsConnectionString(false, false, "", "", "", ""));
            }

            cn.Open();

            if (cn.ConnectionIsOpen())
            {
                DbCommand cmd;
                if (_isSQLT2Data)
                {
                    cmd = new SqlCommand(Utils.P2LogonSetupScipt(), (SqlConnection)cn);
                }
                else
                {
                    cmd = new OleDbCommand(Utils.P2LogonSetupScipt(), (OleDbConnection)cn);
                }
                DbDataReader dr = cmd.ExecuteReader();

                // If the setup query returns several rows the last row's values win; if it returns
                // none, both fields keep their previous values.
                while (dr.Read())
                {
                    // A missing Logon_Type_ID reads as 0 and is cast straight to EnmLogonType.
                    _loginTypeID = (Utils.EnmLogonType)dr.Read<int>("Logon_Type_ID", 0);
                    _allowNTLogon = dr.Read<bool>("Allow_NT_Logon", false);
                }

                dr.Close();
            }

            cn.Close();
        }

        private void GetUserDetails(string username, ref int loginUserId)
        {
            DbConnection cn;

            if (_isSQLT2Data)
            {
                cn = new SqlConnection(
                    _t2s.DatabaseName.AsConnectionString(true, false, _t2s.PortNumber, _t2s.LoginPassword, _t2s.LoginName, _t2s.ServerName));
            }
            else
            {
                cn = new OleDbConnection(Configuration.CompanyConfigLocation.AsConnectionString(false, false, "", "", "", ""));
            }

            cn.Open();

            if (cn.ConnectionIsOpen())
            {
                // SqlClient binds the named @StaffRef placeholder, while OLE DB binds "?" by
                // position, so one parameter serves both providers.
                string cmdStr = "SELECT TOP 1 [Password], [StaffID], [Suspended] FROM tblStaff WHERE StaffRef=" + (_isSQLT2Data ? "@StaffRef" : "?");

                DbCommand cmd;

                if (_isSQLT2Data)
                {
                    cmd = new SqlCommand(cmdStr, (SqlConnection)cn);
                }
                else
                {
                    cmd = new OleDbCommand(cmdStr, (OleDbConnection)cn);
                }

                DbParameter staffRefParameter = cmd.CreateParameter();
                staffRefParameter.ParameterName = "@StaffRef";
                // A null username is sent as an empty string rather than a null parameter value.
                staffRefParameter.Value = username ?? string.Empty;
                cmd.Parameters.Add(staffRefParameter);

                DbDataReader dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    _validUser = true;
                    _dbPassword = dr.Read<string>("Password");
                    // A missing StaffID reads as 0 and a missing Suspended as false.
                    loginUserId = dr.Read<int>("StaffID", 0);
                    _suspended = dr.Read<bool>("Suspended", false);
                }

                dr.Close();
            }

            cn.Close();
        }

        private void GetsFlags(int loginUserId)
        {
            DbConnection cn;

            if (_isSQLT2Data)
            {
                cn = new SqlConnection(_t2s.DatabaseName.AsConnectionString(true, false, _t2s.PortNumber, _t2s.LoginPassword, _t2s.LoginName, _t2s.ServerName));
            }
            else
            {
                cn = new OleDbConnection(Configuration.CompanyConfigLocation.AsConnectionString(false, false, "", "", "", ""));
            }

            string strFlags = string.Empty;

            cn.Open();

            if (cn.ConnectionIsOpen())
            {
                DbCommand cmd;

                if (_isSQLT2Data)
                {
                    // The query text is built by Utils.StaffLogonTable from the staff ID and must
                    // return Flags and Password columns.
                    cmd = new SqlCommand(Utils.StaffLogonTable(loginUserId), (SqlConnection)cn);
                }
                else
                {
                    cmd = new OleDbCommand(Utils.StaffLogonTable(loginUserId), (OleDbConnection)cn);
                }

                DbDataReader dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    strFlags = dr.Read<string>("Flags");
                    _dbPassword = dr.Read<string>("Password");
                }

                dr.Close();
            }

            cn.Close();

            // Flags are stored encrypted per user as "<StaffID>_<n>": n = 0 means neither locked
            // nor reset, 1 locked, 2 reset, 3 both; for StaffID 42, locked alone matches
            // StringEncrypt("42_1").
            if (strFlags == Utils.StringEncrypt(loginUserId + "_0"))
            {
                _locked = false;
                _reset = false;
            }
            else if (strFlags == Utils.StringEncrypt(loginUserId + "_1"))
            {
                _locked = true;
                _reset = false;
            }
            else if (strFlags == Utils.StringEncrypt(loginUserId + "_2"))
            {
                _locked = false;
                _reset = true;
            }
            else if (strFlags == Utils.StringEncrypt(loginUserId + "_3"))
            {
                _locked = true;
                _reset = true;
            }
        }

        #endregion

        #region Methods to Validate NT Users

        private int GetDomainID(string domain)
        {
            // Stays -1 when the connection does not open, and -1 is also the query default, so
            // callers treat anything not above zero as no domain.
            int domainId = -1;
            DbConnection cn;

            if (_isSQLT2Data)
            {
                cn = new SqlConnection(
                    _t2s.DatabaseName.AsConnectionString(true, false, _t2s.PortNumber, _t2s.LoginPassword, _t2s.LoginName, _t2s.ServerName));
            }
            else
            {
                cn = new OleDbConnection(Configuration.CompanyConfigLocation.AsConnectionString(false, false, "", "", "", ""));
            }

            cn.Open();

            if (cn.ConnectionIsOpen())
            {
                // Single quotes are doubled so the name stays inside the SQL literal, for example
                // O'Neil becomes 'O''Neil'; hidden domains (Hide = 1) are excluded.
                string sqlstr = $"SELECT [tblDomain].[DomainID] FROM [tblDomain] WHERE [tblDomain].[DomainName] = '{(domain ?? string.Empty).Replace("'", "''")}' AND [tblDomain].[Hide] = 0";

                domainId = DataExtensions.SelectDBValue<int>(ref cn, sqlstr, _isSQLT2Data, -1);
            }

            cn.Close();

            return domainId;
        }

        private bool NTUserExists(int domainID, string login, ref int loginUserId)
        {
            bool ntUser = false;

            StringBuilder strSql = new StringBuilder();

            strSql.Append("SELECT [tblStaff].[StaffID] ");
            // Suspended staff are excluded, and ordering by StaffID ascending puts the lowest
            // matching ID first.
            strSql.Append(
                $"FROM [tblStaff] WHERE [tblStaff].[DomainID] = {domainID} AND [tblStaff].[WindowsLogin] = '{(login ?? string.Empty).Replace("'", "''")}' AND [tblStaff].[Suspended] = 0 ");
            strSql.Append("ORDER BY [tblStaff].[StaffID] ASC");

            DbConnection cn;

            if (_isSQLT2Data)
            {
                cn = new SqlConnection(
                    _t2s.DatabaseName.AsConnectionString(true, false, _t2s.PortNumber, _t2s.LoginPassword, _t2s.LoginName, _t2s.ServerName));
            }
            else
            {
                cn = new OleDbConnection(Configuration.CompanyConfigLocation.AsConnectionString(false, false, "", "", "", ""));
            }

            cn.Open();

            if (cn.ConnectionIsOpen())
            {
                // The query runs twice: first to decide whether a StaffID above zero exists, then
                // to copy that ID into loginUserId; with no match both give the default 0.
                ntUser = DataExtensions.SelectDBValue<int>(ref cn, strSql.ToString(), _isSQLT2Data, 0) > 0;
                loginUserId = DataExtensions.SelectDBValue<int>(ref cn, strSql.ToString(), _isSQLT2Data, 0);
            }

            cn.Close();
            return ntUser;
        }

        #endregion

        public override bool CompanyNeedsToSkipUpgrade(string companyDatabasePath, out List<string> reasonsSkipped, bool isSQL, bool useIntegratedSecurity, string portNumber, string sqlServerAddressDetails = "")
        {
            DbConnection cn = null;
            DbDataReader dr = null;
            // Stays -1 when the employer details row cannot be read, and is then used as-is in the
            // admin lock query.
            int dataId = -1;

            reasonsSkipped = new List<string>();

            try
            {
                if (isSQL)
                {
                    string userName = string.Empty;
                    string password = string.Empty;
                    string serverAddress = string.Empty;
                    // Splits sqlServerAddressDetails into server address, user name and password
                    // through the ref arguments.
                    Utils.GetSQLServerDetails(sqlServerAddressDetails, ref serverAddress, ref userName,
                        ref password);

                    cn = new SqlConnection(companyDatabasePath.Trim().AsConnectionString(true,
                        useIntegratedSecurity, portNumber, password, userName, serverAddress));
                }
                else
                {
                    cn = new OleDbConnection(companyDatabasePath.Trim().AsConnectionString(false
                        , false, "", "", "", ""));
                }

                cn.Open();

                if (cn.ConnectionIsOpen())
                {
                    // From tax year 2024 the query also selects Allow_Mariners_NI_Letters, so the
                    // Mariners check below only reads that column when it was selected.
                    string sql = EmployerDetailsSQL(Configuration.TaxYear);

                    if (cn.OpenReader(ref dr, sql, isSQL, true))
                    {
                        dataId = dr.Read<int>("DataID");
                        // The datafile's PYear must equal the configured tax year; for example a
                        // 2023 file under TaxYear 2024 gets a skip reason.
                        if (dr.Read<int>("PYear") != Configuration.TaxYear)
                        {
                            reasonsSkipped.Add($"Cannot migrate this company as the tax year does not equal {Configuration.TaxYear}.");
                        }

                        if (Configuration.TaxYear >= 2024 && dr.Read<bool>("Allow_Mariners_NI_Letters", false))
                        {
                            reasonsSkipped.Add($"Cannot migrate this company as Mariners has been enabled.");
                        }
                    }

                    // The boolean literal is produced per engine by
                    // GetSqlStringForBooleanDataType; only runs with RunTypeID 0 that are not
                    // closed are selected.
                    sql = "SELECT [PayrollRuns].[IsRun_Closed] FROM [PayrollRuns] WHERE [PayrollRuns].[IsRun_Closed] = " + Utils.GetSqlStringForBooleanDataType(false, isSQL) + " AND [PayrollRuns].[RunTypeID] = 0";

                    // Reasons are added independently, so one datafile can collect several.
                    if (cn.OpenReader(ref dr, sql, isSQL, true))
                    {
                        reasonsSkipped.Add($"Cannot migrate this company as there are open runs.");
                    }

                    sql = "SELECT [YearEnds].[IsOpen] FROM [YearEnds] WHERE [YearEnds].[IsOpen] = " + Utils.GetSqlStringForBooleanDataType(true, isSQL);

                    if (cn.OpenReader(ref dr, sql, isSQL, true))
                    {
                        reasonsSkipped.Add($"Cannot migrate this company as the previous tax year is still open.");
                    }
                }

                // The company connection is closed before the variable is reused for the admin
                // database; the finally block then handles whichever connection cn holds last.
                cn.Close();

                // _isSQLP2Admin and _t2s are set only during authentication, so this branch
                // depends on ValidateUserAuthentication having run with a T2S entry.
                if(_isSQLP2Admin)
                {
                    cn = new SqlConnection(_t2s.P2DatabaseName.AsConnectionString(true, false, _t2s.PortNumber, _t2s.LoginPassword, _t2s.LoginName, _t2s.ServerName));
                }
                else
                {
                    cn = new OleDbConnection(Configuration.AdditionalDatabases["P2ADMIN"].Trim().AsConnectionString(false, false, "", "", "", ""));
                }

                cn.Open();

                if (cn.ConnectionIsOpen())
                {
                    // A row in tblMCPLock for this DataID produces the datafile-in-use reason.
                    string sql = $"SELECT TOP 1 [tblMCPLock].[DataID] FROM [tblMCPLock] WHERE [tblMCPLock].[DataID] = {dataId}";

                    if (cn.OpenReader(ref dr, sql, _isSQLP2Admin, true))
                    {
                        reasonsSkipped.Add($"Cannot migrate this company as the datafile is currently opened by someone else.");
                    }
                }

                cn.Close();

            }
            catch
            {
                reasonsSkipped.Add("Cannot migrate as validation checks failed.");
                return true;
            }
            finally
            {
                // Runs on both success and failure, so the reader and the most recent connection
                // are closed even after an exception.
                if (dr != null)
                {
                    dr.CloseReader();
                }

                if (cn != null)
                {
                    cn.CloseConnection();
                }
            }

            // The company is skipped when at least one reason was collected.
            return reasonsSkipped.Count > 0;
        }

        #region Check Criteria For Skipping

        private string EmployerDetailsSQL(int taxYear)
        {
            // For taxYear 2024 this yields "SELECT TOP 1 [Employer Details].[PYear], [Employer
            // Details].[DataID],[Employer Details].[Allow_Mariners_NI_Letters] FROM [Employer
            // Details]"; earlier years omit the last column.
            return $"SELECT TOP 1 [Employer Details].[PYear], [Employer Details].[DataID]{AddtionalFieldsByYear(taxYear)} FROM [Employer Details]";
        }

        /// <summary>
        /// Returns an empty string before 2024, so the SELECT list ends at DataID.
        /// </summary>
        private string AddtionalFieldsByYear(int taxYear)
        {
            string addtionalFields = "";

            if (taxYear >= 2024)
            {
                addtionalFields += AdditionalFieldsFor2024();
            }

            return addtionalFields;
        }

        private string AdditionalFieldsFor2024()
        {
            // The leading comma lets the result be appended directly after [DataID].
            return ",[Employer Details].[Allow_Mariners_NI_Letters]";
        }

        #endregion
    }
}
