using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    public static class ComplianceUnitOfWorkExtensions
    {
        /// <summary>
        /// The unit of work's context of that type.
        /// </summary>
        public static TDbContext GetDbContext<TDbContext>(this IActiveUnitOfWork unitOfWork) where TDbContext : DbContext
            => Abp.EntityFrameworkCore.Uow.UnitOfWorkExtensions.GetDbContext<TDbContext>(unitOfWork);

        /// <summary>
        /// The unit of work's context, working for the given tenant for the rest of the unit of work.
        /// </summary>
        public static Task<TDbContext> GetDbContextAsync<TDbContext>(this IActiveUnitOfWork unitOfWork, int? tenantId) where TDbContext : DbContext
        {
            unitOfWork.SetTenantId(tenantId);
            return Task.FromResult(unitOfWork.GetDbContext<TDbContext>());
        }

        /// <summary>
        /// Runs the query on the unit of work's accumulator context, for the given tenant.
        /// </summary>
        public static async Task<T> GetAcumulators<T>(this IActiveUnitOfWork unitOfWork, int tenantId, Func<ComplianceDbContext, Task<T>> query)
        {
            using (unitOfWork.SetTenantId(tenantId))
            {
                return await query(unitOfWork.GetDbContext<ComplianceDbContext>());
            }
        }

        /// <summary>
        /// The compliance database of the current unit of work.
        /// </summary>
        public static ComplianceDbContext CurrentDbContext()
            => IocManager.Instance.Resolve<IUnitOfWorkManager>().Current.GetDbContext<ComplianceDbContext>();

        /// <summary>
        /// The rows of an entity (whatever its key) in the unit of work's compliance database.
        /// </summary>
        public static UnitOfWorkRepository<TEntity> GetRepository<TEntity, TKey>(this IActiveUnitOfWork unitOfWork) where TEntity : class
            => new UnitOfWorkRepository<TEntity>(unitOfWork.GetDbContext<ComplianceDbContext>().Set<TEntity>());
    }

    public class UnitOfWorkRepository<TEntity> where TEntity : class
    {
        private readonly DbSet<TEntity> _table;

        public UnitOfWorkRepository(DbSet<TEntity> table)
        {
            _table = table;
        }

        public IQueryable<TEntity> GetAll() => _table;

        public Task<List<TEntity>> GetAllListAsync() => _table.ToListAsync();
    }
}
