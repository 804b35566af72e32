using System.Data;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// The prefixes that keep the names the builders make apart: Pe for a query's parameters, Op
    /// for an operation's.
    /// </summary>
    public enum DbObjectPrefix
    {
        Pe,
        Op
    }

    public enum SortDirections
    {
        ASC,
        DESC
    }

    public static class DbApi
    {
        /// <summary>
        /// The name of a parameter: the prefix, the name and, when given, the separator and the
        /// index; '@' first when withAt (@PeAlertCode).
        /// </summary>
        public static string SqlSetParamName(DbObjectPrefix prefix, string name, object index, string separator, bool withAt)
        {
            return (withAt ? "@" : "") + prefix + name + (index == null ? "" : separator + index);
        }
    }

    public static class DbCommandExtensions
    {
        /// <summary>
        /// Adds @name with the number the text holds.
        /// </summary>
        public static IDbDataParameter AddLongParameter(this IDbCommand command, string name, string value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = "@" + name;
            parameter.DbType = DbType.Int64;
            parameter.Value = long.Parse(value);
            command.Parameters.Add(parameter);
            return parameter;
        }
    }
}
