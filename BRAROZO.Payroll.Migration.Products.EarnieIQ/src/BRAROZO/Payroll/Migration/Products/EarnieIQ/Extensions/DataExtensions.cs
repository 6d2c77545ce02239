/*
 * Holds ADO.NET helpers for reading Earnie IQ SQL Server data: building a connection string that
 * falls back to the eIQSystem database, checking and closing connections and readers, and turning
 * column or scalar values into typed results. Reads follow two paths: OpenReader runs a query on a
 * connection the caller has already opened, then Read<T> or ReadIsNull<T> pull named columns; or
 * SelectDBValue runs ExecuteScalar through SelectObject and converts the result with ReadDBValue.
 * Nulls, failed conversions and dates at the 1900-01-01 floor become the caller's default instead
 * of exceptions. Neither path opens a connection itself.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions
{
    public static class DataExtensions
    {
        #region Fields

        /// <summary>
        /// Catalog used by AsConnectionString when no database name is given.
        /// </summary>
        private static readonly string systemDatabase = "eIQSystem";
        /// <summary>
        /// Floor used by ReadDBValue, which rejects dates strictly before it.
        /// </summary>
        private static readonly DateTime _databaseMinDate = new DateTime(1900, 1, 1);
        #endregion

        #region Sqlconnection/Ado Storage

        /// <summary>
        /// Example: "srv".AsConnectionString("pw") gives Data Source=srv, Initial
        /// Catalog=eIQSystem, Password=pw, and User ID from the x.EarnieIQDatabaseUsername setting.
        /// Only an empty name triggers the eIQSystem default; a null name becomes an empty catalog.
        /// </summary>
        public static string AsConnectionString(this string serverName, string password, string databaseName = "")
        {
            var username = CommonUtils.GetAppSettingsValueFromConfig("x.EarnieIQDatabaseUsername", null);
            databaseName = databaseName == "" ? systemDatabase : databaseName;
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverName ?? string.Empty;
            builder.InitialCatalog = databaseName ?? string.Empty;
            builder.UserID = username ?? string.Empty;
            builder.Password = password ?? string.Empty;
            return builder.ConnectionString;
        }
        /// <summary>
        /// Treats both a C# null and DBNull.Value as null.
        /// </summary>
        public static bool IsDBNull(this object value)
        {
            return (value == null || value == DBNull.Value );
        }
        /// <summary>
        /// Closes the connection only if it is not already closed and then disposes it. Any error
        /// during close or dispose is swallowed.
        /// </summary>
        public static bool CloseConnection(this SqlConnection connection)
        {
            try
            {
                if (connection != null)
                {
                    if (connection.State != ConnectionState.Closed) connection.Close();
                    connection.Dispose();
                }
            }
            catch { } finally { connection = null; }
            return (connection == null);
        }
        /// <summary>
        /// Does nothing and returns false when the connection is not open. Exceptions from
        /// ExecuteReader propagate to the caller. With readFirstRow set, the reader is moved onto
        /// the first row so columns can be read at once. The caller owns the reader and must close
        /// it.
        /// </summary>
        public static bool OpenReader(this SqlConnection connection, ref SqlDataReader dataReader, string sql, bool readFirstRow = false)
        {
            if (connection.ConnectionIsOpen())
            {
                SqlCommand cmd = null;
                try
                {
                    cmd = new SqlCommand(sql, connection);
                    dataReader = cmd.ExecuteReader();
                    cmd.Dispose();

                }
                catch (Exception )
                {
                    throw;
                }
                finally { cmd.Dispose(); }
                
                if (dataReader == null) return false;

                if (readFirstRow && dataReader.HasRows)
                {
                    dataReader.Read();
                }
                return dataReader.HasRows;
            }
            return false;
        }
        public static bool CloseReader(this SqlDataReader dataReader)
        {
            try
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }
            catch { } finally { dataReader = null; }
            return (dataReader == null);
        }
        /// <summary>
        /// Only the Open state counts, and a null connection gives false.
        /// </summary>
        public static bool ConnectionIsOpen(this SqlConnection connection)
        {
            if (connection == null) 
                return false;

            return connection.State == ConnectionState.Open;
        }

        /// <summary>
        /// Example: a column holding "abc" read as int returns defaultValue, and so does a missing
        /// column name. A DateTime on or before 1900-01-01 also returns the default. The check uses
        /// the runtime type, so it applies even when T is object.
        /// </summary>
        public static T Read<T>(this SqlDataReader dataReader, string name, T defaultValue = default(T))
        {
            try
            {
                var databaseValue = dataReader[name];

                if (!databaseValue.IsDBNull())
                {
                    var value = (T)Convert.ChangeType(databaseValue, typeof(T));
                    if (value.GetType() == typeof(DateTime) && value.IsDatabaseMinDate()) return defaultValue;

                    return value;
                }
            }
            catch (Exception) { }

            return defaultValue;

        }
        /// <summary>
        /// Mirrors Read&lt;T&gt;: returns false only when the value is non-null, converts to T, and
        /// is not a date on or before 1900-01-01.
        /// </summary>
        public static bool ReadIsNull<T>(this SqlDataReader dataReader, string name)
        {
            try
            {
                var databaseValue = dataReader[name];

                if (!databaseValue.IsDBNull())
                {
                    var value = (T)Convert.ChangeType(databaseValue, typeof(T));
                    if (value.GetType() == typeof(DateTime) && value.IsDatabaseMinDate()) return true;

                    return false;
                }
            }
            catch (Exception) { }

            return true;

        }
        /// <summary>
        /// Reads fieldName from the first row only. Returns default(T) when the query yields no
        /// rows.
        /// </summary>
        public static T ReadValueQuery<T>(this SqlConnection connection, string sql, string fieldName)
        {
            SqlDataReader reader = null;
            T returnVal = default(T);

            connection.OpenReader(ref reader, sql, true);

            if (reader.HasRows)
            {
                returnVal = reader.Read<T>(fieldName, default(T));
            }
            reader.Close();
            return returnVal;
        }
        /// <summary>
        /// Tells whether the query yields at least one row.
        /// </summary>
        public static bool HasRows(this SqlConnection connection, string sql)
        {
            SqlDataReader reader = null;

            connection.OpenReader(ref reader, sql, true);

            var hasRows = reader.HasRows;
            reader.Close();

            return hasRows;

        }

        /// <summary>
        /// ExecuteScalar supplies the first column of the first row. A null result covers no rows,
        /// a closed connection or a swallowed error; either that or DBNull yields defaultValue.
        /// </summary>
        public static T SelectDBValue<T>(ref SqlConnection connection, string selectSql, T defaultValue = default(T))
        {
            object value = SelectObject(ref connection, selectSql);
            if (value == null || value == DBNull.Value) return defaultValue;

            return ReadDBValue(value, defaultValue);
        }

        /// <summary>
        /// Returns null when the connection is not open or the command throws, because errors are
        /// swallowed here.
        /// </summary>
        public static object SelectObject(ref SqlConnection connection, string selectSql)
        {
            object value = null;
            try
            {
                if (connection.ConnectionIsOpen())
                {
                    SqlCommand cmd = new SqlCommand(selectSql, connection);
                    value = cmd.ExecuteScalar();
                    cmd.Dispose();
                }
            }
            catch (Exception) {  }
            finally { }
            return value;
        }

        /// <summary>
        /// Unlike Read&lt;T&gt;, only dates strictly before 1900-01-01 are rejected, and only when
        /// T is DateTime. 1900-01-01 itself passes through.
        /// </summary>
        public static T ReadDBValue<T>(object databaseValue, T defaultValue)
        {
            try
            {
                if (!IsNull(databaseValue))
                {
                    if (typeof(T) == typeof(DateTime) && Convert.ToDateTime(databaseValue) < _databaseMinDate) return defaultValue;

                    return (T)Convert.ChangeType(databaseValue, typeof(T));
                }
            }
            catch (Exception) { }

            return defaultValue;

        }

        private static bool IsNull(object obj)
        {
            if (obj == null || obj == DBNull.Value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
