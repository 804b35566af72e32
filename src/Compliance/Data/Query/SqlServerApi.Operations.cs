using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// Runs statements on one SQL Server connection, opened when first needed. Parameters are added
    /// to CurrentCommand while a statement is built; running it starts a new CurrentCommand, in the
    /// open transaction if there is one.
    /// </summary>
    public partial class SqlServerApi
    {
        private SqlTransaction _transaction;

        public SqlServerApi(SqlConnection connection)
        {
            Connection = connection;
            Connection.InfoMessage += (sender, e) => Messages.Add(e.Message);
            CurrentCommand = NewCommand();
        }

        public SqlConnection Connection { get; }

        /// <summary>
        /// The command being built: builders add their parameters to it.
        /// </summary>
        public SqlCommand CurrentCommand { get; private set; }

        /// <summary>
        /// The server's informational messages (PRINT and the like) received so far.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// A new statement builder whose parameters go to CurrentCommand.
        /// </summary>
        public DataSetManipulationLanguageBuilder DataSetManipulationLanguageBuilder => new DataSetManipulationLanguageBuilder(CurrentCommand);

        public QueryBuilders QueryBuilders(DbObjectPrefix prefix) => new QueryBuilders(prefix);

        public string SqlSetParamName(DbObjectPrefix prefix, string name, object index, string separator) => DbApi.SqlSetParamName(prefix, name, index, separator, false);

        /// <summary>
        /// The name of a parameter that has the same name wherever it is used, with '@' when withAt.
        /// </summary>
        public string BuildInvariantParameter(DbObjectPrefix prefix, string name, bool withAt) => DbApi.SqlSetParamName(prefix, name, null, null, withAt);

        public SqlParameter VariableParameter(string name, object value) => new SqlParameter(name, value ?? DBNull.Value);

        public void BeginTransaction()
        {
            Open();
            _transaction = Connection.BeginTransaction();
            CurrentCommand.Transaction = _transaction;
        }

        public void Commit()
        {
            _transaction.Commit();
            _transaction = null;
        }

        /// <summary>
        /// Commits what is pending and closes the connection.
        /// </summary>
        public void AcceptChanges()
        {
            _transaction?.Commit();
            _transaction = null;
            Connection.Close();
        }

        public int ExecuteNonQuery(string statement, params SqlParameter[] parameters) => Take(statement, parameters).ExecuteNonQuery();

        public SqlDataReader ExecuteReader(string statement) => Take(statement).ExecuteReader();

        public Task<SqlDataReader> ExecuteReaderAsync(string statement) => Take(statement).ExecuteReaderAsync();

        public T ExecuteScalar<T>(string statement) => (T)Convert.ChangeType(Take(statement).ExecuteScalar(), typeof(T));

        /// <summary>
        /// Runs the query with the parameters given as name, value pairs (names without '@');
        /// returns the first column of the first row.
        /// </summary>
        public object NQueryExecuteScalar(string query, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
                CurrentCommand.Parameters.Add(VariableParameter("@" + namesAndValues[i], namesAndValues[i + 1]));
            return Take(query).ExecuteScalar();
        }

        /// <summary>
        /// CurrentCommand with the statement and parameters, ready to run; a new one takes its place.
        /// </summary>
        private SqlCommand Take(string statement, params SqlParameter[] parameters)
        {
            var command = CurrentCommand;
            command.CommandText = statement;
            command.Parameters.AddRange(parameters);
            Open();
            CurrentCommand = NewCommand();
            return command;
        }

        private void Open()
        {
            if (Connection.State != ConnectionState.Open)
                Connection.Open();
        }

        private SqlCommand NewCommand()
        {
            var command = Connection.CreateCommand();
            command.Transaction = _transaction;
            return command;
        }
    }
}
