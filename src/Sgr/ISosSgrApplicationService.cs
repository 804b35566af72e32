/*
 * Application service contract for the Sgr module; it declares no methods of its own.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Sgr
{
    public interface ISosSgrApplicationService : IApplicationService
    {
    }
}
