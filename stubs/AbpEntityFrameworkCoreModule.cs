// Stand-in for ABP's EF Core integration (Abp.EntityFrameworkCore, not served here): the module that
// makes the EF unit of work the default one and registers a repository for each entity of a DbContext.
using System;
using System.Linq;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.Repositories;
using Abp.EntityFrameworkCore.Uow;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore
{
    [DependsOn(typeof(AbpKernelModule))]
    public class AbpEntityFrameworkCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.IocContainer.Register(
                Component.For<IUnitOfWork, IActiveUnitOfWork, IUnitOfWorkCompleteHandle>()
                    .ImplementedBy<EfCoreUnitOfWork>().LifestyleTransient().IsDefault(),
                Component.For(typeof(IDbContextProvider<>)).ImplementedBy(typeof(UnitOfWorkDbContextProvider<>)).LifestyleTransient());
        }

        /// <summary>
        /// Registers the DbContext and an IRepository for every DbSet it declares.
        /// </summary>
        public static void RegisterDbContext<TDbContext>(IIocManager iocManager) where TDbContext : DbContext
        {
            if (!iocManager.IsRegistered<TDbContext>())
            {
                iocManager.Register<TDbContext>(DependencyLifeStyle.Transient);
            }
            var entityTypes = typeof(TDbContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(p => p.PropertyType.GetGenericArguments()[0]);
            foreach (var entityType in entityTypes)
            {
                var keyType = entityType.GetInterfaces()
                    .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>)).GetGenericArguments()[0];
                // The implementation is always EfCoreRepositoryBase here, whereas ABP also honours
                // an AutoRepositoryTypes attribute on the DbContext to pick the repository base
                // types.
                var implementation = keyType == typeof(int)
                    ? typeof(EfCoreRepositoryBase<,>).MakeGenericType(typeof(TDbContext), entityType)
                    : typeof(EfCoreRepositoryBase<,,>).MakeGenericType(typeof(TDbContext), entityType, keyType);
                var withKey = typeof(IRepository<,>).MakeGenericType(entityType, keyType);
                var services = keyType == typeof(int)
                    ? new[] { withKey, typeof(IRepository<>).MakeGenericType(entityType) }
                    : new[] { withKey };
                if (!iocManager.IsRegistered(withKey))
                {
                    iocManager.IocContainer.Register(Component.For(services).ImplementedBy(implementation).LifestyleTransient());
                }
            }
        }
    }
}
