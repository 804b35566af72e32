/*
 * Declares the Cva application service contract, which has no methods of its own.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Cva
{
    public interface ISosCvaApplicationSevice : IApplicationService
    {
    }
}
