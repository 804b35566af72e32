using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Domain.Entities;
using Hangfire;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Data.Capture;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Base of the classes that launch the agent's jobs.
    /// </summary>
    public abstract class AgentJobLauncherBase
    {
        public AgentJobManager JobManager { get; set; }

        public IConfiguration Configuration { get; set; }

        /// <summary>
        /// Id of the tenant's recurring job for a configuration.
        /// </summary>
        public static string GetRecurringJobId(int tenantId, IEntity<long> config) => $"{tenantId}.{config.GetType().Name}.{config.Id}";

        /// <summary>
        /// Name Hangfire keeps the recurring job under.
        /// </summary>
        public static string GetJobUrn(int tenantId, IEntity<long> config) => $"urn:{GetRecurringJobId(tenantId, config)}";

        public static RecurringJobOptions GetRecurringJobOptions() => new RecurringJobOptions { TimeZone = TimeZoneInfo.Local };

        /// <summary>
        /// The capture profiles of the host's configuration (section CaptureProfiles).
        /// </summary>
        public IAsyncEnumerable<CaptureProfileIdentifier> GetProfiles() => ReadProfiles().ToAsyncEnumerable();

        /// <summary>
        /// The profile with that identifier, or null.
        /// </summary>
        public CaptureProfileIdentifier GetConfigurationProfile(string identifier) => ReadProfiles().FirstOrDefault(p => p.Identifier == identifier);

        private List<CaptureProfileIdentifier> ReadProfiles()
            => Configuration?.GetSection("CaptureProfiles").Get<List<CaptureProfileIdentifier>>() ?? new List<CaptureProfileIdentifier>();
    }
}
