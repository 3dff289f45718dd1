// Stands in for System.Data.OleDb.OleDbCommand on the Jet engine: hands the Jet SQL to SQLite
// (Mono.Data.Sqlite), rewriting only the statements SQLite cannot read.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Runs Jet SQL on SQLite. ExecuteNonQuery rewrites three Jet forms (Delete * From, Select *
    /// Into and adding a primary key) into SQLite statements, and passes any other text on as
    /// written. ExecuteReader passes all its text on unchanged, so Jet-only syntax there reaches
    /// SQLite as it stands.
    /// </summary>
    public class OleDbCommand : IDisposable
    {
        private static readonly Regex DeleteAll = new Regex(@"^\s*Delete\s+\*\s+From\s", RegexOptions.IgnoreCase);
        private static readonly Regex SelectInto = new Regex(@"^\s*Select\s+\*\s+Into\s+(\w+)\s+From\s+(\w+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex AddPrimaryKey = new Regex(@"^\s*ALTER\s+TABLE\s+(\w+)\s+ADD\s+CONSTRAINT\s+(\w+)\s+PRIMARY\s+KEY\s*\((.+)\)\s*$", RegexOptions.IgnoreCase);

        private static readonly Regex PrimaryKeyConstraint = new Regex(@",\s*CONSTRAINT\s+\w+\s+PRIMARY\s+KEY\s*\([^)]*\)", RegexOptions.IgnoreCase);

        private readonly OleDbConnection m_connection;
        private readonly SqliteCommand m_command;

        /// <summary>
        /// Unlike the public class, which has public constructors, this one is made only through
        /// OleDbConnection.CreateCommand.
        /// </summary>
        internal OleDbCommand(OleDbConnection connection)
        {
            m_connection = connection;
            m_command = connection.Sqlite.CreateCommand();
            Parameters = new OleDbParameterCollection(m_command.Parameters);
        }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters { get; }

        public int ExecuteNonQuery()
        {
            Match match;
            if ((match = SelectInto.Match(CommandText)).Success)
            {
                // Jet creates the new table with the source's columns and types, without its key.
                string columns = PrimaryKeyConstraint.Replace(m_connection.ColumnDefinitions(match.Groups[2].Value), "");
                return executeInTransaction(
                    "CREATE TABLE [" + match.Groups[1].Value + "] (" + columns + ");" +
                    "INSERT INTO [" + match.Groups[1].Value + "] SELECT * FROM [" + match.Groups[2].Value + "]");
            }
            if ((match = AddPrimaryKey.Match(CommandText)).Success)
            {
                // SQLite cannot add a key to a table, so the table is built again with it. As in
                // Jet, this fails when the table already has a primary key or duplicate values.
                string table = match.Groups[1].Value;
                return executeInTransaction(
                    "CREATE TABLE [" + table + "_PrimaryKey] (" + m_connection.ColumnDefinitions(table) +
                    ", CONSTRAINT " + match.Groups[2].Value + " PRIMARY KEY (" + match.Groups[3].Value + "));" +
                    "INSERT INTO [" + table + "_PrimaryKey] SELECT * FROM [" + table + "];" +
                    "DROP TABLE [" + table + "];" +
                    "ALTER TABLE [" + table + "_PrimaryKey] RENAME TO [" + table + "]");
            }
            m_command.CommandText = DeleteAll.Replace(CommandText, "Delete From ");
            return m_command.ExecuteNonQuery();
        }

        public OleDbDataReader ExecuteReader()
        {
            m_command.CommandText = CommandText;
            return new OleDbDataReader(m_command.ExecuteReader());
        }

        public void Dispose()
        {
            m_command.Dispose();
        }

        private int executeInTransaction(string sql)
        {
            using (SqliteTransaction transaction = m_connection.Sqlite.BeginTransaction())
            {
                m_command.CommandText = sql;
                m_command.Transaction = transaction;
                try
                {
                    int result = m_command.ExecuteNonQuery();
                    transaction.Commit();
                    return result;
                }
                finally
                {
                    m_command.Transaction = null;
                }
            }
        }
    }
}
