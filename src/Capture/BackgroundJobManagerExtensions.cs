using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;

namespace Peltafen.Compliance.SosModule.Capture
{
    public static class BackgroundJobManagerExtensions
    {
        /// <summary>
        /// Whether the job with that id is a TJob still waiting or running (not done, not abandoned).
        /// </summary>
        public static async Task<bool> IsJobRegisteredAsync<TJob>(this IBackgroundJobManager backgroundJobManager, string jobId)
        {
            if (!long.TryParse(jobId, out var id))
            {
                return false;
            }
            try
            {
                var job = await IocManager.Instance.Resolve<IBackgroundJobStore>().GetAsync(id);
                return job != null && !job.IsAbandoned && job.JobType == typeof(TJob).AssemblyQualifiedName;
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }
    }
}
