/*
 * Declares the Sgr operation capture-only data service. It inherits all behavior from DataServices
 * unchanged, is marked tenant-side only, and ABP creates a fresh instance per resolution because
 * of ITransientDependency.
 */
using Peltafen.Compliance.Data;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Services;
using Abp.Extensions;
using Abp.Localization;
using Abp.MultiTenancy;
using Abp.Runtime.Caching;

using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Data.Query;

using Peltafen.Compliance.People;
using Abp.Domain.Repositories;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Sgr {
	[MultiTenancySide(MultiTenancySides.Tenant)]
	public class SosSgrOperacionCaptureOnlyDataServices : DataServices, ITransientDependency {

	}

}
