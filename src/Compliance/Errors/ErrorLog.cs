using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Peltafen.Compliance.Errors
{
    /// <summary>
    /// A message or error a process records for the tenant (Severity "Error" or "Info").
    /// </summary>
    public class ErrorLog : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public string Source { get; set; }

        public string Severity { get; set; }

        public string Message { get; set; }
    }
}
