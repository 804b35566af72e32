using Abp.Dependency;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.SosModule
{
    public partial class SosUmbralValueProvider
    {
        public IUnitOfWorkManager UnitOfWorkManager { get; set; }

        public IIocResolver IocResolver { get; set; }
    }
}
