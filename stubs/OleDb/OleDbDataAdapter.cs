// Stands in for System.Data.OleDb.OleDbDataAdapter and OleDbCommandBuilder on the Jet engine:
// fill and update through Mono.Data.Sqlite's SqliteDataAdapter and SqliteCommandBuilder.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Wraps a SqliteDataAdapter. Unlike the public OleDb classes, InsertCommand, UpdateCommand and
    /// the builder's Get…Command calls take and return SqliteCommand, not OleDbCommand.
    /// </summary>
    public class OleDbDataAdapter : IDisposable
    {
        internal readonly SqliteDataAdapter Sqlite;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            Sqlite = new SqliteDataAdapter(selectCommandText, selectConnection.Sqlite);
        }

        public SqliteCommand InsertCommand
        {
            get { return Sqlite.InsertCommand; }
            set { Sqlite.InsertCommand = value; }
        }

        public SqliteCommand UpdateCommand
        {
            get { return Sqlite.UpdateCommand; }
            set { Sqlite.UpdateCommand = value; }
        }

        public int Fill(DataSet dataSet)
        {
            return Sqlite.Fill(dataSet);
        }

        public int Update(DataSet dataSet)
        {
            return Sqlite.Update(dataSet);
        }

        public void Dispose()
        {
            Sqlite.Dispose();
        }
    }

    public class OleDbCommandBuilder : IDisposable
    {
        private readonly SqliteCommandBuilder m_builder;

        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            m_builder = new SqliteCommandBuilder(adapter.Sqlite);
        }

        public SqliteCommand GetInsertCommand()
        {
            return m_builder.GetInsertCommand();
        }

        public SqliteCommand GetUpdateCommand()
        {
            return m_builder.GetUpdateCommand();
        }

        public void Dispose()
        {
            m_builder.Dispose();
        }
    }
}
