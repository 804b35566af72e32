using Abp.Dependency;
using Abp.Domain.Uow;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.SosModule
{
    public partial class SosTenantInitializer : ITransientDependency
    {
        public SosTenantInitializer(ComplianceDbContext context, IUnitOfWorkManager unitOfWorkManager)
        {
            Context = context;
            UnitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// The initializer's own context, saved by the initializer.
        /// </summary>
        protected ComplianceDbContext Context { get; }

        /// <summary>
        /// The context whose connection the insert runs on: the same one, so that what it inserts is
        /// read back through Context.
        /// </summary>
        protected ComplianceDbContext EfCoreRepositoryContext => Context;

        protected IUnitOfWorkManager UnitOfWorkManager { get; }
    }
}
