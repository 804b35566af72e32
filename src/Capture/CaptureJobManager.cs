using System;
using Hangfire;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Capture
{
    /// <summary>
    /// The recurring capture job of a tenant's configuration on Hangfire.
    /// </summary>
    public class CaptureJobManager : IDisposable
    {
        private readonly int _tenantId;
        private readonly SosCaptureConfiguration _config;

        public CaptureJobManager(int tenantId, SosCaptureEntityKinds kind, SosCaptureConfiguration config)
        {
            _tenantId = tenantId;
            _config = config;
        }

        /// <summary>
        /// Every minute the launcher enqueues the capture, which imports what was dropped since.
        /// </summary>
        public void ScheduleJob(long userId)
        {
            var jobUrn = AgentJobLauncherBase.GetJobUrn(_tenantId, _config);
            long configId = _config.Id;
            int tenantId = _tenantId;

            RecurringJob.AddOrUpdate<CaptureJobLauncher>(jobUrn, l => l.LaunchCaptureBackgroundJob(tenantId, userId, jobUrn, configId), Cron.Minutely(), AgentJobLauncherBase.GetRecurringJobOptions());
        }

        public void UnscheduleJob()
        {
            RecurringJob.RemoveIfExists(AgentJobLauncherBase.GetJobUrn(_tenantId, _config));
        }

        public void Dispose()
        {
        }
    }
}
