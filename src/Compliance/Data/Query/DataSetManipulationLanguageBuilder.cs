/*
 * Composes SQL SELECT and DELETE text for one IDbCommand from fluent calls. The builder keeps one
 * DmlStatement per name and creates it on first use. Every change rebuilds that statement's text
 * and writes it into CommandText, so the command holds the text of whichever statement changed
 * last. Paging values go in as command parameters. Table, column and condition text is joined in
 * as given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// Builds named SELECT and DELETE statements for one command; the statement last changed is
    /// kept as the command's text, so that the command can be prepared before it runs.
    /// </summary>
    public class DataSetManipulationLanguageBuilder
    {
        private readonly IDbCommand _command;
        /// <summary>
        /// Keyed by statement name and filled only by Get, so the indexer throws
        /// KeyNotFoundException for a name that was never built.
        /// </summary>
        private readonly Dictionary<string, DmlStatement> _statements = new Dictionary<string, DmlStatement>();

        public DataSetManipulationLanguageBuilder(IDbCommand command)
        {
            _command = command;
        }

        public DmlStatement this[string name] => _statements[name];

        /// <summary>
        /// The SELECT statements; Columns starts the one named Select.
        /// </summary>
        public DmlSelects Select => new DmlSelects(this);

        /// <summary>
        /// The DELETE statement named Delete.
        /// </summary>
        public DmlStatement Delete => Get("Delete", "DELETE");

        /// <summary>
        /// Once a statement exists, the verb argument is ignored, so the verb from the first call
        /// for a name stays.
        /// </summary>
        internal DmlStatement Get(string name, string verb)
        {
            if (!_statements.TryGetValue(name, out var statement))
                _statements[name] = statement = new DmlStatement(verb, _command);
            return statement;
        }
    }

    public class DmlSelects
    {
        private readonly DataSetManipulationLanguageBuilder _builder;

        internal DmlSelects(DataSetManipulationLanguageBuilder builder)
        {
            _builder = builder;
        }

        public DmlStatement this[string name] => _builder[name];

        /// <summary>
        /// Every call adds to the same statement named Select, so calling Columns twice keeps both
        /// sets of columns.
        /// </summary>
        public DmlStatement Columns(params string[] columns) => _builder.Get("Select", "SELECT").Columns(columns);
    }

    public class DmlStatement
    {
        private readonly string _verb;
        private readonly IDbCommand _command;
        private readonly List<string> _columns = new List<string>();
        private readonly List<string> _conditions = new List<string>();
        private readonly List<string> _orderBy = new List<string>();
        private string _table;
        private string _offset;

        internal DmlStatement(string verb, IDbCommand command)
        {
            _verb = verb;
            _command = command;
        }

        /// <summary>
        /// From, Where and OrderBy return the statement itself; they only let the fluent chain read
        /// like SQL.
        /// </summary>
        public DmlStatement From => this;

        public DmlStatement Where => this;

        public DmlStatement OrderBy => this;

        /// <summary>
        /// Example: columns Id and Amount, table T, conditions a and b and one order item on T.Id
        /// give SELECT Id, Amount FROM T WHERE (a) AND (b) ORDER BY T.Id followed by the
        /// direction's enum name. A single condition is not put in parentheses. With no columns the
        /// text reads DELETE FROM T.
        /// </summary>
        public string Statement =>
            _verb + (_columns.Count > 0 ? " " + string.Join(", ", _columns) : "") + " FROM " + _table
            + (_conditions.Count > 0 ? " WHERE " + string.Join(" AND ", _conditions.Count > 1 ? _conditions.Select(c => $"({c})") : _conditions) : "")
            + (_orderBy.Count > 0 ? " ORDER BY " + string.Join(", ", _orderBy) : "")
            + _offset;

        public DmlStatement Columns(params string[] columns) => Changed(() => _columns.AddRange(columns));

        public DmlStatement Table(string table) => Changed(() => _table = table);

        /// <summary>
        /// Adds a condition, ANDed with the others; an empty one adds nothing.
        /// </summary>
        public DmlStatement Condition(string condition) => Changed(() =>
        {
            if (!string.IsNullOrWhiteSpace(condition))
                _conditions.Add(condition);
        });

        /// <summary>
        /// Runs then only when test is true; then may call any changing method, and each of those
        /// rewrites the command text.
        /// </summary>
        public DmlStatement If(bool test, Action<DmlStatement> then)
        {
            if (test)
                then(this);
            return this;
        }

        public DmlStatement Item(SortDirections direction, string table, string column) => Changed(() => _orderBy.Add($"{table}.{column} {direction}"));

        /// <summary>
        /// Skips the first rows and takes the next ones; needs an ORDER BY.
        /// </summary>
        public DmlStatement OffsetRows(int skip, int take) => Changed(() =>
            _offset = $" OFFSET {AddParameter("@OffsetRows", skip)} ROWS FETCH NEXT {AddParameter("@FetchRows", take)} ROWS ONLY");

        /// <summary>
        /// Creates an Int32 parameter on the command and returns its name, so the name is placed in
        /// the SQL text and the value stays out of it.
        /// </summary>
        private string AddParameter(string name, int value)
        {
            var parameter = _command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = DbType.Int32;
            parameter.Value = value;
            _command.Parameters.Add(parameter);
            return name;
        }

        /// <summary>
        /// Rebuilds the whole statement after every change, even a Condition that added nothing, so
        /// CommandText always matches this statement's latest state.
        /// </summary>
        private DmlStatement Changed(Action change)
        {
            change();
            _command.CommandText = Statement;
            return this;
        }
    }
}
