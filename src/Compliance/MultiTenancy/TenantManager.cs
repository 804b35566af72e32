/*
 * Finds a tenant by the tenancy name that a configuration entry holds: it reads the entry by name,
 * then asks the tenant repository for the first tenant with that name.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Microsoft.Extensions.Configuration;

namespace Peltafen.Compliance.MultiTenancy
{
    public class TenantManager : ITransientDependency
    {
        private readonly IRepository<Tenant> _tenantRepository;

        public TenantManager(IRepository<Tenant> tenantRepository)
        {
            _tenantRepository = tenantRepository;
        }

        /// <summary>
        /// The tenant whose tenancy name the configuration entry holds, or null.
        /// </summary>
        public Task<Tenant> GetTenantByTenancyNameOrNullAsync(IConfiguration configuration, string entryName)
        {
            var tenancyName = configuration[entryName];
            // Gives null when no tenant has that name; when several do, the first the query
            // returns wins.
            return _tenantRepository.FirstOrDefaultAsync(t => t.TenancyName == tenancyName);
        }
    }
}
