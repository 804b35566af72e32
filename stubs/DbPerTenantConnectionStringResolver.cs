// Stand-in for Abp.Zero's per-tenant connection string resolver (Abp.Zero is not served): gives the
// connection string of the tenant's SQL Server database, the "SqlServer" connection string of the
// configuration (one for every tenant here).
using Microsoft.Extensions.Configuration;

namespace Abp.MultiTenancy
{
    public class DbPerTenantConnectionStringResolveArgs
    {
        public DbPerTenantConnectionStringResolveArgs(int? tenantId)
        {
            TenantId = tenantId;
        }

        public int? TenantId { get; }
    }

    public interface IDbPerTenantConnectionStringResolver
    {
        string GetNameOrConnectionString(DbPerTenantConnectionStringResolveArgs args);
    }

    public class DbPerTenantConnectionStringResolver : IDbPerTenantConnectionStringResolver
    {
        private readonly IConfiguration _configuration;

        public DbPerTenantConnectionStringResolver(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public string GetNameOrConnectionString(DbPerTenantConnectionStringResolveArgs args) => _configuration.GetConnectionString("SqlServer");
    }
}
