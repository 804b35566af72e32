/*
 * Registers a tenant-side, transient Psp variant of the shared business-process class; it adds no
 * members of its own.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Psp {
	[MultiTenancySide(MultiTenancySides.Tenant)]
	public class SosPspOperacionBusinessProcess0 : SosOperacionBusinessProcess0, ITransientDependency {

	}

}
