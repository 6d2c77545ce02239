using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Extensions
{
    public static class DataExtensions
    {
        private static readonly string systemDatabase = "system.mdw";
        private static readonly DateTime _accessMinDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// Will take a given mdb file path and turn it into an OLEDB connection
        /// N.B. This is a simpler version than the one used in a number of other
        ///      SourceService instances and what they can build and honestly
        ///      don't need. 
        /// FURTHER NB. There is now an overload for this that also allows the system path
        ///      to be specified instead of an assumed fixed value so that the remote
        ///      agent can pass in one it proscribes
        /// </summary>
        /// <param name="path"></param>
        /// <param name="systemDatabasePath"></param>
        /// <returns></returns>
        public static string AsConnectionString(this string path, string systemDatabasePath = "")
        {
            // The credentials come from app settings, and null values leave User Id and Password
            // empty in the string.
            var userName = CommonUtils.GetAppSettingsValueFromConfig("x.EarnieDatabaseUsername", null);
            var password = CommonUtils.GetAppSettingsValueFromConfig("x.EarnieDatabasePassword", null);

            // The workgroup file system.mdw is looked up in systemDatabasePath. With the default
            // empty path, Path.Combine yields the bare file name.
            return "Provider=Microsoft.Jet.OLEDB.4.0;" +
                   $"Data Source={path};" +
                   $"Jet OLEDB:System Database={Path.Combine(systemDatabasePath, systemDatabase)}; " +
                   $"User Id={userName}; " +
                   $"Password={password}";
        }

        public static bool IsDBNull(this object value)
        {
            return value == null || value == DBNull.Value;
        }

        /// <summary>
        /// Closes and disposes the provided OLEDB connection. Doesn't throw exceptions as this is the cleaunup end of protocol but returns true
        /// if the connection was cleanly opened and closed.
        /// </summary>
        /// <param name="connection">Connection to close</param>
        /// <returns>True if passed connection was... not null? maybe let's go for cleanly closed</returns>
        public static bool CloseConnection(this OleDbConnection connection)
        {
            try
            {
                if (connection != null)
                {
                    // Any error while closing or disposing is swallowed. Because the parameter is
                    // a local copy, setting it to null never affects the caller's variable, and
                    // the method always returns true.
                    if (connection.State != ConnectionState.Closed) connection.Close();
                    connection.Dispose();
                }
            }
            catch
            {
                ;
            }
            finally
            {
                connection = null;
            }

            // Weirdness but we've closed and frankly don't care about exceptions so we hand back true!
            return connection == null;
        }

        /// <summary>
        /// Executes the SQL statement and opens a Data Reader, optionally popping the it at the first more than the once called.
        /// </summary>
        /// <param name="connection">Connection on which to base the SQL statement and the resultant data reader</param>
        /// <param name="dataReader">Reference to hold the resultant Data reader</param>
        /// <param name="sql">SQL statement that represents your query of choice</param>
        /// <param name="readFirstRow">Whether you want the data reader to be read once to pop it open or not</param>
        /// <returns>True indicates that the reader has been created and opened/readied for your eventual reading, mauwahahahahahahaha</returns>
        public static bool OpenReader(this OleDbConnection connection, ref OleDbDataReader dataReader, string sql, bool readFirstRow = false)
        {
            // Returns false without running the SQL when the connection is not open. Execution
            // errors are rethrown to the caller.
            if (connection.ConnectionIsOpen())
            {
                OleDbCommand cmd = null;

                try
                {
                    cmd = new OleDbCommand(sql, connection);
                    dataReader = cmd.ExecuteReader();
                    cmd.Dispose();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    cmd.Dispose();
                }

                // True means at least one row exists. With readFirstRow set, the reader is already
                // on the first row, so callers must not call Read again before using it.
                if (dataReader == null) return false;
                if (readFirstRow && dataReader.HasRows) dataReader.Read();

                return dataReader.HasRows;
            }

            return false;
        }

        /// <summary>
        /// Closes and disposes the provided OLEDB reader. Doesn't throw exceptions as this is the cleaunup end of protocol but returns true
        /// if the reader was cleanly opened and closed.
        /// </summary>
        /// <param name="dataReader">Data reader to close</param>
        /// <returns>True if datareader was not null and closed correctly</returns>
        public static bool CloseReader(this OleDbDataReader dataReader)
        {
            try
            {
                // Errors on close are swallowed. The method always returns true, and the caller's
                // reference stays unchanged.
                if (dataReader != null && !dataReader.IsClosed) dataReader.Close();
            }
            catch
            {
                ;
            }
            finally
            {
                dataReader = null;
            }

            return (dataReader == null);
        }

        /// <summary>
        /// Returns true if the connection is defined and in an open state, false otherwise
        /// </summary>
        /// <param name="connection">Connection to query</param>
        /// <returns>True or false as to whether the condition is met - bet you never saw that coming!</returns>
        public static bool ConnectionIsOpen(this OleDbConnection connection)
        {
            if (connection == null) return false;

            return connection.State == ConnectionState.Open;
        }

        /// <summary>
        /// Select the value from a provide database connection and also returns specified default value if null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataReader"></param>
        /// <param name="name">fieldname</param>
        /// <param name="defaultValue">default value that will be returned when an error / exception occured</param>
        /// <returns></returns>
        public static T Read<T>(this OleDbDataReader dataReader, string name, T defaultValue = default(T))
        {
            try
            {
                // Returns defaultValue for DBNull, for a missing column, for a failed conversion,
                // and for dates on or before 1 January 1900.
                var value = dataReader[name];
                if (!value.IsDBNull())
                {
                    T convertedValue = (T)Convert.ChangeType(value, typeof(T));
                    if (convertedValue.GetType() == typeof(DateTime) && convertedValue.IsAccess97MinDate()) return defaultValue;
                    else return convertedValue;
                }

            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        /// <summary>
        /// This function returns true if the value is null, that is a database Null or a DateTime less than 1/1/1900
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataReader"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool ReadIsNull<T>(this OleDbDataReader dataReader, string name)
        {
            try
            {
                // This reports null on the same conditions under which Read returns its default,
                // including any exception.
                var value = dataReader[name];
                if (!value.IsDBNull())
                {
                    T convertedValue = (T)Convert.ChangeType(value, typeof(T));
                    if (convertedValue.GetType() == typeof(DateTime) && convertedValue.IsAccess97MinDate()) return true;
                    else return false;
                }

            }
            catch (Exception)
            {
            }

            return true;
        }

        //Read the Data in the Specified connection
        public static T ReadValueQuery<T>(this OleDbConnection connection, string sql, string fieldName)
        {
            OleDbDataReader dataReader = null;
            // OpenReader has already moved to the first row, so the value comes from that row.
            // With no rows, the read fails inside Read and returns the type's default.
            connection.OpenReader(ref dataReader, sql, true);
            var value = dataReader.Read<T>(fieldName);
            dataReader.Close();
            return value;
        }

        /// <summary>
        /// Check if the query has rows
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static bool HasRows(this OleDbConnection connection, string sql)
        {
            OleDbDataReader dataReader = null;
            // The reader must be closed before another reader can be opened on the same
            // connection.
            connection.OpenReader(ref dataReader, sql, true);
            var value = dataReader.HasRows;
            dataReader.Close();
            return value;
        }

        /// <summary>
        /// Select the value from a provide database connection and also returns specified default value if null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connection"></param>
        /// <param name="selectSql">select sql command</param>
        /// <param name="defaultValue">default value that will be returned when an error / exception occured</param>
        /// <returns></returns>
        public static T SelectDBValue<T>(ref OleDbConnection connection, string selectSql, T defaultValue = default(T))
        {
            object recordReturned = SelectObject(ref connection, selectSql);

            // Both a missing row (null) and a database null give defaultValue without any
            // conversion being tried.
            return (recordReturned == null || recordReturned == DBNull.Value) ? defaultValue : ReadDBValue<T>(recordReturned, defaultValue);
        }

        /// <summary>
        /// Selects object from a given source connection
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="selectSql"></param>
        /// <returns></returns>
        public static object SelectObject(ref OleDbConnection connection, string selectSql)
        {
            object recordReturned = null;
            try
            {
                // A closed connection or any execution error returns null, which callers treat as
                // "no value".
                if (connection.ConnectionIsOpen())
                {
                    OleDbCommand command = new OleDbCommand(selectSql, connection);
                    recordReturned = command.ExecuteScalar();
                    command.Dispose();
                }
            }
            catch (Exception)
            {
            }
            finally { }

            return recordReturned;
        }

        /// <summary>
        /// Convert the passed databaseValue object into the generic type passed and also return the default value when error/exception occured
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="databaseValue">dynamic object that need to be convert to type T</param>
        /// <param name="defaultValue">default value that will be returned when an error / exception occued</param>
        /// <returns></returns>
        public static T ReadDBValue<T>(object databaseValue, T defaultValue)
        {
            try
            {
                if (!IsNull(databaseValue))
                {
                    // Unlike Read, this uses a strict less-than test, so exactly 1 January 1900 is
                    // kept here.
                    if (typeof(T) == typeof(DateTime) && Convert.ToDateTime(databaseValue) < _accessMinDate) return defaultValue;

                    return (T)Convert.ChangeType(databaseValue, typeof(T));
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns true if the specified value is null
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static bool IsNull(object obj)
        {
            if (obj == null || obj == DBNull.Value) { return true; }
            return false;
        }
    }
}
