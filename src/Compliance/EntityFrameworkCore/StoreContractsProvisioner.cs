using System.Threading.Tasks;
using Abp.Dependency;
using Abp.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    /// <summary>
    /// Makes sure the store of the current unit of work has the platform's tables.
    /// </summary>
    public class StoreContractsProvisioner : ITransientDependency
    {
        private readonly IDbContextProvider<ComplianceDbContext> _dbContextProvider;

        public StoreContractsProvisioner(IDbContextProvider<ComplianceDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public async Task EnsureStoreContractsAsync() => await (await _dbContextProvider.GetDbContextAsync()).Database.EnsureCreatedAsync();
    }
}
