using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// The behavior record of a person: the catalog it falls in; its accumulators point to it.
    /// </summary>
    public class SosPersonBehavior : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public long PersonId { get; set; }

        public string CatalogId { get; set; }
    }
}
