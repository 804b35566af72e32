using Abp.Events.Bus;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// A job's progress: it has handled the element whose key column (KeyName) has the value Key,
    /// the Index-th counting from zero.
    /// </summary>
    public class CarrierEventArgs : EventData
    {
        public CarrierEventArgs(JobTypeId jobTypeId, long? userId, string taskName, string message, string keyName, string key, int index)
        {
            JobTypeId = jobTypeId;
            UserId = userId;
            TaskName = taskName;
            Message = message;
            KeyName = keyName;
            Key = key;
            Index = index;
        }

        public JobTypeId JobTypeId { get; }
        public long? UserId { get; }
        public string TaskName { get; }
        public string Message { get; }
        public string KeyName { get; }
        public string Key { get; }
        public int Index { get; }
    }
}
