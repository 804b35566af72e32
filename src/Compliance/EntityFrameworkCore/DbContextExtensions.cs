using System;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.Uow;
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

        /// <summary>
        /// The unit of work's context, working for the given tenant for the rest of the unit of work.
        /// </summary>
        public static Task<TDbContext> GetDbContextAsync<TDbContext>(this IActiveUnitOfWork unitOfWork, int? tenantId) where TDbContext : DbContext
        {
            unitOfWork.SetTenantId(tenantId);
            return UnitOfWorkExtensions.GetDbContextAsync<TDbContext>(unitOfWork);
        }

        /// <summary>
        /// Runs the query on the unit of work's accumulator context, for the given tenant.
        /// </summary>
        public static async Task<T> GetAcumulators<T>(this IActiveUnitOfWork unitOfWork, int tenantId, Func<ComplianceDbContext, Task<T>> query)
        {
            using (unitOfWork.SetTenantId(tenantId))
            {
                return await query(UnitOfWorkExtensions.GetDbContext<ComplianceDbContext>(unitOfWork));
            }
        }
    }
}
