using BRAROZO.Payroll.Migration.CommonAPI;
using System;
using System.Data.OleDb;

namespace BRAROZO.Payroll.Migration.Products.PAYEMaster.Extensions
{
    /// <summary>
    /// Extended OleDB functionality.
    /// </summary>
    public static class DataExtensions //ADOHelper
    {
        public static String AsConnectionString(this String path, String password = "")
        {
            // An empty password argument falls back to the configured database password; a null
            // argument is passed on as it stands.
            String passwordValue = password == String.Empty ? CommonUtils.GetAppSettingsValueFromConfig("x.PayeMasterDatabasePassword") : password;
            // Jet 4.0 is a 32-bit provider, so the process must run as 32-bit to open the file.
            return $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={path};Jet OLEDB:Database Password={passwordValue}";
        }

        /// <summary>
        /// Tests for null Database value.
        /// </summary>
        /// <returns>Boolean</returns>
        public static Boolean IsDBNull(this Object value)
        {
            return value == null || value == System.DBNull.Value;
        }

        /// <summary>
        /// Shorthand to closing and letting go of a OleDB connection. Sometimes close calls can hamber the object disposing if active.
        /// </summary>
        /// <param name="connection">OleDbConnection</param>
        /// <returns>Boolean</returns>
        public static Boolean CloseConnection(this OleDbConnection connection)
        {
            // Returns true on success; when Close or Dispose throws, the exception is swallowed
            // and the finally still runs.
            try
            {
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
                return true; 
            }
            catch
            {
                // There's nowt we can do if the close call fails
            }
            finally
            {
                // Clears only the local parameter; the caller's variable keeps its reference.
                connection = null;
            }
            return connection == null ? true : false;
        }

        /// <summary>
        /// Initiate a DataReaderObject at `dataContainer`. Don't forget to close and dispose the dataReaderObject later.
        /// </summary>
        /// <param name="connection">OleDbConnection</param>
        /// <param name="dataReader">dataReaderObject</param>
        /// <param name="sql">string</param>
        /// <param name="readFirstRow">boolean, defaults `false`</param>
        /// <returns>Boolean</returns>
        public static Boolean OpenReader(this OleDbConnection connection, ref OleDbDataReader dataReader, string sql, Boolean readFirstRow = false)
        {
            // A null or unopened connection returns false without touching dataReader.
            if (connection.ConnectionIsOpen())
            {
                OleDbCommand oleDbCommand = null;
                try
                {
                    // The command is disposed after the reader is created; the reader stays usable
                    // because it belongs to the connection.
                    oleDbCommand = new OleDbCommand(sql, connection);
                    dataReader = oleDbCommand.ExecuteReader();
                    oleDbCommand.Dispose();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    oleDbCommand.Dispose();
                }
            }
            else
            {
                return false;
            }
            if (dataReader == null)
            {
                return false;
            }
            else
            {
                // With readFirstRow the caller starts on row one and must not call Read before
                // using it, or that row is skipped.
                if (readFirstRow && dataReader.HasRows)
                {
                    dataReader.Read();
                }
                return dataReader.HasRows;
            }
        }

        public static Boolean CloseReader(this OleDbDataReader dataReader)
        {
            try
            {
                if (dataReader != null)
                {
                    // double check does dumb ADO.Net error that says can't close an already closed thing... right
                    if (!dataReader.IsClosed)
                    {
                        dataReader.Close();
                    }
                }
                return true;
            }
            catch
            {
                // There's nowt we can do if the close call fails
            }
            finally
            {
                // Clears only the local copy; the caller's reader reference is left as it was.
                dataReader = null;
            }
            return dataReader == null ? true : false;
        }

        public static Boolean ConnectionIsOpen(this OleDbConnection connection)
        {
            if (connection == null)
            {
                return false;
            }
            else
            {
                return connection.State == System.Data.ConnectionState.Open;
            }
        }

        /// <summary>
        /// Any failure, including a missing column name, returns defaultValue, so a misspelt column
        /// reads as the default instead of raising an error.
        /// </summary>
        public static T Read<T>(this OleDbDataReader dataReader, String name, T defaultValue = default)
        {
            try
            {
                return ReadDBValue(dataReader[name], defaultValue);
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }

        public static T ReadDBValue<T>(Object databaseValue, T defaultValue)
        {
            try
            {
                if (!IsNull(databaseValue))
                {
                    // Access returns a zero date for a blank date
                    if ((typeof(T) == typeof(DateTime)) && (Convert.ToDateTime(databaseValue) < _accessMinDate))
                    {
                        return defaultValue;
                    }
                    // Convert.ChangeType does not handle Nullable<T>, so a nullable T throws here
                    // and is given defaultValue.
                    return (T)Convert.ChangeType(databaseValue, typeof(T));
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        /// <summary>
        /// Executes a scalar query to obtain a single cell value in response to a call. Returns a default value.
        /// </summary>
        /// <param name="connection">OleDbConnection</param>
        /// <param name="selectSql">String</param>
        /// <param name="defaultValue">T</param>
        /// <returns>T</returns>
        public static T SelectDBValue<T>(ref OleDbConnection connection, String selectSql, T defaultValue = default)
        {
            // Yields null when the connection is closed or the query fails, so those cases come
            // back as defaultValue.
            Object selectedValue = SelectObject(ref connection, selectSql);
            return selectedValue == null || selectedValue == System.DBNull.Value ? defaultValue : ReadDBValue<T>(selectedValue, defaultValue);
        }

        /// <summary>
        /// Lower limit for accepting Access dates; see ReadDBValue.
        /// </summary>
        private static readonly DateTime _accessMinDate = new DateTime(1900, 1, 1);

        public static Object SelectObject(ref OleDbConnection connection, String selectSql)
        {
            Object selectedValue = null;
            try
            {
                // On a closed connection the query never runs and null is returned.
                if (connection.ConnectionIsOpen())
                {
                    OleDbCommand dbCommand = new OleDbCommand(selectSql, connection);
                    selectedValue = dbCommand.ExecuteScalar();
                    dbCommand.Dispose();
                }
            }
            catch (Exception)
            {
            }
            return selectedValue;
        }

        private static Boolean IsNull(Object obj)
        {
            return obj == null || obj == System.DBNull.Value ? true : false;
        }
    }
}
