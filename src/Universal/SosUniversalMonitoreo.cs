using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// A monitoring result captured in the Monitoreo grid: the row's id and its ResultType.
    /// </summary>
    public class SosUniversalMonitoreo : Entity<string>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string ResultType { get; set; }
    }
}
