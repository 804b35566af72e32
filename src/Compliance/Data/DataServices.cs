using System;
using System.Collections.Generic;
using System.Linq;
using Abp;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Timing;
using Abp.UI;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Resources;
using Peltafen.Compliance.SosModule;
using Peltafen.Compliance.SosModule.Concesionarios;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// Stores the rows captured for a repository. Unless overridden, a row goes to the table of the
    /// entity its model names ({Entity}DataModel), inserted, or updated when its id is stored.
    /// </summary>
    public abstract class DataServices : AbpServiceBase, ITransientDependency
    {
        protected DataServices()
        {
            LocalizationSourceName = Strings.SourceName;
        }

        public IIocResolver IocResolver { get; set; }

        public IRepository<SosOperacionEstado> SosOperacionEstadosRepository { get; set; }

        public IRepository<SosConcesionariosOperacion, string> SosOperacionesRepository { get; set; }

        public IRepository<SosConcesionariosOperacion, string> SosConcesionariosOperacionesRepository { get; set; }

        /// <summary>
        /// The operation row the service builds.
        /// </summary>
        protected SosConcesionariosOperacion Model { get; } = new SosConcesionariosOperacion();

        /// <summary>
        /// The instant of the capture, one for all it writes.
        /// </summary>
        protected DateTime Timestamp { get; } = Clock.Now;

        /// <summary>
        /// The tenant of the current unit of work.
        /// </summary>
        public int TenantId => CurrentUnitOfWork.GetTenantId() ?? 0;

        private string Prefix => GetType().Name.Replace("CaptureOnlyDataServices", "").Replace("CaptureOnlyDataService", "");

        /// <summary>
        /// The model a row is read into: {Prefix}DataModel of the service's namespace, else DataModel.
        /// </summary>
        public virtual Type ModelType => GetType().Assembly.GetType($"{GetType().Namespace}.{Prefix}DataModel") ?? typeof(DataModel);

        /// <summary>
        /// The entity the base Upsert stores the model in; null: the one the model names.
        /// </summary>
        protected virtual Type EntityType => null;

        private SqlServerApi _dbApi;

        /// <summary>
        /// SQL Server (ConnectionStrings:SqlServer), for the business processes.
        /// </summary>
        public SqlServerApi DbApi => _dbApi ??= new SqlServerApi(new SqlConnection(IocResolver.Resolve<IConfiguration>().GetConnectionString("SqlServer")));

        /// <summary>
        /// Stores the row as sent (its zeros and falses too), with what the service set on the model (e.g. a new id).
        /// </summary>
        public virtual void Upsert(int? tenantId, long? userId, IDataModel model, string executionId, string data)
        {
            var values = data == null ? new JObject() : JObject.Parse(data);
            values.Merge(JObject.FromObject(model, JsonSerializer.Create(new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore })),
                new JsonMergeSettings { PropertyNameComparison = StringComparison.OrdinalIgnoreCase });
            Store(tenantId, EntityType ?? EntityTypeNamed(model.GetType().Name.Replace("DataModel", "")), values);
        }

        /// <summary>
        /// Stores the row given as JSON in the entity the repository name names (Sos{Business}AddOrEdit{Entity}CaptureOnly).
        /// </summary>
        protected void Upsert(int? tenantId, long? userId, string executionId, string repositoryName, string data) =>
            Store(tenantId, EntityTypeNamed(repositoryName.Replace("AddOrEdit", "").Replace("CaptureOnly", "")), JObject.Parse(data));

        private Type EntityTypeNamed(string name) =>
            CurrentUnitOfWork.GetDbContext<ComplianceDbContext>().Model.GetEntityTypes().FirstOrDefault(t => t.ClrType.Name == name)?.ClrType
            ?? throw new UserFriendlyException($"No hay tabla para {name}");

        private void Store(int? tenantId, Type entityType, JObject values)
        {
            var context = CurrentUnitOfWork.GetDbContext<ComplianceDbContext>();
            var key = context.Model.FindEntityType(entityType).FindPrimaryKey().Properties[0];
            var id = values.GetValue(key.Name, StringComparison.OrdinalIgnoreCase)?.ToObject(key.ClrType);
            var entity = id == null || key.ClrType.IsValueType && id.Equals(Activator.CreateInstance(key.ClrType)) ? null : context.Find(entityType, id);
            var stored = entity != null;
            entity ??= Activator.CreateInstance(entityType);
            JsonConvert.PopulateObject(values.ToString(), entity);
            ((IMustHaveTenant)entity).TenantId = tenantId.Value;
            if (!stored)
            {
                context.Add(entity);
            }
        }

        /// <summary>
        /// The business process new operations of this service go to ({Prefix}BusinessProcess0);
        /// null for other operations.
        /// </summary>
        public ISosOperacionBusinessProcess0 GetBusinessProcess(bool newOperations)
        {
            var type = GetType().Assembly.GetTypes().FirstOrDefault(t => t.Name == $"{Prefix}BusinessProcess0");
            return newOperations && type != null ? (ISosOperacionBusinessProcess0)IocResolver.Resolve(type) : null;
        }

        /// <summary>
        /// The row's own columns (those its model has no property for).
        /// </summary>
        protected IDictionary<string, JToken> BuildDynamicProperties(IDictionary<string, JToken> properties) => properties ?? new Dictionary<string, JToken>();

        /// <summary>
        /// The business rules identifier of this capture.
        /// </summary>
        protected string BuildBRI(int? tenantId, string schema) => $"{schema}.{tenantId}.{Timestamp:yyyyMMddHHmmssfff}";
    }
}
