using System.Threading.Tasks;

namespace Peltafen.Compliance.MultiTenancy
{
    /// <summary>
    /// Prepares a new tenant from a source tenant; the tenant initializers run one after another,
    /// by Order.
    /// </summary>
    public interface ITenantInitializer
    {
        int Order { get; }

        Task InitializeTenantAsync(int fromTenantId, int toTenantId);
    }

    /// <summary>
    /// The Order of each module's tenant initializer.
    /// </summary>
    public enum ITenantInitializerOrder
    {
        Sos = 100
    }
}
