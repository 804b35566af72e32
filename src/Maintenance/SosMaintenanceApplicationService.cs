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
        public SosMaintenanceApplicationService(SosMaintenanceJobLauncher maintenanceJobLauncher)
        {

        }

        /// <summary>
        /// Tenant-side only, and callers need the management permission on top of the class-level
        /// authorization.
        /// </summary>
        [HttpPost]
        [AbpAuthorize("Sos.Tenant.Management")]
        public async Task RecomputeRegisteredAcumulators()
        {
            await Task.CompletedTask;
        }
    }
}
