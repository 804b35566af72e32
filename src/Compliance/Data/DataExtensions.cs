using System;
using System.Linq.Expressions;
using System.Reflection;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// The type of a value in SQL.
    /// </summary>
    public enum DataType
    {
        String,
        Integer,
        Decimal
    }

    /// <summary>
    /// The kinds of the platform's entities, as the SQL functions take them.
    /// </summary>
    public enum ComplianceEntityTypes
    {
        Transaction = 1
    }

    public static class DataExtensions
    {
        public static bool HasText(this string value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// Sets the navigation property to the entity whose key the foreign-key column holds (null
        /// when the column is null or no entity has that key).
        /// </summary>
        public static void PopulateProperty<TEntity, TProperty, TKey>(this TEntity entity, Expression<Func<TEntity, TProperty>> property, Expression<Func<TEntity, TKey>> foreignKey)
            where TProperty : class
        {
            object key = foreignKey.Compile()(entity);
            using var db = new ComplianceDbContext();
            var value = key == null ? null : db.Find(typeof(TProperty), key);
            ((PropertyInfo)((MemberExpression)property.Body).Member).SetValue(entity, value);
        }
    }
}
