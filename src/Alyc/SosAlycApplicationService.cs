/*
 * Serves a tenant's Alyc operations to clients. One endpoint returns a single operation mapped to
 * a DTO. The other returns a filtered, paged list along with the operation types and products that
 * the tenant's operations use. Each query is limited to the tenant id from the current session, so
 * rows of other tenants are never read. Both methods get their context from the base class's
 * GetDataContextAsync before querying.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Authorization;
using Abp.Dependency;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Abp.UI;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.SosModule.Alyc
{
    /// <summary>
    /// Callers need the Sos.Tenant permission, and the service is marked for the tenant side.
    /// </summary>
    [AbpAuthorize("Sos.Tenant")]
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class SosAlycApplicationService : SosApplicationServiceBase, ISosAlycApplicationService
    {
        [HttpGet]
        public async Task<SosAlycOperacionDto> GetOperacion(string operacionId)
        {
            int tenantId = AbpSession.GetTenantId();

            ComplianceDbContext cntx = await GetDataContextAsync();

            // The lookup matches both the id and the session tenant, so an id that belongs to
            // another tenant gives null and is reported as not found. SingleOrDefaultAsync throws
            // if more than one row matches.
            SosAlycOperacion operacion = await cntx.SosAlycOperaciones.SingleOrDefaultAsync(it => it.Id == operacionId && it.TenantId == tenantId);

            if (operacion == null)
                throw new UserFriendlyException($"No se encontró una operación asociada al identificador {operacionId}");

            return ObjectMapper.Map<SosAlycOperacionDto>(operacion);
        }

        [HttpPost]
        public async Task<SosAlycOperacionListOutput> GetOperacionesForList(SosAlycOperacionListInput input)
        {
            int tenantId = AbpSession.GetTenantId();

            ComplianceDbContext cntx = await GetDataContextAsync();

            // Gathers the distinct operation type ids this tenant's operations use, then loads
            // only those types as id and name pairs. The input filters below are not applied here,
            // so these lists cover all of the tenant's operations, not just the current page.
            long[] optypeids = await cntx.SosAlycOperaciones
                .Where(it => it.TenantId == tenantId)
                .Select(it => it.OperacionTipoId)
                .Distinct()
                .ToArrayAsync();

            Descriptive[] operacionTipos = await cntx.SosOperacionTipos
                .Where(it => it.TenantId == tenantId && optypeids.Contains(it.Id))
                .Select(it => new Descriptive { Id = it.Id, Description = it.Nombre })
                .ToArrayAsync();

            // ProductoId is nullable, so this distinct set can hold null for operations without a
            // product. That entry matches no product row below.
            long?[] productids = await cntx.SosAlycOperaciones
                .Where(it => it.TenantId == tenantId)
                .Select(it => it.ProductoId)
                .Distinct()
                .ToArrayAsync();

            Descriptive[] productos = await cntx.SosProductos
                .Where(it => it.TenantId == tenantId && productids.Contains(it.Id))
                .Select(it => new Descriptive { Id = it.Id, Description = it.Nombre })
                .ToArrayAsync();

            // A null OperacionTipoId or ProductoId in the input turns that filter off. For
            // example, ProductoId 5 with no type keeps every type but only product 5.
            IQueryable<SosAlycOperacionListView> query = cntx.SosAlycOperacionListViews
                .Where(it => it.TenantId == tenantId)
                .Where(it => input.OperacionTipoId == null || it.OperacionTipoId == input.OperacionTipoId)
                .Where(it => input.ProductoId == null || it.ProductoId == input.ProductoId);

            // The count is taken before paging, so TotalCount covers every matching row and not
            // just the page returned.
            int totalCount = await query.CountAsync();

            // Newest operations come first. With SkipCount 20 and MaxResultCount 10, this returns
            // rows 21 to 30 of the sorted set.
            List<SosAlycOperacionListView> items = await query
                .OrderByDescending(it => it.FechaOperacion)
                .Skip(input.SkipCount)
                .Take(input.MaxResultCount)
                .ToListAsync();

            return new SosAlycOperacionListOutput
            {
                TotalCount = totalCount,
                Items = items,
                OperacionTipos = operacionTipos,
                Productos = productos
            };
        }
    }
}
