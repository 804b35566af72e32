namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// The agent's jobs: a job's TaskName with '_' for '.'.
    /// </summary>
    public enum JobTypeId
    {
        Sos_OperationsDeleteJob,
        Sos_RemoveOperationsFromStatistictsJob
    }
}
