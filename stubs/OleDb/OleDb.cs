// Stand-in for the OLE DB provider, compiled into DorvaDex only when the build is not on Windows:
// Mono's System.Data.OleDb is not implemented. It holds just the members that
// OperationsTypeManager's StaticListManager calls, and hands the language database on to SQLite
// through Mono.Data.Sqlite, so there the language database is an SQLite file.
using System;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal class OleDbConnection : IDisposable
    {
        internal SqliteConnection Connection { get; private set; }

        /// <summary>
        /// Opens the file named by the connection string's Data Source; like the real provider,
        /// a missing file fails to open.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder dcsb = new DbConnectionStringBuilder();
            dcsb.ConnectionString = connectionString;
            Connection = new SqliteConnection("Data Source=" + dcsb["Data Source"] + ";FailIfMissing=True");
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    internal class OleDbCommand : IDisposable
    {
        private SqliteCommand command;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            command = new SqliteCommand(commandText, connection.Connection);
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(command.ExecuteReader());
        }

        public void Dispose()
        {
            command.Dispose();
        }
    }

    internal class OleDbDataReader : IDisposable
    {
        private SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader sqliteDataReader)
        {
            reader = sqliteDataReader;
        }

        public int GetOrdinal(string name)
        {
            return reader.GetOrdinal(name);
        }

        public bool Read()
        {
            return reader.Read();
        }

        public string GetString(int ordinal)
        {
            return reader.GetString(ordinal);
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
