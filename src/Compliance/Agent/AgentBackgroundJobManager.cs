using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// ABP's background job manager, that also tells whether a job is still in its store.
    /// </summary>
    public class AgentBackgroundJobManager : ITransientDependency
    {
        private readonly IBackgroundJobManager _backgroundJobManager;
        private readonly IBackgroundJobStore _store;

        public AgentBackgroundJobManager(IBackgroundJobManager backgroundJobManager, IBackgroundJobStore store)
        {
            _backgroundJobManager = backgroundJobManager;
            _store = store;
        }

        public Task<string> EnqueueAsync<TJob, TArgs>(TArgs args) where TJob : IBackgroundJobBase<TArgs> =>
            _backgroundJobManager.EnqueueAsync<TJob, TArgs>(args);

        public Task<bool> DeleteAsync(string jobId) => _backgroundJobManager.DeleteAsync(jobId);

        /// <summary>
        /// Whether the job with that id is a TJob still waiting or running (not done, not abandoned).
        /// </summary>
        public async Task<bool> IsJobRegisteredAsync<TJob>(string jobId)
        {
            if (!long.TryParse(jobId, out var id))
            {
                return false;
            }
            try
            {
                var job = await _store.GetAsync(id);
                return job != null && !job.IsAbandoned && job.JobType == typeof(TJob).AssemblyQualifiedName;
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }
    }
}
