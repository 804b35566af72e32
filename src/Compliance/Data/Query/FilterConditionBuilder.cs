using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Microsoft.Data.SqlClient;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A period of dates; a bound left null does not limit it.
    /// </summary>
    public class DateRangeFilter
    {
        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }
    }

    /// <summary>
    /// A condition whose values become parameters of the command it is appended to.
    /// </summary>
    public class FilterCondition
    {
        private readonly Func<Func<object, string>, string> _build;

        public FilterCondition(Func<Func<object, string>, string> build)
        {
            _build = build;
        }

        /// <summary>
        /// The condition's SQL, each value given to parameter, which returns the parameter's name.
        /// </summary>
        public string Build(Func<object, string> parameter) => _build(parameter);

        public static implicit operator FilterCondition(string sql) => new FilterCondition(_ => sql);
    }

    /// <summary>
    /// Builds a WHERE condition for the table of an alias, adding its values as parameters of the
    /// command (@p0, @p1 and on, numbered after those the command has).
    /// </summary>
    public class FilterConditionBuilder
    {
        private readonly string _alias;
        private readonly IDbCommand _command;
        private readonly StringBuilder _condition = new StringBuilder();

        /// <summary>
        /// The table type of a set parameter: one text column, Column1.
        /// </summary>
        public const string SetTypeName = "dbo.StringSet";

        public FilterConditionBuilder(string alias, IDbCommand command)
        {
            _alias = alias;
            _command = command;
        }

        public bool IsEmpty => _condition.Length == 0;

        public static FilterCondition DateRange(string column, DateTime? start, DateTime? end) => new FilterCondition(p =>
            start != null && end != null ? $"{column} BETWEEN {p(start)} AND {p(end)}"
            : start != null ? $"{column} >= {p(start)}"
            : end != null ? $"{column} <= {p(end)}"
            : "1 = 1");

        public static FilterCondition Equal(string column, object value) => new FilterCondition(p => $"{column} = {p(value)}");

        public void AlwaysAppend(FilterCondition condition) => AppendAlways("AND", condition);

        /// <summary>
        /// Appends the condition, after the operator when there is one before it; returns its SQL.
        /// </summary>
        public string AppendAlways(string op, FilterCondition condition)
        {
            var sql = condition.Build(AddParameter);
            _condition.Append(IsEmpty ? sql : $" {op} {sql}");
            return sql;
        }

        /// <summary>
        /// Appends the condition when test holds: true, a number other than zero, a text or a list
        /// that is not empty, or any other value that is not null.
        /// </summary>
        public string AppendIfTrue(string op, object test, FilterCondition condition)
        {
            return IsTrue(test) ? AppendAlways(op, condition) : null;
        }

        /// <summary>
        /// When the value is given, appends the alias's column equal to it (in the period, for a
        /// DateRangeFilter) and returns that condition; a list instead becomes the set parameter
        /// the column names (a SqlSetParamName), whose name it returns; else returns null. The
        /// value is converted to the given type when there is one.
        /// </summary>
        public string AppendIfTrue(string column, object value, Type type = null)
        {
            if (value == null || value is string s && s.Length == 0 || value is ICollection c && c.Count == 0)
                return null;
            if (value is IEnumerable list and not string)
                return AddSetParameter(column, list);
            column = $"{_alias}.{column}";
            FilterCondition condition = value switch
            {
                DateRangeFilter range => DateRange(column, range.Start, range.End),
                _ => new FilterCondition(p => $"{column} = {p(type == null ? value : Convert.ChangeType(value, type))}")
            };
            return AppendAlways("AND", condition);
        }

        public string BuildCondition() => _condition.ToString();

        private static bool IsTrue(object test) => test switch
        {
            null => false,
            bool b => b,
            string s => s.Length > 0,
            ICollection c => c.Count > 0,
            int or long or short or byte or decimal or double or float => Convert.ToDecimal(test) != 0,
            _ => true
        };

        /// <summary>
        /// Adds @name with the values as the rows of its one column, Column1, of the SQL Server
        /// table type SetTypeName; returns the name.
        /// </summary>
        private string AddSetParameter(string name, IEnumerable values)
        {
            var rows = new DataTable();
            rows.Columns.Add("Column1");
            foreach (var value in values)
                rows.Rows.Add(value);
            var parameter = (SqlParameter)_command.CreateParameter();
            parameter.ParameterName = "@" + name;
            parameter.SqlDbType = SqlDbType.Structured;
            parameter.TypeName = SetTypeName;
            parameter.Value = rows;
            _command.Parameters.Add(parameter);
            return name;
        }

        private string AddParameter(object value)
        {
            var parameter = _command.CreateParameter();
            parameter.ParameterName = "@p" + _command.Parameters.Count;
            parameter.Value = value ?? DBNull.Value;
            // SQL Server prepares a command only when its texts have a size.
            if (value is string s)
                parameter.Size = Math.Max(s.Length, 1);
            _command.Parameters.Add(parameter);
            return parameter.ParameterName;
        }
    }
}
