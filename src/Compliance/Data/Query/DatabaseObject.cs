using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// An operation table in a query, under its alias: its variables (named SQL expressions, read as
    /// {VAR:name}) and the WHERE clause built for it.
    /// </summary>
    public class DatabaseObject
    {
        public DatabaseObject()
        {
            WhereClause = new WhereClause(Variables);
        }

        public string Alias { get; set; }

        public DataObject DataObject { get; set; } = new DataObject();

        public Dictionary<string, OperationVariableExpression> Variables { get; } = new Dictionary<string, OperationVariableExpression>();

        public WhereClause WhereClause { get; }

        public OperationVariableExpression BuildOperationVariableExpression(object value, DataType dataType = DataType.String) =>
            new OperationVariableExpression(value, dataType);
    }

    /// <summary>
    /// The data object (kind of table) a database object is.
    /// </summary>
    public class DataObject
    {
        public long DatId { get; set; }
    }

    /// <summary>
    /// An operation whose accumulable id may come from an environment person or a declaration.
    /// </summary>
    public class OperationWithIdAcumulableBase : DatabaseObject
    {
        public string EnvIdfind { get; set; }

        public long? EnvIdId { get; set; }

        public string EnvIdCol { get; set; }

        public string DecIdfind { get; set; }

        public long? DecIdId { get; set; }

        public string DecIdCol { get; set; }

        public string EnvironmentPersonIdColumn { get; set; }

        public string DeclarationIdColumn { get; set; }
    }

    public static class SuspiciousOperationModule
    {
        public const long Transaction_dat_id = 1;

        /// <summary>
        /// The alert transactions table (OpdTable); UnnestWithParameterizableValuesSql lists its rows,
        /// with {VAR:alias}, {VAR:table} and a {VAR:column} for each column it reads.
        /// </summary>
        public class TransaccionAlertaOperationMetadata : DatabaseObject
        {
            public string TraBatchIdColumn { get; set; }

            public string OpdTable { get; set; }

            public string UnnestWithParameterizableValuesSql { get; set; }
        }
    }

    /// <summary>
    /// A variable's expression: SQL text as given, other values as invariant literals.
    /// </summary>
    public class OperationVariableExpression
    {
        public OperationVariableExpression(object value, DataType dataType)
        {
            Value = value;
            DataType = dataType;
        }

        public object Value { get; }

        public DataType DataType { get; }

        public string Sql => Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The variables of an operation: each name gives its SQL, or {VAR:name} while it is not defined.
    /// </summary>
    public class MetadataVariables
    {
        private readonly IDictionary<string, OperationVariableExpression> _variables;

        public MetadataVariables(IDictionary<string, OperationVariableExpression> variables)
        {
            _variables = variables;
        }

        public string this[string name] => _variables.TryGetValue(name, out var v) ? v.Sql : $"{{VAR:{name}}}";

        public bool Contains(string name) => _variables.ContainsKey(name);

        public void Set(string name, string sql) => _variables[name] = new OperationVariableExpression(sql, DataType.String);
    }

    public enum DesignTimeParameter
    {
        Parameterize,
        KeepStatic
    }

    /// <summary>
    /// SQL with {VAR:name} placeholders and the SQL of each name.
    /// </summary>
    public class SqlExpressionVariable
    {
        public SqlExpressionVariable(string sql, IDictionary<string, string> variables = null, DesignTimeParameter design = DesignTimeParameter.Parameterize)
        {
            Sql = sql;
            Variables = variables ?? new Dictionary<string, string>();
            Design = design;
        }

        public string Sql { get; }

        public IDictionary<string, string> Variables { get; }

        public DesignTimeParameter Design { get; }

        public override string ToString() => Resolve(Sql, Variables);

        /// <summary>
        /// Replaces each {VAR:name} whose name has a value; others stay.
        /// </summary>
        public static string Resolve(string sql, IDictionary<string, string> values) =>
            Regex.Replace(sql, @"\{VAR:([^}]+)\}", m => values.TryGetValue(m.Groups[1].Value, out var v) ? v : m.Value);
    }

    /// <summary>
    /// A condition: left, operator and right side, opened by clause and closed by after.
    /// </summary>
    public class Predicate
    {
        public Predicate(object left, string @operator = null, object right = null, string clause = null, string after = null)
        {
            Left = left;
            Operator = @operator;
            Right = right;
            Clause = clause;
            After = after;
        }

        public object Left { get; }

        public string Operator { get; }

        public object Right { get; }

        public string Clause { get; }

        public string After { get; }

        public override string ToString() => Clause + WhereClause.Join(Left?.ToString(), Operator, Right?.ToString()) + After;
    }

    /// <summary>
    /// The WHERE conditions of an operation, in the order added: connector, term, left and right
    /// predicate. The first goes without its connector, and so does one whose left predicate opens
    /// with its own clause. Its text resolves the operation's variables. Values go as Parameters.
    /// </summary>
    public class WhereClause
    {
        private readonly List<string> _entries = new List<string>();
        private readonly IDictionary<string, OperationVariableExpression> _variables;

        public WhereClause(IDictionary<string, OperationVariableExpression> variables)
        {
            _variables = variables;
        }

        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public void AddPredicate(Predicate predicate) => AddPredicate(null, null, predicate);

        public void AddPredicate(string connector, string term, Predicate left, Predicate right = null) =>
            _entries.Add(Join(_entries.Count == 0 || left?.Clause != null ? null : connector, term, left?.ToString(), right?.ToString()));

        public override string ToString() =>
            SqlExpressionVariable.Resolve(Join(_entries.ToArray()), _variables.ToDictionary(v => v.Key, v => v.Value.Sql));

        internal static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
    }
}
