using Abp.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Alerts.Operational;
using Peltafen.Compliance.CancelTokens;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    /// <summary>
    /// The platform's database (SQLite here in place of SQL Server); the schema is made from this model.
    /// </summary>
    public class ComplianceDbContext : AbpDbContext
    {
        public DbSet<Descriptive> Descriptives { get; set; }

        public DbSet<Empresa> Empresas { get; set; }

        public DbSet<Person> Persons { get; set; }

        public DbSet<SosCuenta> SosCuentas { get; set; }

        public DbSet<SosCuentaPerson> SosCuentaPersons { get; set; }

        public DbSet<SosAlertSnapshotStore> SosAlertSnapshotStores { get; set; }

        public DbSet<Setting> Settings { get; set; }

        public DbSet<TenantParameter> TenantParameters { get; set; }

        public DbSet<SosMoneda> SosMonedas { get; set; }

        public DbSet<SosAcumulatorConfiguration> SosAcumulatorConfigurations { get; set; }

        public DbSet<SosAcumulator> Sos_Acumuladores { get; set; }

        public DbSet<SosSubAcumulator> Sos_SubAcumulator { get; set; }

        public DbSet<Tenant> Tenants { get; set; }

        public DbSet<AgentTaskStatus> AgentTaskStatuses { get; set; }

        public DbSet<CancelToken> CancelTokens { get; set; }

        public DbSet<OperationalAlert> OperationalAlerts { get; set; }

        public DbSet<Alert> Alerts { get; set; }

        public ComplianceDbContext(DbContextOptions<ComplianceDbContext> options) : base(options)
        {
        }

        /// <summary>
        /// The tenant the context works for (that of the unit of work, else of the session).
        /// </summary>
        public int? TenantId => CurrentTenantId;
    }
}
