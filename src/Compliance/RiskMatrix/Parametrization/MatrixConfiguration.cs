using Abp.Domain.Entities;

namespace Peltafen.Compliance.RiskMatrix.Parametrization
{
    /// <summary>
    /// A risk matrix configuration of a tenant, for the workflow route it runs in.
    /// </summary>
    public class MatrixConfiguration : Entity<long>, ISoftDelete
    {
        public int TenantId { get; set; }

        public string RouteNameWorkFlow { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }
    }
}
