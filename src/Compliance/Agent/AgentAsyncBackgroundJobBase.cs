using System;
using System.Reflection;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Events.Bus;
using Abp.MultiTenancy;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.CancelTokens;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Base of the agent's jobs, run by ABP's background job manager, each in a unit of work. A job
    /// names its task in a public const TaskName, which AgentJobManager matches.
    /// </summary>
    [UnitOfWork]
    public abstract class AgentAsyncBackgroundJobBase<TArgs> : AsyncBackgroundJob<TArgs>
    {
        private SqlServerApi _dbapi;

        public IConfiguration ConfigurationProvider { get; set; }

        public TenantManager TenantManager { get; set; }

        public CancelTokenService CancelTokenService { get; set; }

        public StoreContractsProvisioner StoreContractsProvisioner { get; set; }

        public IDbPerTenantConnectionStringResolver ConnectionStringResolver { get; set; }

        public IEventBus EventBus { get; set; } = NullEventBus.Instance;

        /// <summary>
        /// The job's type, from its TaskName.
        /// </summary>
        public JobTypeId JobTypeId => Enum.Parse<JobTypeId>(((string)GetType().GetField("TaskName", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null)).Replace('.', '_'));

        /// <summary>
        /// The SQL Server database of the unit of work's tenant; connects when first used.
        /// </summary>
        protected SqlServerApi Dbapi => _dbapi ??= new SqlServerApi(new SqlConnection(
            ConnectionStringResolver.GetNameOrConnectionString(new DbPerTenantConnectionStringResolveArgs(CurrentUnitOfWork.GetTenantId()))));

        protected bool StopRequested { get; private set; }

        protected void RequestStop() => StopRequested = true;

        protected T Resolve<T>() => IocManager.Instance.Resolve<T>();
    }
}
