using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// The SOS parametrization: accumulator, capture, currency, threshold and opening configurations.
    /// </summary>
    public interface ISosParametrizationApplicationService : IApplicationService
    {
    }
}
