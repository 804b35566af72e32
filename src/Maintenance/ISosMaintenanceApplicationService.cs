/*
 * Declares one maintenance operation, RecomputeRegisteredAcumulators, as an ABP application
 * service.
 */
using System.Threading.Tasks;
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Maintenance
{
    public interface ISosMaintenanceApplicationService : IApplicationService
    {
        Task RecomputeRegisteredAcumulators();
    }
}
