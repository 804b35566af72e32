using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// A launched task that callers follow by its code: which task, for which key, of how many
    /// elements.
    /// </summary>
    public class AgentTaskStatus : CreationAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string Code { get; set; }

        public string TaskName { get; set; }

        public string Message { get; set; }

        public string Key { get; set; }

        public string Total { get; set; }
    }

    public class TaskStatusService : ITransientDependency
    {
        private readonly IRepository<AgentTaskStatus, long> _taskStatusRepository;

        public TaskStatusService(IRepository<AgentTaskStatus, long> taskStatusRepository)
        {
            _taskStatusRepository = taskStatusRepository;
        }

        /// <summary>
        /// Records a task of the tenant as launched; returns its new code.
        /// </summary>
        public async Task<string> CreateTaskStatusAsync(int tenantId, string taskName, string message, string key, string total)
        {
            var status = new AgentTaskStatus { TenantId = tenantId, Code = Guid.NewGuid().ToString("N"), TaskName = taskName, Message = message, Key = key, Total = total };
            await _taskStatusRepository.InsertAsync(status);
            return status.Code;
        }
    }
}
