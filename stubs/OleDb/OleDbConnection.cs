// Stands in for System.Data.OleDb.OleDbConnection with the Jet engine behind it (Mono does not
// implement OleDb): takes the Jet connection string and opens its Data Source as a SQLite file
// through Mono.Data.Sqlite.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite = new SqliteConnection();

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return Sqlite.State; }
        }

        public void Open()
        {
            var jet = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            Sqlite.ConnectionString = new SqliteConnectionStringBuilder { DataSource = (string)jet["Data Source"] }.ConnectionString;
            Sqlite.Open();
        }

        public void Close()
        {
            Sqlite.Close();
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(this);
        }

        /// <summary>
        /// "tables" and "columns" come back in the OLE DB shape: TABLE_CATALOG, TABLE_SCHEMA,
        /// TABLE_NAME, then TABLE_TYPE or COLUMN_NAME.
        /// </summary>
        public DataTable GetSchema(string collectionName)
        {
            return Sqlite.GetSchema(collectionName);
        }

        /// <summary>
        /// The column list of a table as it was created, e.g. "[Index] INT, CRC INT".
        /// </summary>
        internal string ColumnDefinitions(string tableName)
        {
            using (SqliteCommand command = Sqlite.CreateCommand())
            {
                command.CommandText = "SELECT sql FROM sqlite_master WHERE type='table' AND name=@name";
                command.Parameters.AddWithValue("@name", tableName);
                var sql = command.ExecuteScalar() as string;
                if (sql == null)
                    throw new InvalidOperationException("The table '" + tableName + "' does not exist.");
                int open = sql.IndexOf('(');
                return sql.Substring(open + 1, sql.LastIndexOf(')') - open - 1);
            }
        }
    }
}
