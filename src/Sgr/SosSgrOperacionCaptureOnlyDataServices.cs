using Abp.Application.Editions;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.Exchange;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Data.Exchange.Root;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Services;
using Abp.Extensions;
using Abp.IdentityFramework;
using Abp.Localization;
using Abp.MultiTenancy;
using Abp.Organizations;
using Abp.Runtime.Caching;

using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Features;
using Peltafen.Compliance.Notifications;
using Peltafen.Compliance.Data.Query;

using Peltafen.Compliance.Data.DataHandling;
using Peltafen.Compliance.People;
using Abp.Domain.Repositories;
using Peltafen.Compliance.SosModule.Administration;
using Peltafen.Compliance.Activity;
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
using Peltafen.Compliance.Exceptions;
using Peltafen.Compliance.Queue;

namespace Peltafen.Compliance.SosModule.Sgr {
	/// <summary>
	/// Capture-only data service for Sgr operations, resolved for the operations_sgr names. All
	/// logic comes from DataServices, and the attribute keeps it tenant-side only.
	/// </summary>
	[MultiTenancySide(MultiTenancySides.Tenant)]
	public class SosSgrOperacionCaptureOnlyDataServices : DataServices, ITransientDependency {

	}

}
