using Abp.Application.Editions;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.Data;
using Abp.Authorization;
using Abp.Authorization.Roles;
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
using Peltafen.Compliance.Features;
using Peltafen.Compliance.Notifications;
using Peltafen.Compliance.Data.Exchange;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Data.Exchange.Root;
using Abp.Authorization.Users;
using Peltafen.Compliance.EntityFrameworkCore;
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
using Microsoft.EntityFrameworkCore;
using Abp.Auditing;
using System.Net.NetworkInformation;
using Peltafen.Compliance.Queue;
using Peltafen.Compliance.Security;
using Peltafen.Compliance.Exceptions;
using Peltafen.Compliance.Helpers;

namespace Peltafen.Compliance.SosModule.Universal {
	/// <summary>
	/// Capture-only data service for the person-to-account link repository. It adds nothing to
	/// DataServices, so every read, write and validation rule comes from the base class. The
	/// repository services below return this type for the sos_cuentas_persons capture-only names.
	/// The attribute limits it to tenant-side use, so it is never resolved in a host context, where
	/// there is no tenant id to scope rows.
	/// </summary>
	[MultiTenancySide(MultiTenancySides.Tenant)]
	public class SosCuentaPersonCaptureOnlyDataServices : DataServices, ITransientDependency {

	}

}
