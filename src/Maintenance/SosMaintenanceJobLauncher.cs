/*
 * Queues SOS maintenance jobs through the inherited JobManager for
 * SosMaintenanceAsyncBackgroundJob to run.
 */
using System;
using Abp.Dependency;
using Abp.Domain.Uow;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Peltafen.Compliance.Agent;

using System.Net.Mime;
using System.Threading.Tasks;
using Abp.MultiTenancy;


namespace Peltafen.Compliance.SosModule.Maintenance
{
    [Abp.MultiTenancy.MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
    public class SosMaintenanceJobLauncher : AgentJobLauncherBase, ITransientDependency
    {
        public async Task EnqueueRecomputeRegisteredAcumulatorsProcessAsync(int tenantId, long userId)
        {
            // The arguments reuse the background job's constants for the task and process names,
            // so queued jobs match its dispatch. The tenant and user travel with the job.
            string jobArgs = JobArgs.Create(tenantId, userId, SosMaintenanceAsyncBackgroundJob.TaskName, SosMaintenanceAsyncBackgroundJob.RecomputeRegisteredAcumulatorsProcess);
            await JobManager.EnqueueAsync(jobArgs);
        }

    }
}
