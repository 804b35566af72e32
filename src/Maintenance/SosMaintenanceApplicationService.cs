/*
 * Lets a tenant user request a recompute of registered accumulators. The request is queued through
 * SosMaintenanceJobLauncher and the recompute itself runs in the background job.
 */
using Abp.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Peltafen.Compliance.SosModule.Maintenance;

namespace Peltafen.Compliance.SosModule.Maintenance
{
    [Abp.MultiTenancy.MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
    [AbpAuthorize]
    public class SosMaintenanceApplicationService : SosApplicationServiceBase, ISosMaintenanceApplicationService
    {
        private readonly SosMaintenanceJobLauncher _maintenanceJobLauncher;

        public SosMaintenanceApplicationService(SosMaintenanceJobLauncher maintenanceJobLauncher)
        {
            _maintenanceJobLauncher = maintenanceJobLauncher;
        }

        /// <summary>
        /// On top of the class-wide login check, this action requires the Sos.Tenant.Management
        /// permission.
        /// </summary>
        [HttpPost]
        [AbpAuthorize("Sos.Tenant.Management")]
        public async Task RecomputeRegisteredAcumulators()
        {
            // The tenant and user come from the session. Reading .Value throws
            // InvalidOperationException if either one is null.
            await _maintenanceJobLauncher.EnqueueRecomputeRegisteredAcumulatorsProcessAsync(AbpSession.TenantId.Value, AbpSession.UserId.Value);
        }
    }
}
