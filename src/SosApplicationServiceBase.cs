using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Application.Services;
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.EntityFrameworkCore.Uow;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Alerts.Operational;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Settings;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Base of the module's application services.
    /// </summary>
    public abstract class SosApplicationServiceBase : ApplicationService
    {
        private const string MestralParametersName = "Mestral";

        /// <summary>
        /// The id under which the service queries the platform's data: its type name.
        /// </summary>
        protected string id => GetType().Name;

        /// <summary>
        /// The session's tenant; throws when there is none.
        /// </summary>
        protected int GetTenantId() => AbpSession.GetTenantId();

        /// <summary>
        /// The platform's database of the current unit of work, for its tenant.
        /// </summary>
        protected Task<ComplianceDbContext> GetTenantComplianceConnectionContext() => CurrentUnitOfWork.GetDbContextAsync<ComplianceDbContext>();

        protected async Task<SosParametrizationSettingsEditDto> GetTenantSosSettings(DataQueryService query) => new SosParametrizationSettingsEditDto
        {
            AcumulaPersonasCuenta = await SettingManager.GetSettingValueForTenantAsync(SosSettingNames.AcumulaPersonasCuenta, query.TenantId),
            FinDeSemanaP = await SettingManager.GetSettingValueForTenantAsync<bool>(SosSettingNames.FinDeSemanaP, query.TenantId)
        };

        protected async Task UpdateTenantSosSettings(int tenantId, SosParametrizationSettingsEditDto settings)
        {
            await SettingManager.ChangeSettingForTenantAsync(tenantId, SosSettingNames.AcumulaPersonasCuenta, settings.AcumulaPersonasCuenta);
            await SettingManager.ChangeSettingForTenantAsync(tenantId, SosSettingNames.FinDeSemanaP, settings.FinDeSemanaP ? "true" : "false");
        }

        /// <summary>
        /// The tenant's Mestral parameters' content, or null when it has none.
        /// </summary>
        protected async Task<string> GetMestralParametersEditDtoContent(DataQueryService query)
        {
            var cntx = await GetTenantComplianceConnectionContext();
            return (await cntx.TenantParameters.FirstOrDefaultAsync(p => p.TenantId == query.TenantId && p.Name == MestralParametersName))?.Content;
        }

        protected async Task UpdateMestralParameters(int tenantId, string content)
        {
            var cntx = await GetTenantComplianceConnectionContext();
            var parameters = await cntx.TenantParameters.FirstOrDefaultAsync(p => p.TenantId == tenantId && p.Name == MestralParametersName);
            if (parameters == null)
            {
                parameters = cntx.TenantParameters.Add(new TenantParameter { TenantId = tenantId, Name = MestralParametersName }).Entity;
            }
            parameters.Content = content;
        }

        public IAlertService AlertService { get; set; }

        protected IBackgroundJobManager BackgroundJobManager { get; set; }

        protected TaskStatusService TaskStatusService { get; set; }

        protected IAbpSession Session => AbpSession;

        protected int TenantId => AbpSession.GetTenantId();

        protected long? SosUserId => AbpSession.UserId;

        /// <summary>
        /// Every registered service that is a T.
        /// </summary>
        protected T[] ResolveAll<T>() => IocManager.Instance.IocContainer.Kernel.GetAssignableHandlers(typeof(T))
            .Select(h => (T)IocManager.Instance.IocContainer.Resolve(h.ComponentModel.Name, h.ComponentModel.Services.First())).ToArray();
    }
}
