/*
 * Builds the list of payroll companies that the logged-in staff member may merge, reading a
 * central configuration database, and later reads payee rows for a chosen company. That database
 * is either SQL Server, described by a T2S file, or an OLE DB connection built from
 * CompanyConfigLocation, and _isSQLT2Data records which one. GetCompanies opens _t2s when needed
 * and caches privilege tables through LoadPrivileges. It then reads SQL server rows into a list
 * and walks the file-address rows, keeping only those StaffMemberAllowedToMergeCompany accepts.
 * GetPayees and LoadPrivileges reuse _t2s and the backend flag, so GetCompanies must run first for
 * the SQL backend.
 */
namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    using IPPModels;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using CommonAPI.ProductAPI;
    using Extensions;

    /// <summary>
    /// Source Service Class
    /// </summary>
    public partial class SourceService
    {
        #region Methods

        /// <summary>
        /// Get the Companies
        /// </summary>
        /// <param name="commonProduct"></param>
        /// <returns></returns>
        public bool GetCompanies(CommonAPI.Payroll.CommonProduct commonProduct)
        {
            // The file that must exist depends on the backend. When it is missing the method
            // returns false before any field is set or connection opened.
            if (Utils.IsSQLT2Data(_configuration.AdditionalDatabases))
            {
                if (!File.Exists(_configuration.AdditionalDatabases["T2S"]))
                {
                    return false;
                }
            }
            else
            {
                if (!File.Exists(_configuration.CompanyConfigLocation))
                {
                    return false;
                }
            }

            // Both flags are set before LoadPrivileges runs, because LoadPrivileges picks its
            // connection string from _isSQLT2Data.
            _isSQLT2Data = Utils.IsSQLT2Data(_configuration.AdditionalDatabases);
            _isSQLP2Admin = Utils.IsSQLP2Admin(_configuration.AdditionalDatabases);

            DbConnection connection;

            if (_isSQLT2Data)
            {
                // _t2s is kept in a field, not a local, because LoadPrivileges and GetPayees read
                // its database name, server, port and login again later.
                _t2s = new T2s();
                _t2s.Open(_configuration.AdditionalDatabases["T2S"]);
                connection = new SqlConnection(_t2s.DatabaseName.AsConnectionString(
                    isSQL: true,
                    useIntegratedSecurity: false,
                    portNumber: _t2s.PortNumber,
                    password: _t2s.LoginPassword,
                    username: _t2s.LoginName,
                    serverName: _t2s.ServerName));
            }
            else
            {
                connection =
                    new OleDbConnection(_configuration.CompanyConfigLocation
                        .AsConnectionString(false, false));
            }

            // The privilege tables must be loaded before the read loop, since
            // StaffMemberAllowedToMergeCompany queries them for every row. LoadPrivileges uses
            // Utils.LoadDataTable with its own connection strings, so it does not depend on this
            // connection being open.
            LoadPrivileges(staffId: commonProduct.LoginUserId);
            connection.Open();

            // When ConnectionIsOpen reports false, no company is read and _withholdTaxRefund is
            // left unchanged, yet the method still returns true.
            if (connection.ConnectionIsOpen())
            {
                const string sqlPaySQLServer = @"SELECT [tblPaySQLServer].[ServerID], [tblPaySQLServer].[ServerName], [tblPaySQLServer].[PortNumber], [tblPaySQLServer].[LoginName], [tblPaySQLServer].[LoginPassword],
                                [tblPaySQLServer].[UseIntegratedSecurity] FROM [tblPaySQLServer]";
                // The boolean literals come from Utils.GetSqlStringForBooleanDataType with the
                // backend flag, so one filter text serves both providers. Only rows with
                // DeleteFile false and P2File true are kept.
                string sql = @"SELECT DataID, p.ClientID, DataAddress, [Password], LastAccessed, ServerId, ClientRef, SearchName, LoginName, LoginPassword, UseIntegratedSecurity FROM tblPayFileAddress AS p INNER JOIN tblClient AS c ON p.ClientID = c.ClientID
                            WHERE DeleteFile = " + Utils.GetSqlStringForBooleanDataType(false, _isSQLT2Data) + " AND P2File = " + Utils.GetSqlStringForBooleanDataType(true, _isSQLT2Data);

                DbCommand command;
                DbCommand commandPaySQLServer;

                // The casts rely on the connection created above having the concrete type chosen
                // by the same flag.
                if (_isSQLT2Data)
                {
                    command = new SqlCommand(sql, (SqlConnection)connection);
                    commandPaySQLServer = new SqlCommand(sqlPaySQLServer, (SqlConnection)connection);
                }
                else
                {
                    command = new OleDbCommand(sql, (OleDbConnection) connection);
                    commandPaySQLServer = new OleDbCommand(sqlPaySQLServer, (OleDbConnection) connection);
                }


                DbDataReader dbReaderPayFileAddress = command.ExecuteReader();
                DbDataReader dbReaderPaySQLServer = commandPaySQLServer.ExecuteReader();

                // All server rows are loaded into memory before the file-address loop, so each
                // company's ServerId can be matched with a list lookup.
                List<PaySQLServer> paySQLServers = LoadSQLServerDetails(dbReaderPaySQLServer: dbReaderPaySQLServer);
                while (dbReaderPayFileAddress.Read())
                {
                    // DataID is the key for both the privilege check and the company entry. Rows
                    // the staff member may not merge are skipped before any company object is
                    // touched.
                    int id = dbReaderPayFileAddress.Read(name: "DataID", defaultValue: default(int));
                    if (!StaffMemberAllowedToMergeCompany(staffId: commonProduct.LoginUserId, dataId: id))
                    {
                        continue;
                    }

                    CommonAPI.Payroll.CommonCompany currentCompany = commonProduct.Companies.Item(id, true, true);

                    currentCompany.ClientRef =
                        dbReaderPayFileAddress.Read<string>(name: "ClientRef", defaultValue: null);
                    currentCompany.Name =
                        dbReaderPayFileAddress.Read<string>(name: "SearchName",
                            defaultValue: null);
                    // Every company accepted here starts with zero employees and with every
                    // calculated period counted as finalised.
                    currentCompany.EmployeeCount = 0;
                    currentCompany.AllCalculatedPeriodsFinalised = true;
                    currentCompany.FileLocation =
                        dbReaderPayFileAddress.Read<string>(name: "DataAddress",
                            defaultValue: null);
                    // A missing or zero ServerId reads as the default 0 and marks a file-based
                    // company. Any other value marks a SQL company linked to a tblPaySQLServer
                    // row.
                    currentCompany.IsSQL = dbReaderPayFileAddress.Read(name: "ServerId",
                        defaultValue: default(int)) != 0; //tblPaySQLServer.serverid

                    if (currentCompany.IsSQL)
                    {
                        int serverId = dbReaderPayFileAddress.Read(name: "ServerId",
                            defaultValue: default(int));
                        // FirstOrDefault yields null when no server row carries this ServerId, and
                        // that case selects the fallback branch below.
                        PaySQLServer paySqlServer = paySQLServers.Where(p => p.ServerId == serverId).FirstOrDefault();
                        if (paySqlServer != null)
                        {
                            LoadCompanySQLServerSettings(commonCompany: currentCompany,
                                dbReaderPayFileAddress: dbReaderPayFileAddress, paySQLServer: paySqlServer);
                        }
                        else
                        {
                            // With no matching server row, the raw DataAddress is stored as the
                            // address details, and the port and integrated-security settings are
                            // left unchanged.
                            currentCompany.SQLServerAddressDetails =
                                dbReaderPayFileAddress.Read<string>(name: "DataAddress",
                                    defaultValue: null); //-- SQL only!
                        }
                    }
                }

                // The tax refund setting is read only on the open-connection path, after every
                // company has been loaded.
                _withholdTaxRefund = WithholdTaxRefund();
            }

            connection.Close();
            return true;
        }

        /// <summary>
        /// Reads Limit1 from the first LicenceDetails row for ProductID 2. It always queries with
        /// isSQL false, whatever the backend, and the stored value goes through
        /// DecryptCompaniesAllowed before being returned.
        /// </summary>
        private int GetMaxCompanies(DbConnection centralDbConnection)
        {
            return
                DataExtensions.SelectDBValue<int>(ref centralDbConnection,
                    selectSql: "SELECT TOP 1 Limit1 FROM LicenceDetails WHERE ProductID=2",
                    isSQL: false).DecryptCompaniesAllowed();
        }

        /// <summary>
        /// Drains the reader into a new list, one PaySQLServer per row. Through the Read defaults,
        /// missing columns become null strings, a zero ServerId and false for integrated security.
        /// An empty reader gives an empty list.
        /// </summary>
        private List<PaySQLServer> LoadSQLServerDetails(DbDataReader dbReaderPaySQLServer)
        {
            List<PaySQLServer> paySqlServers = new List<PaySQLServer>();
            while (dbReaderPaySQLServer.Read())
            {
                PaySQLServer paySqlServer = new PaySQLServer
                {
                    ServerName = dbReaderPaySQLServer.Read<string>(name: "ServerName",
                        defaultValue: null),
                    LoginName =
                        dbReaderPaySQLServer.Read<string>(name: "LoginName",
                            defaultValue: null),
                    LoginPassword =
                        dbReaderPaySQLServer.Read<string>(name: "LoginPassword", defaultValue: null),
                    ServerId = dbReaderPaySQLServer.Read(name: "ServerId",
                        defaultValue: default(int)),
                    PortNumber = dbReaderPaySQLServer.Read<string>(name: "PortNumber",
                        defaultValue: null),
                    UseIntegratedSecurity = dbReaderPaySQLServer.Read(
                        name: "UseIntegratedSecurity",
                        defaultValue: default(bool))
                };

                paySqlServers.Add(paySqlServer);
            }

            return paySqlServers;
        }

        /// <summary>
        /// Builds SQLServerAddressDetails as "server|login|password". Company-level credentials
        /// take priority over server-level ones. For example, server name S1 with company LoginName
        /// u and LoginPassword p gives "S1|u|p". If either company value is null, the server row's
        /// login and password are used together with its integrated-security flag.
        /// </summary>
        private void LoadCompanySQLServerSettings(CommonAPI.Payroll.CommonCompany commonCompany,
            DbDataReader dbReaderPayFileAddress, PaySQLServer paySQLServer)
        {
            string loginName =
                dbReaderPayFileAddress.Read<string>(name: "LoginName", defaultValue: null);
            string loginPassword =
                dbReaderPayFileAddress.Read<string>(name: "LoginPassword", defaultValue: null);

            // The port is copied only when it is neither null nor empty. Otherwise the company's
            // existing PortNumber is kept.
            if (paySQLServer.PortNumber != string.Empty && paySQLServer.PortNumber != null)
            {
                commonCompany.PortNumber = paySQLServer.PortNumber;
            }

            // Both values must be non-null for the company-level pair to be used. Empty strings
            // still count as present.
            if (loginName != null && loginPassword != null)
            {
                commonCompany.SQLServerAddressDetails = paySQLServer.ServerName + "|" + loginName + "|" + loginPassword;
                commonCompany.UseIntegratedSecurity =
                    dbReaderPayFileAddress.Read(name: "UseIntegratedSecurity",
                        defaultValue: default(bool));
            }
            else
            {
                commonCompany.SQLServerAddressDetails = paySQLServer.ServerName + "|" +
                                                         paySQLServer.LoginName + "|" +
                                                         paySQLServer.LoginPassword;
                commonCompany.UseIntegratedSecurity = paySQLServer.UseIntegratedSecurity;
            }
        }

        /// <summary>
        /// Looks for config.xml in the source install folder. If the file is absent, or the
        /// PAYE-MASTER element is not found, the result is false.
        /// </summary>
        private bool WithholdTaxRefund()
        {
            bool taxRefund = false;
            string configFile = _configuration.SourceInstallLocation + "\\config.xml";
            if (!File.Exists(configFile))
            {
                return false;
            }

            XmlDocument xDoc = new XmlDocument();
            // With no resolver, DTDs and external entities named in the file are not fetched while
            // it loads.
            xDoc.XmlResolver = null;
            xDoc.Load(configFile);
            // The // steps match PAYE-MASTER at any depth under appSettings, and appSettings at
            // any depth under Configuration. Element names are matched case-sensitively.
            XmlElement configuration =
                xDoc.DocumentElement.SelectSingleNode(xpath: "//Configuration//appSettings//PAYE-MASTER") as
                    XmlElement;
            if (configuration != null)
            {
                // bool.TryParse accepts only "true" or "false" in any letter case. An absent
                // attribute comes back as an empty string, which leaves the setting false.
                bool.TryParse(configuration.GetAttribute(name: "HOLDTAXREFUND"), out taxRefund);
            }

            return taxRefund;
        }

        /// <summary>
        /// Runs the query through the _connection field and, when the reader opens, passes the
        /// first row to populateFunction once. The method returns true on every path that
        /// completes, whether or not a row was read.
        /// </summary>
        private bool PopulateItem<T>(T commonData, string sql, bool isSQL,
            Func<T, DbDataReader, bool> populateFunction)
        {
            DbDataReader dbReader = null;
            // The reader is handed over on its first row, so populateFunction reads that row's
            // columns. Its return value is ignored.
            if (_connection.OpenReader(dataReader: ref dbReader, sql: sql, isSQL: isSQL, readFirstRow: true))
            {
                populateFunction(arg1: commonData, arg2: dbReader);
            }

            dbReader.Close();
            return true;
        }

        /// <summary>
        /// Calls populateFunction once for each row the reader returns, so zero rows means no
        /// calls. The return values of populateFunction are ignored, and the method returns true on
        /// every path that completes.
        /// </summary>
        private bool PopulateItems<T>(T commonData, string sql, bool isSQL,
            Func<T, DbDataReader, bool> populateFunction)
        {
            DbDataReader dbReader = null;
            if (_connection.OpenReader(dataReader: ref dbReader, sql: sql, isSQL: isSQL, readFirstRow: false))
            {
                while (dbReader.Read())
                {
                    populateFunction(arg1: commonData, arg2: dbReader);
                }
            }

            dbReader.Close();
            return true;
        }

        /// <summary>
        /// Caches three privilege tables per instance: each loads only while its field is null, so
        /// a second call reuses them. The staff-role table is reloaded on every call because it is
        /// filtered by staffId. On the SQL backend every load reads _t2s, so GetCompanies must set
        /// it first.
        /// </summary>
        private void LoadPrivileges(int staffId)
        {
            string sql = string.Empty;
            if (_p2PrivilegeGroupPayroll == null)
            {
                // The SQL text goes in the argument named dbDataFilePath, and the connection
                // string goes in dbPath.
                sql = @"SELECT [P2PrivilegeGroupPayroll].[PayrollDataID], [P2PrivilegeGroupPayroll].[PrivilegeGroupID] FROM [P2PrivilegeGroupPayroll]";
                if (_isSQLT2Data)
                {
                    _p2PrivilegeGroupPayroll = Utils.LoadDataTable(dbDataFilePath: sql,
                        tableName: "P2PrivilegeGroupPayroll",
                        dbPath: _t2s.DatabaseName.AsConnectionString(
                            isSQL: true,
                            useIntegratedSecurity: false,
                            portNumber: _t2s.PortNumber,
                            password: _t2s.LoginPassword,
                            username: _t2s.LoginName,
                            serverName: _t2s.ServerName), true);
                }
                else
                {
                    _p2PrivilegeGroupPayroll = Utils.LoadDataTable(dbDataFilePath: sql,
                        tableName: "P2PrivilegeGroupPayroll",
                        dbPath: _configuration.CompanyConfigLocation
                            .AsConnectionString(false, false), false);
                }
            }

            if (_p2PrivilegeGroup == null)
            {
                sql = @"SELECT [P2PrivilegeGroup].[PrivilegeGroupID], [P2PrivilegeGroup].[IsDefaultGroup] FROM [P2PrivilegeGroup]";
                if (_isSQLT2Data)
                {
                    _p2PrivilegeGroup = Utils.LoadDataTable(dbDataFilePath: sql,
                        tableName: "P2PrivilegeGroup",
                        dbPath: _t2s.DatabaseName.AsConnectionString(
                            isSQL: true,
                            useIntegratedSecurity: false,
                            portNumber: _t2s.PortNumber,
                            password: _t2s.LoginPassword,
                            username: _t2s.LoginName,
                            serverName: _t2s.ServerName), true);
                }
                else
                {
                    _p2PrivilegeGroup = Utils.LoadDataTable(dbDataFilePath: sql,
                        tableName: "P2PrivilegeGroup",
                        dbPath: _configuration.CompanyConfigLocation
                            .AsConnectionString(false, false), false);
                }
            }

            if (_p2PrivilegeRole == null)
            {
                sql = @"SELECT [P2PrivilegeRole].[PrivilegeGroupID], [P2PrivilegeRole].[PrivilegeRoleID] FROM [P2PrivilegeRole]";
                if (_isSQLT2Data)
                {
                    _p2PrivilegeRole = Utils.LoadDataTable(dbDataFilePath: sql,
                        tableName: "P2PrivilegeRole",
                        dbPath: _t2s.DatabaseName.AsConnectionString(
                            isSQL: true,
                            useIntegratedSecurity: false,
                            portNumber: _t2s.PortNumber,
                            password: _t2s.LoginPassword,
                            username: _t2s.LoginName,
                            serverName: _t2s.ServerName), true);
                }
                else
                {
                    _p2PrivilegeRole = Utils.LoadDataTable(dbDataFilePath: sql,
                        tableName: "P2PrivilegeRole",
                        dbPath: _configuration.CompanyConfigLocation
                            .AsConnectionString(false, false), false);
                }
            }

            // staffId is an int, so the interpolated filter holds only digits. The result holds
            // just this staff member's role rows.
            sql = $"SELECT [P2PrivilegeRoleStaff].[StaffID], [P2PrivilegeRoleStaff].[PrivilegeRoleID] FROM [P2PrivilegeRoleStaff] WHERE [P2PrivilegeRoleStaff].[StaffID] = {staffId}";
            if (_isSQLT2Data)
            {
                _p2PrivilegeRoleStaff = Utils.LoadDataTable(dbDataFilePath: sql, tableName: "P2PrivilegeRoleStaff",
                    dbPath: _t2s.DatabaseName.AsConnectionString(
                        isSQL: true,
                        useIntegratedSecurity: false,
                        portNumber: _t2s.PortNumber,
                        password: _t2s.LoginPassword,
                        username: _t2s.LoginName,
                        serverName: _t2s.ServerName), true);
            }
            else
            {
                _p2PrivilegeRoleStaff = Utils.LoadDataTable(dbDataFilePath: sql, tableName: "P2PrivilegeRoleStaff",
                    dbPath: _configuration.CompanyConfigLocation
                        .AsConnectionString(false, false), false);
            }
        }

        /// <summary>
        /// Applies two rules. If no privilege group is linked to dataId in P2PrivilegeGroupPayroll,
        /// the staff member is allowed when any of their roles belongs to a default group.
        /// Otherwise they are allowed only when one of their roles belongs to a non-default group
        /// linked to dataId. For example, if company 7 is linked only to non-default group 3 and
        /// staff 5 holds role 10 in group 3, the result is true. A staff member whose roles sit
        /// only in default groups gets false for company 7.
        /// </summary>
        private bool StaffMemberAllowedToMergeCompany(int staffId, int dataId)
        {
            //group exists for company
            bool groupExists =
                _p2PrivilegeGroupPayroll
                    .AsEnumerable()
                        .Where(P2PrivilegeGroupPayroll => P2PrivilegeGroupPayroll.Field<int>("PayrollDataID") == dataId)
                            .Select(P2PrivilegeGroupPayroll => new { PayrollDataID = P2PrivilegeGroupPayroll.Field<int>("PayrollDataID") }).Count() > 0;

            // No group is linked to this company, so any default-group membership through role,
            // then group, then staff grants access.
            if (!groupExists)
            {
                return _p2PrivilegeGroup.AsEnumerable()
                    .Join
                    (
                        _p2PrivilegeRole.AsEnumerable(),
                        P2PrivilegeGroup => P2PrivilegeGroup.Field<int>("PrivilegeGroupID"),
                        P2PrivilegeRole => P2PrivilegeRole.Field<int>("PrivilegeGroupID"),
                        (P2PrivilegeGroup, P2PrivilegeRole) => new { P2PrivilegeGroup, P2PrivilegeRole }
                    ).Join
                    (
                        _p2PrivilegeRoleStaff.AsEnumerable(),
                        groupRole => groupRole.P2PrivilegeRole.Field<int>("PrivilegeRoleID"),
                        P2PrivilegeRoleStaff => P2PrivilegeRoleStaff.Field<int>("PrivilegeRoleID"),
                        (groupRole, P2PrivilegeRoleStaff) => new { GroupRole = groupRole, P2PrivilegeRoleStaff }
                    ).Where(groupRoleStaff => groupRoleStaff.GroupRole.P2PrivilegeGroup.Field<bool>("IsDefaultGroup") &&
                                 groupRoleStaff.P2PrivilegeRoleStaff.Field<int>("StaffID") == staffId)
                    .Select(groupRoleStaff => new
                    {
                        staffID = groupRoleStaff.P2PrivilegeRoleStaff.Field<int>("StaffID")
                    })
                    .Count() > 0;
            }

            // The extra join on PrivilegeGroupID ties each group to its company links, so only
            // non-default groups linked to this dataId count.
            return _p2PrivilegeGroup.AsEnumerable()
                .Join
                (
                    _p2PrivilegeRole.AsEnumerable(),
                    P2PrivilegeGroup => P2PrivilegeGroup.Field<int>("PrivilegeGroupID"),
                    P2PrivilegeRole => P2PrivilegeRole.Field<int>("PrivilegeGroupID"),
                    (P2PrivilegeGroup, P2PrivilegeRole) => new { P2PrivilegeGroup, P2PrivilegeRole }
                ).Join
                (
                    _p2PrivilegeRoleStaff.AsEnumerable(),
                    groupRole => groupRole.P2PrivilegeRole.Field<int>("PrivilegeRoleID"),
                    P2PrivilegeRoleStaff => P2PrivilegeRoleStaff.Field<int>("PrivilegeRoleID"),
                    (groupRole, P2PrivilegeRoleStaff) => new { GroupRole = groupRole, P2PrivilegeRoleStaff }
                ).Join
                (
                    _p2PrivilegeGroupPayroll.AsEnumerable(),
                    groupRoleStaff => groupRoleStaff.GroupRole.P2PrivilegeGroup.Field<int>("PrivilegeGroupID"),
                    P2PrivilegeGroupPayroll => P2PrivilegeGroupPayroll.Field<int>("PrivilegeGroupID"),
                    (groupRoleStaff, P2PrivilegeGroupPayroll) => new { GroupRoleStaff = groupRoleStaff, P2PrivilegeGroupPayroll }
                ).Where(row => row.GroupRoleStaff.GroupRole.P2PrivilegeGroup.Field<bool>("IsDefaultGroup") == false &&
                             row.GroupRoleStaff.P2PrivilegeRoleStaff.Field<int>("StaffID") == staffId &&
                             row.P2PrivilegeGroupPayroll.Field<int>("PayrollDataID") == dataId)
                .Select(row => new { staffID = row.GroupRoleStaff.P2PrivilegeRoleStaff.Field<int>("StaffID") })
                .Count() > 0;
        }

        /// <summary>
        /// Get the Payees
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetPayees(CommonAPI.Payroll.CommonCompany commonCompany)
        {
            // Any exception is swallowed and the method returns false. The finally block closes
            // the reader and connection fields in every case.
            try
            {
                // Clearing the fields first means the finally block closes only what this call
                // opens, never a connection left from an earlier call.
                _t2dataDBConnection = null;
                _t2dataDBReader = null;
                string sourceDatabase = string.Empty;
                string  userName = string.Empty;
                string  userPassword = string.Empty;
                string  serverName = string.Empty;
                string  port = string.Empty;

                bool isSQLT2Data = Utils.IsSQLT2Data(_configuration.AdditionalDatabases);

                // The SQL branch takes its credentials from _t2s, set by GetCompanies. The file
                // branch passes CompanyConfigLocation with empty user, password, server and port.
                if (isSQLT2Data)
                {
                    sourceDatabase = _t2s.DatabaseName;
                    userName = _t2s.LoginName;
                    userPassword = _t2s.LoginPassword;
                    serverName = _t2s.ServerName;
                    port = _t2s.PortNumber;
                }
                else
                {
                    sourceDatabase = _configuration.CompanyConfigLocation;
                }

                // With throwException false, a failed open returns false here. The method then
                // falls through to return false.
                if (OpenConnection(
                    connection: ref _t2dataDBConnection,
                    source: sourceDatabase,
                    isSQL: isSQLT2Data,
                    userName: userName,
                    userPassword: userPassword,
                    serverName: serverName,
                    Port: port,
                    throwException: false))
                {
                    const string sql = @"SELECT [EeAEOs].[AEOID], 
                    [EeAEOs].[EeID], 
                    [EeAEOs].[Reference],
                    [EeAEOs].[PayMethod],
                    [EeAEOs].[BldgSocRef],
                    [EeAEOs].[BankAcName],
                    [EeAEOs].[BankCode],
                    [EeAEOs].[BankAcNo]
                    FROM [EeAEOs]";
                    // Rows are read through the _connection field using the company's IsSQL flag,
                    // and PopulatePayees is called once per EeAEOs row. The result is
                    // PopulateItems' return value, which is true whenever it completes.
                    return PopulateItems(
                        commonData: commonCompany,
                        sql: sql,
                        isSQL: commonCompany.IsSQL,
                        populateFunction: PopulatePayees);
                }
            }
            catch
            {
            }
            finally
            {
                // The null-conditional calls cover the case where the open failed or an exception
                // came before anything was assigned.
                _t2dataDBReader?.CloseReader();
                _t2dataDBConnection?.CloseConnection();
            }
            // Reached only after a failed open or a swallowed exception.
            return false;
        }
        #endregion
    }
}
