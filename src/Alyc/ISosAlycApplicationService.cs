/*
 * Declares the Alyc application service as an ABP application service with no members.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Alyc
{
    public interface ISosAlycApplicationService : IApplicationService
    {
    }
}
