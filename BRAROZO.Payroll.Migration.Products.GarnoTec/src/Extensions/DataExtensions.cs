/*
 * Opens SQL Server or Access (OLE DB) connections and reads values from them for the migration,
 * turning database nulls and failures into caller-supplied defaults. AsConnectionString builds the
 * connection text, and the caller opens the connection. OpenReader and SelectObject then run a
 * query on it, with the isSQL flag choosing between SqlCommand and OleDbCommand. Read, ReadDBValue
 * and SelectDBValue convert the raw values with Convert.ChangeType. CloseReader and
 * CloseConnection tear down afterwards and swallow any exception from Close or Dispose.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions
{
    public static class DataExtensions
    {
        /// <summary>
        /// Cut-off for date values. ReadDBValue treats any DateTime earlier than this as having no
        /// value and returns the default instead.
        /// </summary>
        private static readonly DateTime _accessMinDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// For SQL Server, path is the database name and the server comes from serverName. For
        /// example serverName "SRV", port "1433" and path "Payroll" give "data
        /// source=SRV,1433;initial catalog=Payroll;..." followed by either integrated security or
        /// user id and password. Otherwise path is the Access file handed to the Jet 4.0 OLE DB
        /// provider.
        /// </summary>
        public static string AsConnectionString(this string path, bool isSQL, bool useIntegratedSecurity, string portNumber = "",
            string password = "", string username = "",  string serverName = "")
        {
            if (isSQL) // SQL
            {
                string serverSQL = "data source="+serverName;

                // An empty or null port leaves just the server name, so the client's default port
                // is used.
                if (portNumber != string.Empty && portNumber != null)
                    serverSQL += "," + portNumber;

                serverSQL += ";initial catalog=" + path + ";persist security info=True;MultipleActiveResultSets=True;encrypt=false;";

                if (useIntegratedSecurity)
                    serverSQL += "Integrated Security=SSPI;";
                else
                    serverSQL += ("user id=" + username + ";password=" + password + ";");

                return serverSQL;

            }

            else // Access
            {
                return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";";
            }
        }


        /// <summary>
        /// Treats a plain null and DBNull.Value alike, since ADO.NET reports missing column values
        /// as DBNull.
        /// </summary>
        public static bool IsDBNull(this object value)
        {
            return value == null || value == DBNull.Value;
        }

        /// <summary>
        /// Closes the connection if it is not already closed, then disposes it. Any exception from
        /// either step is swallowed so that cleanup never throws. Setting the parameter to null
        /// only clears the local copy, not the caller's variable.
        /// </summary>
        public static bool CloseConnection(this DbConnection connection)
        {
            try
            {
                if (connection != null)
                {
                    if (!(connection.State == ConnectionState.Closed))
                        connection.Close();
                    connection.Dispose();
                }
            }
            catch { }
            finally
            {
                connection = null;
            }
            return connection == null;
        }

        /// <summary>
        /// Runs a query on an already open connection and hands the live reader back through
        /// dataReader. The caller must release it with CloseReader. Returns false without touching
        /// dataReader when the connection is not open. The connection must be a SqlConnection when
        /// isSQL is true and an OleDbConnection otherwise. Errors from running the query are
        /// rethrown.
        /// </summary>
        public static bool OpenReader(this DbConnection connection, ref DbDataReader dataReader, string sql,
            bool isSQL, bool readFirstRow = false)
        {
            if (connection.ConnectionIsOpen())
            {
                DbCommand command = null;
                try
                {
                    if (isSQL)
                    {
                        command = new SqlCommand(sql, (SqlConnection)(object)connection);
                    }
                    else // OleDbConnection
                    {
                        command = new OleDbCommand(sql, (OleDbConnection)(object)connection);
                    }
                    dataReader = command.ExecuteReader();
                    command.Dispose();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    command.Dispose();
                }
                if (dataReader == null)
                    return false;
                else
                {
                    // With readFirstRow the reader is moved onto the first row, so the caller can
                    // read fields straight away without calling Read first.
                    if (readFirstRow && dataReader.HasRows)
                        dataReader.Read();
                    return dataReader.HasRows;
                }
            }
            return false;
        }

        /// <summary>
        /// Closes an open reader and swallows any exception. Nulling the parameter affects only
        /// this method's copy.
        /// </summary>
        public static bool CloseReader(this DbDataReader dataReader)
        {
            try
            {
                if ((dataReader != null) && (!dataReader.IsClosed))
                    dataReader.Close();
            }
            catch { }
            finally
            {
                dataReader = null;
            }
            return (dataReader == null);
        }


        public static bool ConnectionIsOpen(this DbConnection connection)
        {
            if (connection == null) return false;
            return (connection.State == ConnectionState.Open);
        }

        /// <summary>
        /// Looks up the column by name. An unknown column name makes the indexer throw, and the
        /// catch turns that into defaultValue, as ReadDBValue does for null and for values that
        /// cannot be converted.
        /// </summary>
        public static T Read<T>(this DbDataReader dataReader, string name, T defaultValue = default(T))
        {
            try
            {
                return ReadDBValue<T>(dataReader[name], defaultValue);
            }
            catch (Exception)
            { }
            return defaultValue;
        }

        /// <summary>
        /// For example, with T as int, "12" gives 12, while "abc", null or DBNull give
        /// defaultValue. For a DateTime target, dates before 1900-01-01 also give defaultValue.
        /// </summary>
        public static T ReadDBValue<T>(this object databaseValue, T defaultValue = default(T))
        {
            try
            {
                if (!IsNull(databaseValue))
                {
                    if (typeof(T) == typeof(DateTime) && Convert.ToDateTime(databaseValue) < _accessMinDate)
                        return defaultValue;


                    return (T)Convert.ChangeType(databaseValue, typeof(T));
                }
            }
            catch (Exception)
            { }
            return defaultValue;
        }

        /// <summary>
        /// Returns true when the column holds DBNull, cannot be converted to T, or is a DateTime on
        /// or before 1900-01-01 (IsAccess97MinDate uses &lt;=). Exactly 1900-01-01 therefore counts
        /// as null here but is returned as a value by ReadDBValue.
        /// </summary>
        public static bool ReadIsNull<T>(this DbDataReader dataReader, string name)
        {
            try
            {
                object sourceId = dataReader[name];
                if (!sourceId.IsDBNull())
                {
                    T convertedObj=(T)Convert.ChangeType(sourceId, typeof(T));

                    if (convertedObj.GetType() == typeof(DateTime) && convertedObj.IsAccess97MinDate()) //Access min date
                        return true;

                    return false;
                }
            }
            catch (Exception) { }
            return true;
        }

        /// <summary>
        /// Runs a scalar query and converts its result. No row, DBNull, a closed connection or a
        /// failed query all end in defaultValue.
        /// </summary>
        public static T SelectDBValue<T>(ref DbConnection connection, string selectSql, bool isSQL,
            T defaultValue = default(T))
        {
            object value = SelectObject(ref connection, selectSql, isSQL);
            if (value == null || value == DBNull.Value)
                return defaultValue;
            return ReadDBValue(value, defaultValue);
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the connection is not open or
        /// the query throws, because the exception is swallowed.
        /// </summary>
        public static object SelectObject(ref DbConnection connection, string selectSql, bool isSQL)
        {
            object value = null;
            DbCommand command;
            try
            {
                if (connection.ConnectionIsOpen())
                {
                    if (isSQL)
                    {
                        command = new SqlCommand(selectSql, (SqlConnection)(object)connection);
                    }
                    else
                    {
                        command = new OleDbCommand(selectSql, (OleDbConnection)(object)connection);
                    }
                    value = command.ExecuteScalar();
                    command.Dispose();
                }
            }
            catch (Exception)
            { }
            finally
            {
                command = null;
            }
            return value;
        }

        private static bool IsNull(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return true;

            return false;
        }
    }
}
