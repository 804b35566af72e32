using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// A source of values the platform offers for selection: the options of a tenant and the value
    /// of one of them. Each is registered in the container under its ProviderName.
    /// </summary>
    public interface IValueProvider
    {
        string ProviderName { get; }

        string ProviderDisplayName { get; }

        Task<NameValue[]> GetOptionsAsync(int? tenantId);

        Task<object> GetValueAsync(int? tenantId, string name);
    }

    public static class TenantQueryableExtensions
    {
        /// <summary>
        /// The rows of the tenant.
        /// </summary>
        public static IQueryable<T> FindByTenant<T>(this IQueryable<T> query, int? tenantId) where T : IMustHaveTenant =>
            query.Where(e => e.TenantId == tenantId);

        /// <summary>
        /// The row of the tenant with that id.
        /// </summary>
        public static IQueryable<T> FindByTenantAndId<T>(this IQueryable<T> query, int? tenantId, long id) where T : IMustHaveTenant, IEntity<long> =>
            query.FindByTenant(tenantId).Where(e => e.Id == id);
    }
}
