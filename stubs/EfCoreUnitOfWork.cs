// Stand-in for ABP's EF Core integration (Abp.EntityFrameworkCore, not served here): a unit of work that
// creates its DbContexts from the container, saves them on SaveChanges and Complete and disposes them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Uow
{
    public class EfCoreUnitOfWork : UnitOfWorkBase
    {
        private readonly IIocResolver _iocResolver;
        private readonly Dictionary<Type, DbContext> _activeDbContexts = new Dictionary<Type, DbContext>();

        public EfCoreUnitOfWork(
            IIocResolver iocResolver,
            IConnectionStringResolver connectionStringResolver,
            IUnitOfWorkDefaultOptions defaultOptions,
            IUnitOfWorkFilterExecuter filterExecuter)
            : base(connectionStringResolver, defaultOptions, filterExecuter)
        {
            _iocResolver = iocResolver;
        }

        public virtual TDbContext GetOrCreateDbContext<TDbContext>() where TDbContext : DbContext
        {
            // Contexts are keyed by type alone and resolved straight from the container, with no
            // connection string and no transaction. ABP keys them by type and connection string
            // and begins transactions through its transaction strategy.
            if (!_activeDbContexts.TryGetValue(typeof(TDbContext), out var dbContext))
            {
                dbContext = _iocResolver.Resolve<TDbContext>();
                if (dbContext is AbpDbContext abpDbContext)
                {
                    abpDbContext.AbpSession = AbpSession;
                    abpDbContext.CurrentUnitOfWorkProvider = _iocResolver.Resolve<ICurrentUnitOfWorkProvider>();
                }
                _activeDbContexts[typeof(TDbContext)] = dbContext;
            }
            return (TDbContext)dbContext;
        }

        public override void SaveChanges()
        {
            foreach (var dbContext in _activeDbContexts.Values.ToList())
            {
                dbContext.SaveChanges();
            }
        }

        public override async Task SaveChangesAsync()
        {
            foreach (var dbContext in _activeDbContexts.Values.ToList())
            {
                await dbContext.SaveChangesAsync();
            }
        }

        protected override void CompleteUow() => SaveChanges();

        protected override Task CompleteUowAsync() => SaveChangesAsync();

        protected override void DisposeUow()
        {
            foreach (var dbContext in _activeDbContexts.Values)
            {
                _iocResolver.Release(dbContext);
            }
            _activeDbContexts.Clear();
        }
    }
}
