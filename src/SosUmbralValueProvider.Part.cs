using Abp.Dependency;
using Abp.Domain.Uow;
using Castle.Core;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Registered by convention (as a transient dependency) under the name SosUmbral.
    /// </summary>
    [CastleComponent(SosUmbralMetadata.ProviderName)]
    public partial class SosUmbralValueProvider
    {
        public IUnitOfWorkManager UnitOfWorkManager { get; set; }

        public IIocResolver IocResolver { get; set; }
    }
}
