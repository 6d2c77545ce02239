#region Using Directives

using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using static BRAROZO.Payroll.Migration.CommonAPI.CommonUtils;

#endregion Using Directives
namespace BRAROZO.Payroll.Migration.Products.Pay12.Extensions
{
    public static class DataExtensions
    {
        #region Instance Variables

        /// <summary>
        /// Jet date values on or before this date count as unset, and ReadDBValue returns the
        /// caller's default for them.
        /// </summary>
        private static readonly DateTime _accessMinDate = new DateTime(1900, 1, 1);

        #endregion Instance Variables

        #region Public Methods

        public static string AsConnectionString(this string path, string password = "")
        {
            // An empty password means the configured setting is used, so an empty string can't be
            // passed through as the actual password.
            var _password = password == string.Empty ? GetAppSettingsValueFromConfig("x.12PayDatabasePassword") : password;

            StringBuilder builder = new StringBuilder();
            builder.Append("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=");
            builder.Append(path);
            builder.Append(";Jet OLEDB:Database Password=");
            builder.Append(_password);

            return builder.ToString();
        }

        /// <summary>
        /// Is the database value null or DBNull?
        /// </summary>
        public static bool IsDBNull(this object value)
        {
            return (value == null || value == DBNull.Value);
        }

        /// <summary>
        /// Attempts to close and dispose of the supplied connection object.
        /// </summary>
        /// <param name="connection">The connection object to dispose of.</param>
        /// <returns>True if the param is now null; otherwise, false.</returns>
        public static bool CloseConnection(this OleDbConnection connection)
        {
            // Any failure while closing or disposing is swallowed, so this method never throws.
            try
            {
                if (connection != null)
                {
                    if (connection.State != ConnectionState.Closed)
                        connection.Close();

                    connection.Dispose();
                }
            }
            catch
            { }
            finally
            {
                connection = null;
            }

            // The parameter is a copy of the caller's reference, so this always returns true and
            // the caller's variable keeps its reference.
            return connection == null;
        }

        /// <summary>
        /// Opens the supplied data reader.
        /// </summary>
        /// <param name="connection">The OleDb connection object.</param>
        /// <param name="dataReader">The OleDb data reader object.</param>
        /// <param name="sql">The Select Sql statement to use to extract data from the database.</param>
        /// <param name="readFirstRow">Whether to attempt to read the first row.</param>
        /// <returns>True if the data reader has rows; otherwise, false.</returns>
        public static bool OpenReader(this OleDbConnection connection, ref OleDbDataReader dataReader, string sql, bool readFirstRow = false)
        {
            // A null or unopened connection returns false and leaves dataReader unchanged.
            if (connection.ConnectionIsOpen())
            {
                OleDbCommand command = null;

                try
                {
                    command = new OleDbCommand(sql, connection);

                    dataReader = command.ExecuteReader();

                    command.Dispose();
                }
                catch (Exception)
                {
                    // Query failures are rethrown, unlike SelectObject, which swallows them.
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
                    // With readFirstRow, the reader is already on the first row, so callers can
                    // read columns without calling Read first.
                    if (readFirstRow && dataReader.HasRows)
                        dataReader.Read();

                    return dataReader.HasRows;
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to close and dispose of the supplied data reader.
        /// </summary>
        /// <param name="dataReader">The OleDb data reader object.</param>
        /// <returns>True if the data reader is null; otherwise, false.</returns>
        public static bool CloseReader(this OleDbDataReader dataReader)
        {
            try
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            catch
            { }
            finally
            {
                dataReader = null;
            }

            return dataReader == null;
        }

        /// <summary>
        /// Is the data connection open?
        /// </summary>
        public static bool ConnectionIsOpen(this OleDbConnection connection)
        {
            if (connection == null)
                return false;

            return (connection.State == ConnectionState.Open);
        }

        /// <summary>
        /// Reads a value from the supplied data reader.
        /// </summary>
        /// <param name="dataReader">The OleDb data reader object.</param>
        /// <param name="name">The database column name to read.</param>
        /// <param name="defaultValue">The value to use should the database value be null or missing.</param>
        public static T Read<T>(this OleDbDataReader dataReader, string name, T defaultValue = default(T))
        {
            try
            {
                // A missing column makes the indexer throw, which is caught so the default is
                // returned.
                return ReadDBValue(dataReader[name], defaultValue);
            }
            catch (Exception)
            { }

            return defaultValue;
        }

        /// <summary>
        /// Reads the supplied value, converting to the supplied (.NET) type.
        /// </summary>
        public static T ReadDBValue<T>(object databaseValue, T defaultValue)
        {
            try
            {
                if (!IsNull(databaseValue))
                {
                    // Dates on or before 1900-01-01 return the default. For example, a stored
                    // 1899-12-30 comes back as defaultValue.
                    if (typeof(T) == typeof(DateTime) && (Convert.ToDateTime(databaseValue) <= _accessMinDate))
                        return defaultValue;

                    // A value that can't be converted, such as text "abc" read as int, throws and
                    // falls through to defaultValue.
                    return (T)Convert.ChangeType(databaseValue, typeof(T));
                }
            }
            catch (Exception)
            { }

            return defaultValue;
        }

        /// <summary>
        /// Creates and executes an SQL command (that should return a single value) in an open connection to retrieve
        /// the associated value, reading the DB value and returning it as the specified type.
        /// </summary>
        /// <param name="connection">The OleDb connection object to use (which must be open).</param>
        /// <param name="selectSql">The SQL statement to execute.</param>
        /// <param name="defaultValue">The value to return should the database value be null or missing.</param>
        public static T SelectDBValue<T>(ref OleDbConnection connection, string selectSql, T defaultValue = default(T))
        {
            object value = SelectObject(ref connection, selectSql);

            if (value == null || value == DBNull.Value)
                return defaultValue;

            return ReadDBValue(value, defaultValue);
        }

        /// <summary>
        /// Creates and executes an SQL command (that should return a single value) in an open connection to retrieve
        /// the associated value.
        /// </summary>
        /// <param name="connection">The OleDb connection object to use (which must be open).</param>
        /// <param name="selectSql">The SQL statement to execute.</param>
        /// <returns>The value retrieved.</returns>
        public static object SelectObject(ref OleDbConnection connection, string selectSql)
        {
            object value = null;

            try
            {
                // A closed connection or a failing query yields null, which SelectDBValue turns
                // into defaultValue.
                if (connection.ConnectionIsOpen())
                {
                    OleDbCommand command = new OleDbCommand(selectSql, connection);
                    value = command.ExecuteScalar();
                    command.Dispose();
                }
            }
            catch (Exception)
            { }

            return value;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Is the supplied object null or DBNull?
        /// </summary>
        /// <param name="obj">The object to check.</param>
        private static bool IsNull(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return true;

            return false;
        }

        #endregion Private Methods
    }
}
