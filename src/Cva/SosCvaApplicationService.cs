/*
 * Serves tenant-side reads of CVA operations to users with the Sos.Tenant permission. GetOperacion
 * returns one operation as a DTO, and only if it belongs to the session's operating tenant.
 * GetOperacionesForList runs a base query, a visibility filter and local filters in turn. It then
 * counts the result and returns a page sorted by creation time, newest first.
 */
using Abp.Authorization;
using Abp.MultiTenancy;
using Abp.UI;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.SosModule.Cva;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Cva
{
    [Abp.MultiTenancy.MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
    [AbpAuthorize("Sos.Tenant")]
    public class SosCvaApplicationService : SosApplicationServiceBase, ISosCvaApplicationSevice
    {
        public SosCvaApplicationService() { }

        [HttpGet]
        public async Task<SosCvaOperacionDto> GetOperacion(string operacionId)
        {
            var cntx = await GetComplianceDbContextAsync();

            var operacion = await cntx.SosCvaOperacion.FirstOrDefaultAsync(x => x.Id == operacionId && x.TenantId == this.OpTenantId);
            // An unknown id, or one of another tenant, is answered as an operation not found.
            if (operacion == null)
                throw new UserFriendlyException($"No se encontró una operación asociada al identificador {operacionId}");
            // TransaccionTs is set to null on the entity before the DTO is constructed from it.
            operacion.TransaccionTs = null;
            return new SosCvaOperacionDto(operacion);
        }

        [HttpPost]
        public async Task<SosCvaOperacionListOutput> GetOperacionesForList(SosCvaOperacionListInput input)
        {
            var cntx = await GetComplianceDbContextAsync();

            // Each stage takes the previous query. The visibility filter applies to the caller's
            // user id and the own-transactions flag.
            var results = SosCvaOperacionListView.BaseQuery(cntx, input.TenantId, input.Filter, input.OnlyOwnTransactions, this.OpUserId);
            results = SosCvaOperacionListView.VisibilitySettingsEnforcerFilter(cntx, results, this.OpUserId, input.OnlyOwnTransactions);
            results = SosCvaOperacionListView.LocalFilters(cntx, results, input);

            // Counting before Skip/Take makes TotalCount the full number of matches.
            int totalCount = await results.CountAsync();

            // Sorting before paging keeps pages in order. For example, skip 0 with take 25 returns
            // the 25 most recently created operations.
            var entities = await results.OrderByDescending(x => x.CreationTime).Skip(input.FilterSkipCount).Take(input.MaxResultCount).ToListAsync();

            var output = new SosCvaOperacionListOutput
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
