// Stands in for System.Data.OleDb.OleDbParameterCollection on the Jet engine: the values for
// the "?" placeholders, handed to SQLite (Mono.Data.Sqlite) by position.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbParameterCollection
    {
        private readonly SqliteParameterCollection m_parameters;

        internal OleDbParameterCollection(SqliteParameterCollection parameters)
        {
            m_parameters = parameters;
        }

        /// <summary>
        /// As in Jet, a parameter is bound by its place, so its name is not handed on.
        /// </summary>
        public SqliteParameter AddWithValue(string parameterName, object value)
        {
            return m_parameters.AddWithValue(null, value);
        }
    }
}
