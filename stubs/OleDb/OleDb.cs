// Stand-in for the Jet engine (Access .mdb through System.Data.OleDb), which can't be had here: the
// OleDb classes the products call, handing on to SQLite. The connection string's Data Source names an
// SQLite file (backslashes read as '/'); password, workgroup and user settings are ignored.
using Mono.Data.Sqlite;
using StandIns.Sqlite;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : SqliteBackedConnection
    {
        public OleDbConnection(string connectionString) : base(connectionString)
        {
            JetDialect.Register();
        }

        protected override string DatabaseFile(string connectionString) => JetDialect.DataSource(connectionString);

        protected internal override string Translate(string sql) => JetDialect.Translate(sql);
    }

    public sealed class OleDbCommand : SqliteBackedCommand
    {
        public OleDbCommand(string commandText, OleDbConnection connection) : base(commandText, connection) { }

        public new OleDbDataReader ExecuteReader() => (OleDbDataReader)base.ExecuteReader();

        protected override DbDataReader Wrap(SqliteDataReader reader) => new OleDbDataReader(reader);
    }

    public sealed class OleDbDataReader : SqliteBackedReader
    {
        internal OleDbDataReader(SqliteDataReader reader) : base(reader) { }
    }

    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            SelectCommand = new OleDbCommand(selectCommandText, new OleDbConnection(selectConnectionString));
        }
    }
}
