using Abp.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.SosModule.Banking;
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

        public DbSet<SosCaptureConfiguration> SosCaptureConfigurations { get; set; }

        public DbSet<ImportConfiguration> ImportConfigurations { get; set; }

        public DbSet<ErrorLog> ErrorLogs { get; set; }

        public DbSet<SosBankingOperacion> SosBankingOperaciones { get; set; }

        public ComplianceDbContext(DbContextOptions<ComplianceDbContext> options) : base(options)
        {
        }
    }
}
