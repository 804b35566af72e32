using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Application.Services;
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.EntityFrameworkCore;
using Abp.EntityFrameworkCore.Uow;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Alerts.Operational;

using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Dto;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Settings;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Base of the module's application services.
    /// </summary>
    public abstract class SosApplicationServiceBase : ApplicationService
    {
        /// <summary>
        /// The compliance database of the current unit of work, connected for the session's tenant.
        /// </summary>
        protected Task<ComplianceDbContext> GetTenantComplianceConnectionContext() => UnitOfWorkManager.Current.GetDbContextAsync<ComplianceDbContext>();

        protected Task<ComplianceDbContext> GetDataContextAsync() => GetTenantComplianceConnectionContext();

        protected Task<ComplianceDbContext> GetDbContextAsync() => GetTenantComplianceConnectionContext();

        protected Task<ComplianceDbContext> GetComplianceDbContextAsync() => GetTenantComplianceConnectionContext();

        /// <summary>
        /// The session's tenant; throws outside a tenant.
        /// </summary>
        protected int GetTenantId() => AbpSession.GetTenantId();

        protected Task<int> GetCurrentTenantIdAsync() => Task.FromResult(GetTenantId());

        protected int OpTenantId => GetTenantId();

        protected long OpUserId => AbpSession.GetUserId();

        /// <summary>
        /// The ids of the tenant's operation types with the given names; null (no filter) when none is given.
        /// </summary>
        protected async Task<long[]> GetOperationTypesIds(ComplianceDbContext cntx, int tenantId, List<string> names) =>
            names == null || names.Count == 0 ? null
                : await cntx.SosOperacionTipos.Where(t => t.TenantId == tenantId && names.Contains(t.Nombre)).Select(t => t.Id).ToArrayAsync();

        /// <summary>
        /// The ids of the tenant's products with the given names; null (no filter) when none is given.
        /// </summary>
        protected async Task<long?[]> GetProductsIds(ComplianceDbContext cntx, int tenantId, List<string> names) =>
            names == null || names.Count == 0 ? null
                : await cntx.SosProductos.Where(p => p.TenantId == tenantId && names.Contains(p.Nombre)).Select(p => (long?)p.Id).ToArrayAsync();

        private const string MestralParametersName = "Mestral";

        /// <summary>
        /// The id under which the service queries the platform's data: its type name.
        /// </summary>
        protected string id => GetType().Name;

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

        public IBackgroundJobManager BackgroundJobManager { get; set; }

        protected TaskStatusService TaskStatusService { get; set; }

        protected IAbpSession Session => AbpSession;

        protected int TenantId => GetTenantId();

        protected long? SosUserId => AbpSession.UserId;

        /// <summary>
        /// Every registered service that is a T.
        /// </summary>
        protected T[] ResolveAll<T>() => IocManager.Instance.IocContainer.Kernel.GetAssignableHandlers(typeof(T))
            .Select(h => (T)IocManager.Instance.IocContainer.Resolve(h.ComponentModel.Name, h.ComponentModel.Services.First())).ToArray();

        /// <summary>
        /// The compliance database of the current unit of work.
        /// </summary>
        public IDbContextProvider<ComplianceDbContext> _dbContextProvider { get; set; }

        public SosAcumulatorBusinessLayer sosAcumulatorBusinessLayer { get; set; }

        /// <summary>
        /// The columns of the given entities (all when null) as the source knows them; the source
        /// here is the database ("BaseDatos"): the properties of the entity types of its model.
        /// </summary>
        protected IEnumerable<EntityColumnMetadata> GetColumnsMetadata(string source, string[] entityKeys) =>
            _dbContextProvider.GetDbContext().Model.GetEntityTypes()
                .Where(e => entityKeys == null || entityKeys.Contains(e.ClrType.Name))
                .SelectMany(e => e.GetProperties().Select(p => new EntityColumnMetadata { EntityKey = e.ClrType.Name, Name = p.Name, ColumnClass = (Nullable.GetUnderlyingType(p.ClrType) ?? p.ClrType).Name }))
                .ToList();

        /// <summary>
        /// The classes (value types) of the columns of the given entities (all when null).
        /// </summary>
        protected Task<List<string>> GetColumnsClasses(string source, string[] entityKeys) =>
            Task.FromResult(GetColumnsMetadata(source, entityKeys).Select(c => c.ColumnClass).Distinct().OrderBy(c => c).ToList());

        /// <summary>
        /// The parameterizable members of the types: those carrying a StringChoiceValueItemAttribute.
        /// </summary>
        protected IEnumerable<ParameterizationInfoBroker> GetParameterizationInfo(Type[] types) =>
            types.SelectMany(t => t.GetMembers().Where(m => m.IsDefined(typeof(StringChoiceValueItemAttribute), true))
                .Select(m => new ParameterizationInfoBroker { BaseClassType = t, MemberInfo = m }));
    }
}
