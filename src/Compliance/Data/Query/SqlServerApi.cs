using System;
using System.Data;
using Microsoft.Data.SqlClient;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// Runs SQL Server statements on a connection, which it opens when first needed.
    /// </summary>
    public class SqlServerApi : IDisposable
    {
        public SqlServerApi(SqlConnection connection)
        {
            Connection = connection;
        }

        public SqlConnection Connection { get; }

        /// <summary>
        /// The command last built.
        /// </summary>
        public SqlCommand CurrentCommand { get; private set; }

        /// <summary>
        /// Runs the query with the parameters given as name, value pairs (names without '@');
        /// returns the first column of the first row.
        /// </summary>
        public object NQueryExecuteScalar(string query, params object[] namesAndValues)
        {
            CurrentCommand = Connection.CreateCommand();
            CurrentCommand.CommandText = query;
            for (int i = 0; i < namesAndValues.Length; i += 2)
                CurrentCommand.Parameters.AddWithValue("@" + namesAndValues[i], namesAndValues[i + 1] ?? DBNull.Value);

            if (Connection.State != ConnectionState.Open)
                Connection.Open();

            return CurrentCommand.ExecuteScalar();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
