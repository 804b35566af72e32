/*
 * Reads and saves the module's settings as one SosSettingsEditDto, so an edit screen gets the
 * object, changes it and sends the same object back.
 */
using System.Threading.Tasks;
using Abp.Application.Services;

namespace Peltafen.Compliance.SosModule.Settings
{
    public interface ISosSettingsApplicationService : IApplicationService
    {
        Task<SosSettingsEditDto> GetSettings();

        Task UpdateSettings(SosSettingsEditDto settings);
    }
}
