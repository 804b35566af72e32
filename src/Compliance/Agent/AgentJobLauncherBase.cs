namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Base of the classes that launch the agent's jobs.
    /// </summary>
    public abstract class AgentJobLauncherBase
    {
        public AgentJobManager JobManager { get; set; }
    }
}
