/*
 * Runs SOS maintenance work in the background. Each job carries a process name, and ExecuteAsync
 * dispatches on that name to the matching routine.
 */
using Abp.Dependency;
using System.Threading.Tasks;
using System;
using Peltafen.Compliance.Agent;
using Abp.MultiTenancy;
using Abp.Domain.Uow;

using Peltafen.Compliance.SosModule.Universal;
using Newtonsoft.Json;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Configuration;
using System.Dynamic;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Maintenance;


namespace Peltafen.Compliance.SosModule.Maintenance
{
    [Abp.MultiTenancy.MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
    public partial class SosMaintenanceAsyncBackgroundJob : AgentAsyncBackgroundJobBase<JobArgs>, ITransientDependency
    {
        /// <summary>
        /// SosMaintenanceJobLauncher writes TaskName and RecomputeRegisteredAcumulatorsProcess into
        /// JobArgs. If one is renamed here, jobs queued with the old value fall to the default
        /// branch.
        /// </summary>
        public const string TaskName = "SosMaintenanceBackgroundJob";
        public const string ProcessArgName = "SosMaintenanceProcess";

        public const string RecomputeRegisteredAcumulatorsProcess = "RecomputeRegisteredAcumulators";

        public override async Task ExecuteAsync(JobArgs args)
        {
            // The process name is matched by exact string equality against the constant.
            var process = args.GetProcess();
            switch (process)
            {
                case RecomputeRegisteredAcumulatorsProcess:
                    await RecomputeRegisteredAcumulators(args);
                    break;
                // An unknown process name is ignored, and the job completes without doing work or
                // raising an error.
                default:
                    break;
            }
            await Task.CompletedTask;
        }
    }
}
