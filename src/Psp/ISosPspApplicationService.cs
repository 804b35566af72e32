/*
 * Application service contract for the Psp module; it declares no methods of its own.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Psp
{
    public interface ISosPspApplicationService : IApplicationService
    {
    }
}
