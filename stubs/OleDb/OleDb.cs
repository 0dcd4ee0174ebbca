// Stands in for System.Data.OleDb and the Microsoft Jet OLE DB provider, which can't be had here:
// the connection opens the file named by "Data Source=" as an SQLite database (tables and columns as
// the queries name them) through Microsoft.Data.Sqlite, and runs the caller's SQL unchanged.
using System;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal SqliteConnection Connection;

        public string ConnectionString { get; set; }

        public void Open()
        {
            var options = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            var file = (string)options["Data Source"];
            if (!IO.File.Exists(file))
                throw new InvalidOperationException("No database at " + file);
            Connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = file,
                Mode = SqliteOpenMode.ReadOnly
            }.ToString());
            Connection.Open();
        }

        public void Dispose() => Connection?.Dispose();
    }

    public sealed class OleDbCommand
    {
        private readonly string commandText;
        private readonly OleDbConnection connection;

        public OleDbCommand(string aCommandText, OleDbConnection aConnection)
        {
            commandText = aCommandText;
            connection = aConnection;
        }

        public OleDbDataReader ExecuteReader()
        {
            var command = connection.Connection.CreateCommand();
            command.CommandText = commandText;
            return new OleDbDataReader(command.ExecuteReader());
        }
    }

    public sealed class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader aReader) => reader = aReader;

        public object this[string name] => reader[name];

        public bool Read() => reader.Read();

        public void Dispose() => reader.Dispose();
    }
}
