/*
 * Lets a capture-grid plug-in answer which repository names it serves, build the option maps for
 * their columns from the tenant's lookup tables, and load rows through RepositoryDataService. A
 * subclass normally overrides GetColumnsOptionsAsync, fills an options dictionary with the
 * AddOptionsTo overloads from lists fetched through Context, and gets a repository query runner
 * from GetRepositoryDataService. That runner runs a caller-supplied query under the tenant, and
 * the RepositoryDataList it returns can be turned into descriptives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Localization;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.People;
using Peltafen.Compliance.Resources;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// A capture-grid plug-in: the repository names it serves, the column options of each and the
    /// DataServices that stores its rows. Unless overridden, a service named
    /// {Prefix}RepositoryServices serves the name "{Prefix}DataServices.{Prefix}", its rows stored by
    /// the {Prefix}DataServices of its namespace.
    /// </summary>
    public abstract class RepositoryServices : AbpServiceBase, ITransientDependency
    {
        protected RepositoryServices()
        {
            // Setting this lets the base class's L() look up texts in the Strings source.
            LocalizationSourceName = Strings.SourceName;
        }

        /// <summary>
        /// Set by property injection; if it is still null, GetRepositoryDataService throws
        /// NullReferenceException.
        /// </summary>
        public IIocResolver IocResolver { get; set; }

        public IRepository<SosOperacionTipo, long> SosOperationTypesRepository { get; set; }

        public IRepository<SosProducto, long> SosProductosRepository { get; set; }

        public IRepository<IdentificationType, long> IdentificationTypesRepository { get; set; }

        public IRepository<Empresa> EmpresasRepository { get; set; }

        public IRepository<Sucursal, long> SucursalesRepository { get; set; }

        public IRepository<SosMoneda, long> SosMonedasRepository { get; set; }

        /// <summary>
        /// The compliance database of the current unit of work.
        /// </summary>
        protected ComplianceDbContext Context => CurrentUnitOfWork.GetDbContext<ComplianceDbContext>();

        protected IUnitOfWorkManager _unitOfWorkManager => UnitOfWorkManager;

        /// <summary>
        /// Replace removes every occurrence, so "SanctionsRepositoryServices" gives "Sanctions". A
        /// type name without that suffix is used whole.
        /// </summary>
        private string Prefix => GetType().Name.Replace("RepositoryServices", "");

        /// <summary>
        /// The comparison is ordinal and case-sensitive, and tenantId is ignored. With prefix
        /// "Sanctions", only "SanctionsDataServices.Sanctions" matches.
        /// </summary>
        public virtual Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName) =>
            Task.FromResult(repositoryName == $"{Prefix}DataServices.{Prefix}");

        public virtual Task<IEnumerable<RepositoryColumnOptions>> GetColumnsOptionsAsync(int? tenantId, string repositoryName) =>
            Task.FromResult(Enumerable.Empty<RepositoryColumnOptions>());

        /// <summary>
        /// Looks only in the subclass's own assembly and namespace; Assembly.GetType returns null
        /// when no such type exists.
        /// </summary>
        public virtual Type GetRepositoryDataServiceType(string repositoryName) =>
            GetType().Assembly.GetType($"{GetType().Namespace}.{Prefix}DataServices");

        /// <summary>
        /// The tenant's rows of the table.
        /// </summary>
        protected Task<List<T>> GetDescriptiveEnumerableByTableAsync<T>(int? tenantId, ILocalizationManager localizationManager, ComplianceDbContext context)
            where T : class, IMustHaveTenant =>
            context.Set<T>().Where(it => it.TenantId == tenantId).ToListAsync();

        /// <summary>
        /// Assigning through the indexer makes a repeated key overwrite its value instead of
        /// throwing.
        /// </summary>
        protected void AddOptionsTo(IDictionary<string, object> options, string key, string value) => options[key] = value;

        protected void AddOptionsTo(IDictionary<string, object> options, IEnumerable<Descriptive> items)
        {
            // Ids become the string keys, so of two items with the same id the later name wins.
            foreach (var item in items)
                options[item.Id.ToString()] = item.Nombre;
        }

        protected void AddOptionsTo(IDictionary<string, object> options, IEnumerable<Empresa> items)
        {
            foreach (var item in items)
                options[item.Id.ToString()] = item.Nombre;
        }

        /// <summary>
        /// Users show their name and collaborator type.
        /// </summary>
        protected void AddOptionsTo(IDictionary<string, object> options, IEnumerable<User> items)
        {
            // When CollaboratorType is null the text keeps empty parentheses, as in "name ()".
            foreach (var item in items)
                options[item.Id.ToString()] = $"{item.FullName} ({item.CollaboratorType?.Nombre})";
        }

        /// <summary>
        /// Each call resolves the repository from the container and makes a new wrapper; nothing is
        /// cached.
        /// </summary>
        protected RepositoryDataService<T> GetRepositoryDataService<T>() where T : class, IEntity<long> =>
            new RepositoryDataService<T>(IocResolver.Resolve<IRepository<T, long>>(), UnitOfWorkManager);

        /// <summary>
        /// These lists read through Context, so they need an active unit of work.
        /// </summary>
        protected Task<List<Empresa>> GetCompanyListAsync(int? tenantId) => GetDescriptiveEnumerableByTableAsync<Empresa>(tenantId, LocalizationManager, Context);

        protected Task<List<Sucursal>> GetSubsidiaryListAsync(int? tenantId) => GetDescriptiveEnumerableByTableAsync<Sucursal>(tenantId, LocalizationManager, Context);

        protected Task<List<Pais>> GetCountryListAsync(int? tenantId) => GetDescriptiveEnumerableByTableAsync<Pais>(tenantId, LocalizationManager, Context);
    }

    /// <summary>
    /// Queries a repository for a tenant.
    /// </summary>
    public class RepositoryDataService<T> where T : class, IEntity<long>
    {
        private readonly IRepository<T, long> _repository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public RepositoryDataService(IRepository<T, long> repository, IUnitOfWorkManager unitOfWorkManager)
        {
            _repository = repository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Runs the query on the repository as the tenant; it gets an empty list to start from.
        /// </summary>
        public async Task<RepositoryDataList<T>> GetAllAsync(int? tenantId, Func<IRepository<T, long>, List<T>, Task<List<T>>> query)
        {
            // SetTenantId returns a scope that restores the previous tenant on dispose. Because
            // the query is awaited inside it, the tenant filter holds for the whole query. This
            // line needs a current unit of work.
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                // The empty list is only a starting point that the query may fill or ignore; its
                // result is copied into the RepositoryDataList.
                return new RepositoryDataList<T>(await query(_repository, new List<T>()));
            }
        }
    }

    /// <summary>
    /// Rows of a repository, also taken as descriptives.
    /// </summary>
    public class RepositoryDataList<T> : List<T>
    {
        public RepositoryDataList(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// The conversion builds a new list, and Cast throws InvalidCastException for any item that
        /// is not a Descriptive.
        /// </summary>
        public static implicit operator List<Descriptive>(RepositoryDataList<T> list) => list.Cast<Descriptive>().ToList();
    }
}
