// Stand-in support for the Jet and SQL Server stand-ins (stubs/OleDb, stubs/SqlClient): ADO.NET classes
// that hand every call on to SQLite through Mono.Data.Sqlite, after the subclass has named the SQLite
// file and turned its dialect into SQLite.
using Mono.Data.Sqlite;
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace StandIns.Sqlite
{
    public abstract class SqliteBackedConnection : DbConnection
    {
        private string _connectionString;
        internal SqliteConnection Inner { get; private set; }

        protected SqliteBackedConnection(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// The SQLite file the connection string names; opening fails where it is missing.
        /// </summary>
        protected abstract string DatabaseFile(string connectionString);

        /// <summary>
        /// The statement in SQLite's dialect.
        /// </summary>
        protected internal abstract string Translate(string sql);

        protected virtual void Opened(SqliteConnection connection) { }

        public override string ConnectionString { get => _connectionString; set => _connectionString = value; }
        public override string Database => Inner?.Database ?? string.Empty;
        public override string DataSource => DatabaseFile(_connectionString);
        public override string ServerVersion => Inner?.ServerVersion ?? string.Empty;
        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;

        public override void Open()
        {
            var file = DatabaseFile(_connectionString);
            if (!System.IO.File.Exists(file))
                throw new System.IO.FileNotFoundException($"Could not find file '{file}'.", file);
            Inner = new SqliteConnection($"Data Source={file};Version=3;FailIfMissing=True");
            Inner.Open();
            Opened(Inner);
        }

        public override void Close() => Inner?.Close();

        /// <summary>
        /// Switching database is refused here with NotSupportedException, whereas
        /// SqlConnection.ChangeDatabase moves the open connection to the named database.
        /// </summary>
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction(isolationLevel);

        /// <summary>
        /// CreateCommand on this class throws NotSupportedException, while SqlConnection and
        /// OleDbConnection return a new command already bound to the connection.
        /// </summary>
        protected override DbCommand CreateDbCommand() => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// As with Jet and SQL Server, a reader the command opened stays usable after the command is
    /// disposed: the SQLite command is left to its connection.
    /// </summary>
    public abstract class SqliteBackedCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();
        private SqliteBackedConnection _connection;

        protected SqliteBackedCommand(string commandText, SqliteBackedConnection connection)
        {
            CommandText = commandText;
            _connection = connection;
        }

        protected abstract DbDataReader Wrap(SqliteDataReader reader);

        public override string CommandText { get; set; }
        public override int CommandTimeout { get => _inner.CommandTimeout; set => _inner.CommandTimeout = value; }
        public override CommandType CommandType { get => _inner.CommandType; set => _inner.CommandType = value; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => _inner.UpdatedRowSource; set => _inner.UpdatedRowSource = value; }
        protected override DbConnection DbConnection { get => _connection; set => _connection = (SqliteBackedConnection)value; }
        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;
        protected override DbTransaction DbTransaction { get => _inner.Transaction; set => _inner.Transaction = (SqliteTransaction)value; }

        /// <summary>
        /// If a command is run with no connection set, it fails here with NullReferenceException,
        /// whereas SqlCommand and OleDbCommand throw InvalidOperationException for a connection
        /// that has not been set.
        /// </summary>
        private SqliteCommand Prepared()
        {
            _inner.Connection = _connection.Inner;
            _inner.CommandText = _connection.Translate(CommandText);
            return _inner;
        }

        public override void Cancel() => _inner.Cancel();
        public override int ExecuteNonQuery() => Prepared().ExecuteNonQuery();
        public override object ExecuteScalar() => Prepared().ExecuteScalar();
        /// <summary>
        /// Prepare does nothing here, whereas SqlCommand.Prepare creates a prepared version of the
        /// command on the server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => _inner.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Wrap(Prepared().ExecuteReader(behavior));

    }

    public abstract class SqliteBackedReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;

        protected SqliteBackedReader(SqliteDataReader inner)
        {
            _inner = inner;
        }

        public override object this[int ordinal] => _inner[ordinal];
        public override object this[string name] => _inner[name];
        public override int Depth => _inner.Depth;
        public override int FieldCount => _inner.FieldCount;
        public override bool HasRows => _inner.HasRows;
        public override bool IsClosed => _inner.IsClosed;
        public override int RecordsAffected => _inner.RecordsAffected;
        public override bool GetBoolean(int ordinal) => _inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => _inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => _inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => _inner.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => _inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => _inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => _inner.GetDouble(ordinal);
        public override IEnumerator GetEnumerator() => _inner.GetEnumerator();
        public override Type GetFieldType(int ordinal) => _inner.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => _inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => _inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => _inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => _inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => _inner.GetInt64(ordinal);
        public override string GetName(int ordinal) => _inner.GetName(ordinal);
        public override int GetOrdinal(string name) => _inner.GetOrdinal(name);
        public override DataTable GetSchemaTable() => _inner.GetSchemaTable();
        public override string GetString(int ordinal) => _inner.GetString(ordinal);
        public override object GetValue(int ordinal) => _inner.GetValue(ordinal);
        public override int GetValues(object[] values) => _inner.GetValues(values);
        public override bool IsDBNull(int ordinal) => _inner.IsDBNull(ordinal);
        public override bool NextResult() => _inner.NextResult();
        public override bool Read() => _inner.Read();
        public override void Close() => _inner.Close();
    }
}
