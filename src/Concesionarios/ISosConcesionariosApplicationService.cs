/*
 * Declares the Concesionarios application service contract, which has no methods of its own.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    public interface ISosConcesionariosApplicationService : IApplicationService
    {
    }
}
