using System.Collections.Generic;
using Newtonsoft.Json;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// The arguments of an agent background job. Parameters keep their types through the job store.
    /// </summary>
    public class JobArgs
    {
        public JobArgs()
        {
        }

        /// <summary>
        /// The arguments of the job of that type, whose TaskName it sets.
        /// </summary>
        public JobArgs(JobTypeId jobTypeId)
        {
            TaskName = jobTypeId.ToString().Replace('_', '.');
        }

        public int TenantId { get; set; }

        public long? InvokedByUserId { get; set; }

        public string TaskName { get; set; }

        public string Process { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Text arguments, as the launchers' command-line style arguments give them.
        /// </summary>
        public Dictionary<string, string> ArgsDictionary { get; set; } = new Dictionary<string, string>();

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// The parameters with their types, as the job store keeps them (ABP's serializer drops the
        /// types of Parameters' values).
        /// </summary>
        public string TypedParameters
        {
            get => JsonConvert.SerializeObject(Parameters, TypedSettings);
            set => Parameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(value, TypedSettings);
        }

        private static readonly JsonSerializerSettings TypedSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        /// <summary>
        /// The parameter of that name, or null.
        /// </summary>
        public object this[string name] => Parameters.TryGetValue(name, out var value) ? value : null;

        public JobArgs SetParameter(string name, object value)
        {
            Parameters[name] = value;
            return this;
        }

        public string GetProcess() => Process;

        /// <summary>
        /// The serialized arguments of a job that runs a process of the task for a tenant's user.
        /// </summary>
        public static string Create(int tenantId, long userId, string taskName, string process)
        {
            return JsonConvert.SerializeObject(new JobArgs
            {
                TenantId = tenantId,
                InvokedByUserId = userId,
                TaskName = taskName,
                Process = process
            });
        }
    }
}
