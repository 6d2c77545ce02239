// Stand-in for SQL Server (System.Data.SqlClient), which can't be had here: the SqlClient classes the
// products call, handing on to SQLite. The connection string's Data Source names a folder on this
// machine (a ",port" after it is ignored) that holds one SQLite file per database, <database>.db;
// Initial Catalog picks the file (master.db when none is named). The folder's master.db lists the
// logins in sql_logins (name, password); a connection with SQL authentication opens only for one of
// them, one with Integrated Security for the user already logged on.
using Mono.Data.Sqlite;
using StandIns.Sqlite;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : SqliteBackedConnection
    {
        public SqlConnection(string connectionString) : base(connectionString)
        {
            TSqlDialect.Register();
        }

        internal SqlConnectionStringBuilder Settings => new SqlConnectionStringBuilder(ConnectionString);

        internal string Folder => Regex.Replace(Settings.DataSource, @",\s*\d+$", "").Replace('\\', '/');

        internal string Catalog => string.IsNullOrEmpty(Settings.InitialCatalog) ? "master" : Settings.InitialCatalog;

        protected override string DatabaseFile(string connectionString) => Path.Combine(Folder, Catalog + ".db");

        protected override void Opened(SqliteConnection connection)
        {
            if (Settings.IntegratedSecurity)
                return;
            using (var logins = new SqliteConnection($"Data Source={Path.Combine(Folder, "master.db")};Version=3;FailIfMissing=True"))
            using (var command = new SqliteCommand("SELECT COUNT(*) FROM sql_logins WHERE name = @name AND password = @password", logins))
            {
                logins.Open();
                command.Parameters.AddWithValue("@name", Settings.UserID);
                command.Parameters.AddWithValue("@password", Settings.Password);
                if (Convert.ToInt32(command.ExecuteScalar()) == 0)
                {
                    connection.Close();
                    throw new SqlException($"Login failed for user '{Settings.UserID}'.");
                }
            }
        }

        protected internal override string Translate(string sql) => TSqlDialect.Translate(sql, this);
    }

    public sealed class SqlCommand : SqliteBackedCommand
    {
        public SqlCommand(string commandText, SqlConnection connection) : base(commandText, connection) { }

        public new SqlDataReader ExecuteReader() => (SqlDataReader)base.ExecuteReader();

        public new SqliteParameterCollection Parameters => (SqliteParameterCollection)base.Parameters;

        protected override DbDataReader Wrap(SqliteDataReader reader) => new SqlDataReader(reader);
    }

    public sealed class SqlDataReader : SqliteBackedReader
    {
        internal SqlDataReader(SqliteDataReader reader) : base(reader) { }
    }

    public sealed class SqlException : DbException
    {
        internal SqlException(string message) : base(message) { }
    }
}
