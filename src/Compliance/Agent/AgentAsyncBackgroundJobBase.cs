using Abp.BackgroundJobs;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Base of the agent's jobs, run by ABP's background job manager. A job names its task in a
    /// public const TaskName, which AgentJobManager matches.
    /// </summary>
    public abstract class AgentAsyncBackgroundJobBase<TArgs> : AsyncBackgroundJob<TArgs>
    {
    }
}
