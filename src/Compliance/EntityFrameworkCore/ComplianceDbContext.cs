/*
 * Defines the EF Core model and data access for the compliance schema on ABP's AbpDbContext, whose
 * tenant and data filters follow CurrentTenantId. Each DbSet is a table. A few read-only
 * IQueryable properties give other views of that data: People and Users stand for sets under other
 * names, SosAcumulators eagerly loads the configuration, and SosAlycOperacionListViews projects
 * Alyc operations into list rows. There are three constructors: one that reads the static
 * DefaultOptions, one for injected options, and one that fixes the tenant on an existing SQLite
 * connection.
 */
using System.Data.Common;
using System.Linq;
using Abp.Domain.Entities;
using Abp.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Alerts.Operational;

using Peltafen.Compliance.Alerts.Parametrization;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.CancelTokens;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Data.Responsability;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.MultiTenancy;

using Peltafen.Compliance.Parameterization.Geo;
using Peltafen.Compliance.People;
using Peltafen.Compliance.RiskMatrix.Parametrization;
using Peltafen.Compliance.SosModule.Alyc;
using Peltafen.Compliance.SosModule.Banking;
using Peltafen.Compliance.SosModule.Collaborators;
using Peltafen.Compliance.SosModule.Concesionarios;
using Peltafen.Compliance.SosModule.Cva;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Psp;
using Peltafen.Compliance.SosModule.Sgr;
using Peltafen.Compliance.SosModule.Universal;
using Peltafen.Compliance.Workflows;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    /// <summary>
    /// The platform's database (SQLite here in place of SQL Server); the schema is made from this model.
    /// </summary>
    public class ComplianceDbContext : AbpDbContext
    {
        public DbSet<Descriptive> Descriptives { get; set; }

        /// <summary>
        /// Read by ComplianceDataCatalogs.OptionsEmpresas; Empresa is IMustHaveTenant, so ABP
        /// limits queries to the current tenant's rows.
        /// </summary>
        public DbSet<Empresa> Empresas { get; set; }

        public DbSet<Person> Persons { get; set; }

        public DbSet<SosCuenta> SosCuentas { get; set; }

        public DbSet<SosCuentaPerson> SosCuentaPersons { get; set; }

        public DbSet<SosUniversalMonitoreo> SosUniversalMonitoreos { get; set; }

        public DbSet<SosAlertSnapshotStore> SosAlertSnapshotStores { get; set; }

        /// <summary>
        /// The Setting rows that SettingStore reads and writes through its repository.
        /// </summary>
        public DbSet<Setting> Settings { get; set; }

        public DbSet<TenantParameter> TenantParameters { get; set; }

        public DbSet<SosAcumulatorConfiguration> SosAcumulatorConfigurations { get; set; }

        /// <summary>
        /// Querying this set directly leaves SosConfig unloaded; SosAcumulators adds the Include.
        /// </summary>
        public DbSet<SosAcumulator> Sos_Acumuladores { get; set; }

        /// <summary>
        /// Users gives read-only access to this set as a plain query.
        /// </summary>
        public DbSet<User> ComplianceUsers { get; set; }

        public DbSet<NaturalPerson> NaturalPeople { get; set; }

        public DbSet<LegalPerson> LegalPeople { get; set; }

        public DbSet<PersonType> PersonTypes { get; set; }

        public DbSet<HlPerson> HlPeople { get; set; }

        public DbSet<SosOperacionTipo> SosOperacionTipos { get; set; }

        public DbSet<SosProducto> SosProductos { get; set; }

        public DbSet<SosMoneda> SosMonedas { get; set; }

        public DbSet<SosCanalVentaProducto> SosCanalVentaProductos { get; set; }

        public DbSet<SosAlycOperacion> SosAlycOperaciones { get; set; }

        public DbSet<SosBankingOperacion> SosBankingOperaciones { get; set; }

        public DbSet<SosBankingOperacionDetalle> SosBankingOperacionDetalles { get; set; }

        /// <summary>
        /// BaseQuery in SosConcesionariosOperacionListView uses this set as the source of its list
        /// query.
        /// </summary>
        public DbSet<SosConcesionariosOperacion> SosConcesionariosOperacion { get; set; }

        /// <summary>
        /// SosCvaOperacion carries a Timestamp row version, so EF Core checks it when these rows
        /// are updated concurrently.
        /// </summary>
        public DbSet<SosCvaOperacion> SosCvaOperacion { get; set; }

        public DbSet<SosPspOperacion> SosPspOperacions { get; set; }

        public DbSet<SosSgrOperacion> SosSgrOperacions { get; set; }

        public DbSet<SosCaptureConfiguration> SosCaptureConfigurations { get; set; }

        public DbSet<ImportConfiguration> ImportConfigurations { get; set; }

        public DbSet<ErrorLog> ErrorLogs { get; set; }

        public DbSet<ResponsabilityBase> ResponsabilityBases { get; set; }

        public DbSet<ResponsabilityReportability> ResponsabilityReportability { get; set; }

        public DbSet<SosPersonBehavior> SosPersonBehavior { get; set; }

        public DbSet<SosSubAcumulator> SosSubAcumulators { get; set; }

        public DbSet<SosAcumulatorCalculo> SosAcumulatorCalculos { get; set; }

        public DbSet<RuleMetricComputation> RuleMetricComputations { get; set; }

        public DbSet<Tenant> Tenants { get; set; }

        public DbSet<AgentTaskStatus> AgentTaskStatuses { get; set; }

        public DbSet<CancelToken> CancelTokens { get; set; }

        public DbSet<OperationalAlert> OperationalAlerts { get; set; }

        public DbSet<Alert> Alerts { get; set; }

        public DbSet<SosUmbral> SosUmbral { get; set; }

        public DbSet<SosAperturacionOperacionCuentaPersonConfig> SosAperturacionOperacionCuentaPersonConfigs { get; set; }

        public DbSet<Country> Countries { get; set; }

        public DbSet<WorkflowDefinition> WorkflowDefinitions { get; set; }

        public DbSet<MatrixConfiguration> MatrixConfigurations { get; set; }

        public DbSet<RuleConfiguration> RuleConfigurations { get; set; }

        public DbSet<ComplianceFrameworkSequenceItem> ComplianceFrameworkSequenceItems { get; set; }

        /// <summary>
        /// Read by ComplianceDataCatalogs.OptionsBranches.
        /// </summary>
        public DbSet<Sucursal> Sucursales { get; set; }

        public DbSet<Pais> Pais { get; set; }

        public DbSet<Provincia> Provincias { get; set; }

        public DbSet<IdentificationType> IdentificationTypes { get; set; }

        public DbSet<CollaboratorType> CollaboratorTypes { get; set; }

        public DbSet<ApproxLocation> ApproxLocations { get; set; }

        public DbSet<BicAddressType> BicAddressTypes { get; set; }

        public DbSet<DespachoConcepto> DespachoConceptos { get; set; }

        public DbSet<LiquidacionConcepto> LiquidacionConceptos { get; set; }

        public DbSet<DespachoEgreso> DespachoEgresos { get; set; }

        public DbSet<OrigenFondos> OrigenFondos { get; set; }

        public DbSet<SosOperacionEstado> SosOperacionEstados { get; set; }

        public DbSet<SosAlycBoleto> SosAlycBoletos { get; set; }

        public DbSet<SosProductoTarjeta> SosProductoTarjetas { get; set; }

        public DbSet<SosProductoPrestamo> SosProductoPrestamos { get; set; }

        /// <summary>
        /// Exposes Persons as a query only, so callers holding it cannot add or remove rows through
        /// it.
        /// </summary>
        public IQueryable<Person> People => Persons;

        /// <summary>
        /// Built on each access by SosOperacionListView.From from this context and the Alyc
        /// operations set; the row shape and joins are defined there.
        /// </summary>
        public IQueryable<SosAlycOperacionListView> SosAlycOperacionListViews => SosOperacionListView.From<SosAlycOperacionListView, SosAlycOperacion>(this, SosAlycOperaciones);

        /// <summary>
        /// The accumulators with their configuration.
        /// </summary>
        public IQueryable<SosAcumulator> SosAcumulators => Sos_Acumuladores.Include(a => a.SosConfig);

        /// <summary>
        /// Exposes ComplianceUsers as a query only.
        /// </summary>
        public IQueryable<User> Users => ComplianceUsers;

        /// <summary>
        /// The options of a context made with new ComplianceDbContext() (set by the module at start).
        /// </summary>
        public static DbContextOptions<ComplianceDbContext> DefaultOptions { get; set; }

        /// <summary>
        /// Passes the static DefaultOptions on, so it must only run after the module's Initialize
        /// has assigned them.
        /// </summary>
        public ComplianceDbContext() : this(DefaultOptions)
        {
        }

        /// <summary>
        /// The constructor that dependency injection uses with the registered options; it sets no
        /// tenant, so CurrentTenantId comes from the base class.
        /// </summary>
        public ComplianceDbContext(DbContextOptions<ComplianceDbContext> options) : base(options)
        {
        }

        /// <summary>
        /// A context of the tenant on the connection (which it disposes with itself when it owns it).
        /// </summary>
        public ComplianceDbContext(int? tenantId, DbConnection connection, bool contextOwnsConnection)
            : base(new DbContextOptionsBuilder<ComplianceDbContext>().UseSqlite(connection, contextOwnsConnection).Options)
        {
            // A null tenantId leaves the tenant of the unit of work or session in force.
            _tenantId = tenantId;
        }

        /// <summary>
        /// Set only by the connection constructor; null after the other two.
        /// </summary>
        private readonly int? _tenantId;

        /// <summary>
        /// Example: a context made with tenant 3 filters as tenant 3 whatever the session holds; a
        /// context made with null falls back to the base class's tenant.
        /// </summary>
        protected override int? CurrentTenantId => _tenantId ?? base.CurrentTenantId;

        /// <summary>
        /// The tenant the context works for (that of the unit of work, else of the session).
        /// </summary>
        public int? TenantId => CurrentTenantId;
    }
}
