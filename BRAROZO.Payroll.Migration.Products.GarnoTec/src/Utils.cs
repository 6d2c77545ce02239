using BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text;

namespace BRAROZO.Payroll.Migration.Products
{
    /// <summary>
    /// GarnoTec's helpers for its settings, logon and SQL text: which databases are on SQL Server,
    /// the literals each dialect takes, and tables loaded whole.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// The logon type the logon setup holds (Logon_Type_ID).
        /// </summary>
        public enum EnmLogonType
        {
            Classic = 1,
            Advanced = 2
        }

        /// <summary>
        /// T2DATA is on SQL Server when the server settings name a .t2s file.
        /// </summary>
        public static bool IsSQLT2Data(Dictionary<string, string> additionalDatabases) =>
            additionalDatabases.TryGetValue("T2S", out var t2s) && !string.IsNullOrEmpty(t2s);

        /// <summary>
        /// P2ADMIN is on SQL Server when the .t2s file names its database.
        /// </summary>
        public static bool IsSQLP2Admin(Dictionary<string, string> additionalDatabases)
        {
            if (!IsSQLT2Data(additionalDatabases) || !File.Exists(additionalDatabases["T2S"]))
                return false;
            var t2s = new T2s();
            return t2s.Open(additionalDatabases["T2S"]) && !string.IsNullOrEmpty(t2s.P2DatabaseName);
        }

        public static string P2LogonSetupScipt() => "SELECT [tblP2LogonSetup].[Logon_Type_ID], [tblP2LogonSetup].[Allow_NT_Logon] FROM [tblP2LogonSetup]";

        public static string StaffLogonTable(int staffId) => $"SELECT [tblStaffLogon].[Flags], [tblStaffLogon].[Password] FROM [tblStaffLogon] WHERE [tblStaffLogon].[StaffID] = {staffId}";

        /// <summary>
        /// The text of a stored Base64 value; null or empty stays as it is.
        /// </summary>
        public static string B64_Decode(string text) => string.IsNullOrEmpty(text) ? text : Encoding.UTF8.GetString(Convert.FromBase64String(text));

        /// <summary>
        /// Splits "server|login|password"; details without '|' are the server alone.
        /// </summary>
        public static void GetSQLServerDetails(string details, ref string serverAddress, ref string userName, ref string password)
        {
            var parts = (details ?? string.Empty).Split('|');
            serverAddress = parts[0];
            if (parts.Length > 2)
            {
                userName = parts[1];
                password = parts[2];
            }
        }

        /// <summary>
        /// SQL Server's bit literal, or Jet's (True is -1).
        /// </summary>
        public static string GetSqlStringForBooleanDataType(this bool value, bool isSQL) => value ? (isSQL ? "1" : "-1") : "0";

        public static string GetSqlStringForStringDataType(string value) => value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";

        public static string GetSqlStringForDateDataType(DateTime value, bool isSQL) =>
            isSQL ? value.ToString("'yyyy-MM-dd'", CultureInfo.InvariantCulture) : value.ToString("'#'MM'/'dd'/'yyyy'#'", CultureInfo.InvariantCulture);

        /// <summary>
        /// The rows of the query, read whole into a table of that name.
        /// </summary>
        public static DataTable LoadDataTable(string dbDataFilePath, string tableName, string dbPath, bool isSQL)
        {
            using (DbConnection connection = isSQL ? (DbConnection)new SqlConnection(dbPath) : new OleDbConnection(dbPath))
            {
                connection.Open();
                using (var command = isSQL ? (DbCommand)new SqlCommand(dbDataFilePath, (SqlConnection)connection) : new OleDbCommand(dbDataFilePath, (OleDbConnection)connection))
                using (var reader = command.ExecuteReader())
                {
                    var table = new DataTable(tableName);
                    table.Load(reader);
                    return table;
                }
            }
        }
    }
}
