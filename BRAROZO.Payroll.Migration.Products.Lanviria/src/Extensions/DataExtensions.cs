/*
 * Helpers for reading a Jet database through OLE DB: building the connection string, checking and
 * closing connections, opening and closing readers, and pulling typed values from a reader row or
 * a single-value query. A caller connects with the string from AsConnectionString, reads rows with
 * OpenReader and Read<T> or one value with SelectDBValue<T>, and then releases things with
 * CloseReader and CloseConnection. The value helpers turn null, DBNull and conversion errors into
 * the caller's default, but OpenReader lets query errors reach the caller.
 */
using System;
using System.Data;
using System.Data.OleDb;
using BRAROZO.Payroll.Migration.CommonAPI;


namespace BRAROZO.Payroll.Migration.Products.Lanviria.Extensions
{
    public static class DataExtensions
    {
        /// <summary>
        /// ReadDBValue treats any DateTime earlier than this floor as empty and returns the
        /// caller's default.
        /// </summary>
        private static readonly DateTime _accessMinDate = new DateTime(1900, 1, 1);


        /// <summary>
        /// Only an exact empty string triggers the app-setting lookup, so a null password passes
        /// straight through. A null password, or a missing setting, adds nothing after "Password=",
        /// which leaves the password in the string empty.
        /// </summary>
        public static string AsConnectionString(this string path, string password = "")
        {
            //Check if there is no super password provided. There's not criterias to satisfy here, hence
            //no exception is thrown

            var dbPassword = password == string.Empty ? CommonUtils.GetAppSettingsValueFromConfig("x.LanviriaDatabasePassword", (string)null) : password;

            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Jet OLEDB:Database Password=" + dbPassword;
        }

        /// <summary>
        /// Folds both kinds of missing value into one test, so callers need not check null and
        /// DBNull separately.
        /// </summary>
        public static bool IsDBNull(this object value)
        {
            if ( value == null)
            {                
                return true;
            }

            if (value == DBNull.Value)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes database connection and disposes of object.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns>True if closed </returns>
        public static bool CloseConnection(this OleDbConnection connection)
        {
            // Errors from Close or Dispose are swallowed. Setting the parameter to null clears
            // only this method's copy, so the result is true on every path and the caller's
            // variable still refers to the disposed connection.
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
            {
                // ignore something probably not open
            }
            finally
            {
                connection = null;
            }

            return connection == null;
        }

        /// <summary>
        /// opens reader with a given SQL selection
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="dataReader"></param>
        /// <param name="sql"></param>
        /// <param name="readFirstRow"> set to true if result will be only one row</param>
        /// <returns></returns>
        public static bool OpenReader(this OleDbConnection connection, ref OleDbDataReader dataReader, string sql, bool readFirstRow = false)
        {
            // A null or not-open connection returns false and leaves dataReader as it was.
            if (ConnectionIsOpen(connection))
            {
                OleDbCommand pCommand = null;
                try
                {
                    pCommand = new OleDbCommand(sql, connection);
                    // The reader is left open for the caller, who must release it with
                    // CloseReader.
                    dataReader = pCommand.ExecuteReader();

                    pCommand.Dispose();
                }
                catch (Exception )
                {                   
                    // Rethrown, so SQL and connection errors reach the caller here, unlike
                    // SelectDBValue, which hides them.
                    throw;
                }
                finally
                {
                    pCommand.Dispose();                    
                }
                if (dataReader == null)
                {
                    return false;
                }
                // Positions the reader on the first row so Read<T> can be used at once; without
                // readFirstRow the caller must call Read first.
                if (readFirstRow && dataReader.HasRows)
                {
                   dataReader.Read();    
                }
                // True means at least one row exists, whether or not the first row was read.
                return dataReader.HasRows;
            }
            return false;
        }

        public static bool CloseReader(this OleDbDataReader dataReader)
        {
            // Same pattern as CloseConnection: errors are ignored and the result is true on every
            // path.
            try
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }
            catch
            {
            }
            finally
            {
                dataReader = null;
            }
            return dataReader == null;
        }

        public static bool ConnectionIsOpen(this OleDbConnection connection)
        {
            if (connection == null)
            {
                return false;
            }
            // Only the Open state counts, so a broken or still-connecting connection reports
            // false.
            return connection.State == ConnectionState.Open;
        }

        /// <summary>
        /// Reads a field value and conerts to given Generic type. Returns default value if conersion cannot be done.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataReader"></param>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T Read<T>(this OleDbDataReader dataReader, string name, T defaultValue = default(T))
        {
            // A missing column (the indexer throws), DBNull, or a failed conversion all give
            // defaultValue; for example, a column holding "12" read as int gives 12, while "abc"
            // gives the default.
            try
            {
                var value = dataReader[name];
                if (!value.IsDBNull())
                {
                   return (T)Convert.ChangeType(value, typeof(T));
                }
            }
            catch (Exception )
            {                
                //Exceptions should be silenced.
            }

            return defaultValue;
        }


        public static T SelectDBValue<T>(this OleDbConnection connection, string selectSql,
                T defaultValue = default(T))
        {
            
                // ExecuteScalar yields the first column of the first row, or null when there are
                // no rows. SelectObject also returns null on a closed connection or any error, so
                // a failed query looks the same as an empty one and yields defaultValue.
                var selectedObject = SelectObject(ref connection, selectSql);
                
                if (selectedObject == null || selectedObject == DBNull.Value)
                {
                    return defaultValue;
                }

                return ReadDBValue(selectedObject, defaultValue);
           
        }

        private static object SelectObject(ref OleDbConnection connection, string selectSql)
        {
            object obj = null;
            try
            {
                if (ConnectionIsOpen(connection))
                {
                    var command = new OleDbCommand(selectSql, connection);
                    obj = command.ExecuteScalar();
                    command.Dispose();
                }
            }
            catch (Exception)
            {
               //Silence exceptions
            }
            finally
            {
                
            }
            return obj;
        }

        /// <summary>
        /// Dates below _accessMinDate become defaultValue. Other values go through
        /// Convert.ChangeType, and a failed conversion also falls back to defaultValue.
        /// </summary>
        private static T ReadDBValue<T>(object databaseValue, T defaultValue)
        {
            try
            {
                if (!IsNull(databaseValue))
                {
                    if (typeof(T) == typeof(DateTime) && Convert.ToDateTime(databaseValue) < _accessMinDate)
                    {
                        return defaultValue;
                    }
                    return (T)Convert.ChangeType(databaseValue, typeof(T));
                }
            }
            catch (Exception )
            {

            }
            return defaultValue;
        }

        /// <summary>
        /// Same test as IsDBNull, kept private for ReadDBValue.
        /// </summary>
        private static bool IsNull(object obj)
        {
            if (obj == null)
                return true;
            if (obj == DBNull.Value)
                return true;
            return false;
        }
    }
}
