using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// Builders of whole queries, for the names of one prefix.
    /// </summary>
    public class QueryBuilders
    {
        public QueryBuilders(DbObjectPrefix prefix)
        {
            Prefix = prefix;
        }

        public DbObjectPrefix Prefix { get; }

        public CountQueryBuilder Count { get; } = new CountQueryBuilder();
    }

    public class CountQueryBuilder
    {
        /// <summary>
        /// Counts the table's rows that meet every condition.
        /// </summary>
        public string Query(string table, IEnumerable<string> conditions)
        {
            var where = string.Join(" AND ", conditions);
            return $"SELECT COUNT(*) FROM {table}" + (where.Length == 0 ? "" : " WHERE " + where);
        }
    }
}
