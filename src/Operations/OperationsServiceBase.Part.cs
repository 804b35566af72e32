using System.Linq;
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.SosModule.Operations
{
    public abstract partial class OperationsServiceBase
    {
        /// <summary>
        /// The tenant's entities of a kind, in the current unit of work's database.
        /// </summary>
        protected TenantRepositoryService<T> CreateRepositoryService<T>(int tenantId) where T : class, IMustHaveTenant =>
            new TenantRepositoryService<T>(CurrentUnitOfWork.GetDbContext<ComplianceDbContext>().Set<T>().IgnoreQueryFilters().Where(e => e.TenantId == tenantId));

        protected sealed record TenantRepositoryService<T>(IQueryable<T> Collection);
    }
}
