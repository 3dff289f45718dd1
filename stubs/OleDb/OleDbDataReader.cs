// Stands in for System.Data.OleDb.OleDbDataReader on the Jet engine: reads the rows of a SQLite
// query (Mono.Data.Sqlite).
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader m_reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            m_reader = reader;
        }

        public object this[string name]
        {
            get { return m_reader[name]; }
        }

        public bool Read()
        {
            return m_reader.Read();
        }

        public void Dispose()
        {
            m_reader.Dispose();
        }
    }
}
