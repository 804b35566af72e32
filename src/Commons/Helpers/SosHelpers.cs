using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Abp.AutoMapper;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.SosModule.Commons.Helpers
{
    public static class SosHelpers
    {
        public static T MapTo<T>(this object source) => AutoMapExtensions.MapTo<T>(source);

        /// <summary>
        /// Maps source onto destination and returns destination.
        /// </summary>
        public static TDestination MapTo<TSource, TDestination>(this TSource source, TDestination destination) =>
            AutoMapExtensions.MapTo(source, destination);

        public static bool IsNotNull(this object value) => value != null;

        public static T GetAttributeOfType<T>(this MemberInfo member) where T : Attribute => member.GetCustomAttribute<T>();

        /// <summary>
        /// The display name of the type of that name among the types (its DisplayNameAttribute), else
        /// the name itself.
        /// </summary>
        public static string GetLocalizedString(this string typeName, IEnumerable<Type> types) =>
            types.FirstOrDefault(t => t.Name == typeName)?.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? typeName;

        /// <summary>
        /// The repository's rows; when showDeletedItems, the soft-deleted ones too (the SoftDelete
        /// filter is then off for the rest of the current unit of work).
        /// </summary>
        public static IQueryable<TEntity> CreateQuery<TEntity, TKey>(this IRepository<TEntity, TKey> repository, bool showDeletedItems)
            where TEntity : class, IEntity<TKey>
        {
            if (showDeletedItems)
            {
                ((AbpRepositoryBase<TEntity, TKey>)repository).UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete);
            }
            return repository.GetAll();
        }
    }
}
