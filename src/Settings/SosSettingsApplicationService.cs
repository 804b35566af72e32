/*
 * Reads and writes a tenant's Sos parametrization settings and its Mestral parameters as one edit
 * DTO. GetSettings loads both for the context's tenant and merges them. UpdateSettings splits the
 * DTO and stores the two parts one after the other.
 */
using System;
using System.Collections.Concurrent;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Linq.Extensions;
using Abp.Localization;
using Abp.Localization.Sources;
using Abp.Threading;
using Abp.Timing;
using Abp.Timing.Timezone;
using Peltafen.Compliance.EntityFrameworkCore;
using Abp.MultiTenancy;
using Peltafen.Compliance.Data.Query;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.Commons;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.SosModule.Settings {
	[MultiTenancySide(MultiTenancySides.Tenant)]
	[AbpAuthorize("Sos.Tenant.ParametrizationManager")]
	public class SosSettingsApplicationService : SosApplicationServiceBase, ISosSettingsApplicationService {

		/// <summary>
		/// Access requires the parametrization-manager permission, which is narrower than the plain
		/// tenant permission.
		/// </summary>
		public SosSettingsApplicationService
		(
			IRepository<SosMoneda, long> sosMonedaRepository
		) : base() {
		}

		public async Task<SosSettingsEditDto> GetSettings() {

			// Create the dbcontext
			var cntx = await GetTenantComplianceConnectionContext();
			var tenantId = cntx.TenantId.GetValueOrDefault();

			// Both loads use the tenant id from the context; a context without a tenant yields 0.
			var sosSettings = await GetTenantSosSettings(new DataQueryService(id) { TenantId = tenantId });
			var mestralParametersContent = await GetMestralParametersEditDtoContent(new DataQueryService(id) { TenantId = tenantId });

			var settingsEditDto = ObjectMapper.Map<SosSettingsEditDto>(sosSettings);

			// The Mestral parameters are not part of the settings mapping, so they are attached to
			// the DTO after the settings are mapped.
			settingsEditDto.MestralParameters = mestralParametersContent;

			return settingsEditDto;

		}

		public async Task UpdateSettings(SosSettingsEditDto settings) {

			// On update, the tenant comes from the base class rather than from a context.
			var tenantId = GetTenantId();

			var sosSettings = ObjectMapper.Map<SosParametrizationSettingsEditDto>(settings);

			await UpdateTenantSosSettings(tenantId, sosSettings);

			// The Mestral parameters are written only after the settings update has completed,
			// since each call is awaited in turn.
			await UpdateMestralParameters(tenantId, settings.MestralParameters);

		}
	}
}
