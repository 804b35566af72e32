using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.EntityFrameworkCore.Uow;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Base of the module's application services.
    /// </summary>
    public abstract class SosApplicationServiceBase : ApplicationService
    {
        /// <summary>
        /// The compliance database of the current unit of work, connected for the session's tenant.
        /// </summary>
        protected Task<ComplianceDbContext> GetTenantComplianceConnectionContext() => UnitOfWorkManager.Current.GetDbContextAsync<ComplianceDbContext>();

        protected Task<ComplianceDbContext> GetDataContextAsync() => GetTenantComplianceConnectionContext();

        protected Task<ComplianceDbContext> GetDbContextAsync() => GetTenantComplianceConnectionContext();

        protected Task<ComplianceDbContext> GetComplianceDbContextAsync() => GetTenantComplianceConnectionContext();

        /// <summary>
        /// The session's tenant; throws outside a tenant.
        /// </summary>
        protected int GetTenantId() => AbpSession.GetTenantId();

        protected Task<int> GetCurrentTenantIdAsync() => Task.FromResult(GetTenantId());

        protected int OpTenantId => GetTenantId();

        protected long OpUserId => AbpSession.GetUserId();

        /// <summary>
        /// The ids of the tenant's operation types with the given names; null (no filter) when none is given.
        /// </summary>
        protected async Task<long[]> GetOperationTypesIds(ComplianceDbContext cntx, int tenantId, List<string> names) =>
            names == null || names.Count == 0 ? null
                : await cntx.SosOperacionTipos.Where(t => t.TenantId == tenantId && names.Contains(t.Nombre)).Select(t => t.Id).ToArrayAsync();

        /// <summary>
        /// The ids of the tenant's products with the given names; null (no filter) when none is given.
        /// </summary>
        protected async Task<long?[]> GetProductsIds(ComplianceDbContext cntx, int tenantId, List<string> names) =>
            names == null || names.Count == 0 ? null
                : await cntx.SosProductos.Where(p => p.TenantId == tenantId && names.Contains(p.Nombre)).Select(p => (long?)p.Id).ToArrayAsync();
    }
}
