using Peltafen.Compliance.Editions;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Editions.Dto;
using Peltafen.Compliance.MultiTenancy.HostDashboard;
using Peltafen.Compliance.Security;
using Peltafen.Compliance.Sessions.Dto;
using Peltafen.Compliance.Timing;
using System;
using System.Collections.Concurrent;
using Abp.Application.Editions;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.Configuration;
using Abp.Extensions;
using Abp.Linq.Extensions;
using Abp.Localization;
using Abp.Localization.Sources;
using Abp.Organizations;
using Abp.Threading;
using Abp.Timing;
using Abp.Timing.Timezone;
using Abp.Zero.Configuration;
using Abp.Zero.Ldap.Configuration;
using TimeZoneInfo = Abp.Timing.TimeZoneInfo;
using Peltafen.Compliance.AI;
using Peltafen.Compliance.Azure.Ai.TextAnalytics;
using Peltafen.Compliance.NLP.Ai;
using Peltafen.Compliance.NLP.Ai.Core;
using Peltafen.Compliance.GeoTrust;
using Peltafen.Compliance.Queue;
using Peltafen.Compliance.DevOps;
using Peltafen.Compliance.VersionControl;
using Peltafen.Compliance.Exchange;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Security.Recaptcha;
using Abp.MultiTenancy;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Debugging;
using Peltafen.Compliance.Exceptions;
using Peltafen.Compliance.Common;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SecuritySystem;
using Peltafen.Compliance.Data.Exchange;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.Data.Exchange.Root;
using Peltafen.Compliance.Data.DataHandling;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Cumplimiento;
using Peltafen.Compliance.SosModule.Alertamientos;
using Peltafen.Compliance.SosModule.Common;
using Peltafen.Compliance.Helpers.DataQueryInfo;
using Peltafen.Compliance.Backup.Queries;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People.Queries;
using Peltafen.Compliance.EventsTimeline;
using Peltafen.Compliance.SosModule.Formularios;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.SqlServer;
using Peltafen.Compliance.Expertivity.Commons;

namespace Peltafen.Compliance.SosModule.Settings {
	[MultiTenancySide(MultiTenancySides.Tenant)]
	[AbpAuthorize("Sos.Tenant.ParametrizationManager")]
	public class SosSettingsApplicationService : SosApplicationServiceBase, ISosSettingsApplicationService {

		public SosSettingsApplicationService
		(
			IRepository<SosMoneda, long> sosMonedaRepository
		) : base() {
		}

		/// <summary>
		/// Returns the tenant's Sos settings merged with its Mestral parameters. Callers need the
		/// Sos.Tenant.ParametrizationManager permission.
		/// </summary>
		public async Task<SosSettingsEditDto> GetSettings() {

			// Create the dbcontext
			var cntx = await GetTenantComplianceConnectionContext();
			// Without a tenant on the context this is 0.
			var tenantId = cntx.TenantId.GetValueOrDefault();

			var sosSettings = await GetTenantSosSettings(new DataQueryService(id) { TenantId = tenantId });
			var mestralParametersContent = await GetMestralParametersEditDtoContent(new DataQueryService(id) { TenantId = tenantId });

			// The mapping fills the base settings first. MestralParameters is assigned afterward,
			// so it replaces any value the mapping might have set.
			var settingsEditDto = ObjectMapper.Map<SosSettingsEditDto>(sosSettings);

			settingsEditDto.MestralParameters = mestralParametersContent;

			return settingsEditDto;

		}

		/// <summary>
		/// The two stores are written one after the other. If the second write fails, the first one
		/// has already been applied.
		/// </summary>
		public async Task UpdateSettings(SosSettingsEditDto settings) {

			// Here the tenant comes from the session, not from the context.
			var tenantId = GetTenantId();

			var sosSettings = ObjectMapper.Map<SosParametrizationSettingsEditDto>(settings);

			await UpdateTenantSosSettings(tenantId, sosSettings);

			// MestralParameters is passed exactly as received, so a null value goes straight to
			// the update.
			await UpdateMestralParameters(tenantId, settings.MestralParameters);

		}
	}
}
