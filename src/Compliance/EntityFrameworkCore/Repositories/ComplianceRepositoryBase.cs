using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.EntityFrameworkCore;
using Abp.EntityFrameworkCore.Repositories;

namespace Peltafen.Compliance.EntityFrameworkCore.Repositories
{
    /// <summary>
    /// Base of the platform's repositories: an entity's repository on the current unit of work's
    /// ComplianceDbContext.
    /// </summary>
    public abstract class ComplianceRepositoryBase<TEntity, TPrimaryKey> : EfCoreRepositoryBase<ComplianceDbContext, TEntity, TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>
    {
        protected ComplianceRepositoryBase() : base(IocManager.Instance.Resolve<IDbContextProvider<ComplianceDbContext>>())
        {
        }
    }
}
