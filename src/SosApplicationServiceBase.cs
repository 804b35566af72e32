using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Base of the module's application services.
    /// </summary>
    public abstract class SosApplicationServiceBase : ApplicationService
    {
    }
}
