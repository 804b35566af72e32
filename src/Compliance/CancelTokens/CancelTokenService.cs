using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.CancelTokens
{
    public enum CancelTokenType
    {
        OnDelete,
        OnRemoveFromStatisticst
    }

    /// <summary>
    /// Asks a job to stop before it handles the element of that key.
    /// </summary>
    public class CancelToken : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public CancelTokenType Type { get; set; }

        public string Key { get; set; }
    }

    public class CancelTokenService : ITransientDependency
    {
        private readonly IRepository<CancelToken, long> _cancelTokenRepository;

        public CancelTokenService(IRepository<CancelToken, long> cancelTokenRepository)
        {
            _cancelTokenRepository = cancelTokenRepository;
        }

        /// <summary>
        /// Whether the tenant has a cancel token of the type for the key.
        /// </summary>
        public async Task<bool> IsCanceledAsync(int tenantId, CancelTokenType type, string key) =>
            await _cancelTokenRepository.CountAsync(t => t.TenantId == tenantId && t.Type == type && t.Key == key) > 0;
    }
}
