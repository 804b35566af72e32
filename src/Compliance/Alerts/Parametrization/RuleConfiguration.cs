using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Alerts.Parametrization
{
    /// <summary>
    /// An alert rule configuration of a tenant, for the workflow route it runs in.
    /// </summary>
    public class RuleConfiguration : Entity<long>, ISoftDelete
    {
        public int TenantId { get; set; }

        public string RouteNameWorkFlow { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// IsActive, under the name some callers use.
        /// </summary>
        [NotMapped]
        public bool Activo { get => IsActive; set => IsActive = value; }

        public bool IsDeleted { get; set; }
    }
}
