/*
 * Registers a tenant-side, transient Sgr variant of the shared business-process class; it declares
 * nothing of its own.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Sgr {
	[MultiTenancySide(MultiTenancySides.Tenant)]
	public class SosSgrOperacionBusinessProcess0 : SosOperacionBusinessProcess0, ITransientDependency {

	}

}
