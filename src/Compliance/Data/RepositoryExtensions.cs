using System;
using System.Linq;
using System.Linq.Expressions;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.Data
{
    public static class RepositoryExtensions
    {
        /// <summary>
        /// The first entity that matches; throws when none does.
        /// </summary>
        public static TEntity First<TEntity, TKey>(this IRepository<TEntity, TKey> repository, Expression<Func<TEntity, bool>> predicate)
            where TEntity : class, IEntity<TKey> => repository.GetAll().First(predicate);
    }
}
