using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    public static class DbContextExtensions
    {
        /// <summary>
        /// The table the entity is stored in.
        /// </summary>
        public static string GetTableName<TEntity>(this DbContext dbContext) =>
            dbContext.Model.FindEntityType(typeof(TEntity)).GetTableName();
    }
}
