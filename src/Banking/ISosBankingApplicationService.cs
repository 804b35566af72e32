/*
 * Declares the banking application service as an ABP application service with no members.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Banking
{
    public interface ISosBankingApplicationService : IApplicationService
    {
    }
}
