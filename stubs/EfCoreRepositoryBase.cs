// Stand-in for ABP's EF Core integration (Abp.EntityFrameworkCore, not served here): a repository over
// the DbSet of the unit of work's DbContext; InsertOrUpdate updates only an entity whose id is stored.
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Repositories
{
    public class EfCoreRepositoryBase<TDbContext, TEntity, TPrimaryKey> : AbpRepositoryBase<TEntity, TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>
        where TDbContext : DbContext
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfCoreRepositoryBase(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public virtual TDbContext Context => _dbContextProvider.GetDbContext();

        public virtual DbSet<TEntity> Table => Context.Set<TEntity>();

        public override IQueryable<TEntity> GetAll() => Table;

        public override Task<IQueryable<TEntity>> GetAllAsync() => Task.FromResult<IQueryable<TEntity>>(Table);

        public override TEntity Insert(TEntity entity) => Table.Add(entity).Entity;

        public override TEntity Update(TEntity entity)
        {
            if (Context.Entry(entity).State == EntityState.Detached)
            {
                Table.Attach(entity);
            }
            Context.Entry(entity).State = EntityState.Modified;
            return entity;
        }

        /// <summary>
        /// Inserts the entity unless one with its id is stored, which it updates.
        /// </summary>
        public override TEntity InsertOrUpdate(TEntity entity) =>
            !entity.IsTransient() && Table.AsNoTracking().Any(CreateEqualityExpressionForId(entity.Id)) ? Update(entity) : Insert(entity);

        /// <summary>
        /// The *AndGetId methods save, so that the id is the stored one.
        /// </summary>
        public override TPrimaryKey InsertAndGetId(TEntity entity)
        {
            Insert(entity);
            Context.SaveChanges();
            return entity.Id;
        }

        public override TPrimaryKey InsertOrUpdateAndGetId(TEntity entity)
        {
            InsertOrUpdate(entity);
            Context.SaveChanges();
            return entity.Id;
        }

        public override void Delete(TEntity entity)
        {
            if (Context.Entry(entity).State == EntityState.Detached)
            {
                Table.Attach(entity);
            }
            Table.Remove(entity);
        }

        public override void Delete(TPrimaryKey id)
        {
            var entity = FirstOrDefault(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }
    }

    public class EfCoreRepositoryBase<TDbContext, TEntity> : EfCoreRepositoryBase<TDbContext, TEntity, int>, IRepository<TEntity>
        where TEntity : class, IEntity<int>
        where TDbContext : DbContext
    {
        public EfCoreRepositoryBase(IDbContextProvider<TDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }
    }
}
