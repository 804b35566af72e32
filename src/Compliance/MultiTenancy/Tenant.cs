using Abp.Domain.Entities;

namespace Peltafen.Compliance.MultiTenancy
{
    public class Tenant : Entity<int>
    {
        /// <summary>
        /// The tenant's unique name, as configuration names it.
        /// </summary>
        public string TenancyName { get; set; }

        public string Name { get; set; }
    }
}
