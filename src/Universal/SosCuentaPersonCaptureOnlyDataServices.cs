/*
 * Declares the capture-only data service for the link between accounts and persons. It inherits
 * everything from DataServices without overrides, is marked tenant-side only, and ABP creates a
 * new instance on each resolution. SosCuentaPersonCaptureOnlyRepositoryServices names it for the
 * account-person repository.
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
using Microsoft.EntityFrameworkCore;
using Abp.Auditing;
using System.Net.NetworkInformation;

namespace Peltafen.Compliance.SosModule.Universal {
	[MultiTenancySide(MultiTenancySides.Tenant)]
	public class SosCuentaPersonCaptureOnlyDataServices : DataServices, ITransientDependency {

	}

}
