using Abp.Domain.Entities;

namespace Peltafen.Compliance.Alerts.Operational
{
    /// <summary>
    /// An alert an operation raised, waiting for or after the analyst's authorization.
    /// </summary>
    public class OperationalAlert : Entity<string>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string OperationId { get; set; }

        public string Opinion { get; set; }

        public string SeFileCode { get; set; }

        public long? SeInformationResultId { get; set; }

        public bool Authorized { get; set; }

        public bool InvolveInStatistics { get; set; } = true;

        public string InvolveInWarning { get; set; }
    }
}
