// Stand-in for ABP's EF Core integration (Abp.EntityFrameworkCore, not served here): a DbContext whose
// SoftDelete, MustHaveTenant and MayHaveTenant filters follow the current unit of work, that turns a
// delete of a soft-delete entity into IsDeleted = true (but for a HardDelete) and fills tenant and audit fields on save
// (the tenant also on an update whose entity has none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Abp.Timing;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore
{
    public abstract class AbpDbContext : DbContext
    {
        public IAbpSession AbpSession { get; set; } = NullAbpSession.Instance;

        public ICurrentUnitOfWorkProvider CurrentUnitOfWorkProvider { get; set; }

        protected AbpDbContext(DbContextOptions options) : base(options)
        {
        }

        protected virtual int? CurrentTenantId =>
            CurrentUnitOfWorkProvider?.Current != null ? CurrentUnitOfWorkProvider.Current.GetTenantId() : AbpSession.TenantId;

        protected virtual bool IsSoftDeleteFilterEnabled => IsFilterEnabled(AbpDataFilters.SoftDelete);

        protected virtual bool IsMayHaveTenantFilterEnabled => IsFilterEnabled(AbpDataFilters.MayHaveTenant);

        protected virtual bool IsMustHaveTenantFilterEnabled => CurrentTenantId != null && IsFilterEnabled(AbpDataFilters.MustHaveTenant);

        /// <summary>
        /// With no current unit of work, a filter counts as enabled in this stub, unlike ABP, where
        /// a filter is on only when a current unit of work enables it.
        /// </summary>
        private bool IsFilterEnabled(string filterName) =>
            CurrentUnitOfWorkProvider?.Current?.IsFilterEnabled(filterName) ?? true;

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            var configure = typeof(AbpDbContext).GetMethod(nameof(ConfigureFilters), BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().Where(e => e.BaseType == null && !e.IsOwned()).ToList())
            {
                configure.MakeGenericMethod(entityType.ClrType).Invoke(this, new object[] { modelBuilder });
            }
        }

        private void ConfigureFilters<TEntity>(ModelBuilder modelBuilder) where TEntity : class
        {
            Expression<Func<TEntity, bool>> filter = null;
            if (typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)))
            {
                filter = e => !IsSoftDeleteFilterEnabled || !((ISoftDelete)e).IsDeleted;
            }
            if (typeof(IMayHaveTenant).IsAssignableFrom(typeof(TEntity)))
            {
                filter = And(filter, e => !IsMayHaveTenantFilterEnabled || ((IMayHaveTenant)e).TenantId == CurrentTenantId);
            }
            if (typeof(IMustHaveTenant).IsAssignableFrom(typeof(TEntity)))
            {
                filter = And(filter, e => !IsMustHaveTenantFilterEnabled || ((IMustHaveTenant)e).TenantId == CurrentTenantId);
            }
            if (filter != null)
            {
                modelBuilder.Entity<TEntity>().HasQueryFilter(filter);
            }
        }

        private static Expression<Func<TEntity, bool>> And<TEntity>(Expression<Func<TEntity, bool>> left, Expression<Func<TEntity, bool>> right)
        {
            if (left == null)
            {
                return right;
            }
            var body = new ParameterReplacer(right.Parameters[0], left.Parameters[0]).Visit(right.Body);
            return Expression.Lambda<Func<TEntity, bool>>(Expression.AndAlso(left.Body, body), left.Parameters);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node) => node == _from ? _to : base.VisitParameter(node);
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            ApplyAbpConcepts();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            ApplyAbpConcepts();
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        protected virtual void ApplyAbpConcepts()
        {
            var userId = AbpSession.UserId;
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Added:
                        SetMustHaveTenantId(entry.Entity);
                        if (entry.Entity is IMayHaveTenant mayHaveTenant && mayHaveTenant.TenantId == null)
                        {
                            mayHaveTenant.TenantId = CurrentTenantId;
                        }
                        if (entry.Entity is IHasCreationTime hasCreationTime && hasCreationTime.CreationTime == default)
                        {
                            hasCreationTime.CreationTime = Clock.Now;
                        }
                        if (entry.Entity is ICreationAudited creationAudited && creationAudited.CreatorUserId == null)
                        {
                            creationAudited.CreatorUserId = userId;
                        }
                        break;
                    // ABP fills the MustHaveTenant id only for added entities, but this stub also
                    // fills it for modified ones whose TenantId is 0.
                    case EntityState.Modified:
                        // An entity updated from a mapped input comes without its tenant.
                        SetMustHaveTenantId(entry.Entity);
                        SetModificationAuditProperties(entry.Entity, userId);
                        break;
                    case EntityState.Deleted:
                        if (entry.Entity is ISoftDelete softDelete && !IsHardDeleted(entry.Entity))
                        {
                            // Unchanged rather than reloaded: a reload loses JSON (complex) collections.
                            entry.State = EntityState.Unchanged;
                            softDelete.IsDeleted = true;
                            if (entry.Entity is IHasDeletionTime hasDeletionTime)
                            {
                                hasDeletionTime.DeletionTime = Clock.Now;
                            }
                            if (entry.Entity is IDeletionAudited deletionAudited)
                            {
                                deletionAudited.DeleterUserId = userId;
                            }
                        }
                        break;
                }
            }
        }

        private void SetMustHaveTenantId(object entity)
        {
            if (entity is IMustHaveTenant mustHaveTenant && mustHaveTenant.TenantId == 0)
            {
                // With no current tenant, a TenantId of 0 stays 0 here, where ABP throws an
                // AbpException instead.
                mustHaveTenant.TenantId = CurrentTenantId ?? 0;
            }
        }

        private bool IsHardDeleted(object entity)
        {
            var items = CurrentUnitOfWorkProvider?.Current?.Items;
            return items != null
                && items.TryGetValue("HardDelete", out var keys)
                && keys is HashSet<string> hardDeleteKeys
                && hardDeleteKeys.Contains(EntityHelper.GetHardDeleteKey(entity, CurrentTenantId));
        }

        private static void SetModificationAuditProperties(object entity, long? userId)
        {
            if (entity is IHasModificationTime hasModificationTime)
            {
                hasModificationTime.LastModificationTime = Clock.Now;
            }
            if (entity is IModificationAudited modificationAudited)
            {
                modificationAudited.LastModifierUserId = userId;
            }
        }
    }
}
