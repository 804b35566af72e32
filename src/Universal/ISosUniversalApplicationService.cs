/*
 * Application service contract for the Universal module; it declares no methods of its own.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Universal
{
    public interface ISosUniversalApplicationService : IApplicationService
    {
    }
}
