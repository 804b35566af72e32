/*
 * Serves reads of CONCESIONARIOS operations on the tenant side to callers holding the Sos.Tenant
 * permission. GetOperacion fetches one operation, limited to the session's operating tenant, and
 * returns it as a DTO. GetOperacionesForList builds a query in three filtering stages, counts the
 * matches, and returns one page ordered newest first. Each call gets its compliance context from
 * the base class.
 */
using Abp.Authorization;
using Abp.MultiTenancy;
using Abp.UI;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    [Abp.MultiTenancy.MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
    [AbpAuthorize("Sos.Tenant")]
    public class SosConcesionariosApplicationService : SosApplicationServiceBase, ISosConcesionariosApplicationService
    {
        public SosConcesionariosApplicationService() { }

        [HttpGet]
        public async Task<SosConcesionariosOperacionDto> GetOperacion(string operacionId)
        {
            var cntx = await GetComplianceDbContextAsync();

            var operacion = await cntx.SosConcesionariosOperacion.FirstOrDefaultAsync(x => x.Id == operacionId && x.TenantId == this.OpTenantId);
            // An unknown id, or one of another tenant, is answered as an operation not found.
            if (operacion == null)
                throw new UserFriendlyException($"No se encontró una operación asociada al identificador {operacionId}");
            // TransaccionTs is cleared on the loaded entity, so the DTO is built from an entity
            // whose TransaccionTs is already null.
            operacion.TransaccionTs = null;
            return new SosConcesionariosOperacionDto(operacion);
        }

        [HttpPost]
        public async Task<SosConcesionariosOperacionListOutput> GetOperacionesForList(SosConcesionariosOperacionListInput input)
        {
            var cntx = await GetComplianceDbContextAsync();

            // The query is built in order: BaseQuery from the request's tenant, filter and
            // own-transactions flag, then the visibility filter for the calling user, then the
            // list-specific filters. Each stage narrows the result of the stage before it.
            var results = SosConcesionariosOperacionListView.BaseQuery(cntx, input.TenantId, input.Filter, input.OnlyOwnTransactions, this.OpUserId);
            results = SosConcesionariosOperacionListView.VisibilitySettingsEnforcerFilter(cntx, results, this.OpUserId, input.OnlyOwnTransactions);
            results = SosConcesionariosOperacionListView.LocalFilters(cntx, results, input);

            // The count is taken before paging, so TotalCount covers every filtered row, not just
            // the returned page.
            int totalCount = await results.CountAsync();

            // Ordering comes before Skip/Take so pages run from the newest creation time. For
            // example, FilterSkipCount 20 with MaxResultCount 10 returns the 21st to 30th newest
            // rows.
            var entities = await results.OrderByDescending(x => x.CreationTime).Skip(input.FilterSkipCount).Take(input.MaxResultCount).ToListAsync();

            // SkipCount echoes FilterSkipCount, which is the value actually applied to the query.
            var output = new SosConcesionariosOperacionListOutput
            {
                MaxResultCount = input.MaxResultCount,
                SkipCount = input.FilterSkipCount,
                TotalCount = totalCount,
                Items = entities,
            };

            return output;
        }
    }
}
