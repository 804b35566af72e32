/*
 * Configures the SOS module through ABP's startup steps. PreInitialize turns on multitenancy,
 * takes the Default connection string, adds the setting providers, replaces the setting store with
 * the repository-backed SettingStore, creates API controllers for the assembly's application
 * services and loads JSON localization. Initialize registers services by convention, registers one
 * SQLite options instance that also becomes ComplianceDbContext.DefaultOptions, and fills the
 * static service handles. PostInitialize creates the schema and starts an in-memory Hangfire
 * server, which Shutdown disposes.
 */
using Abp.AspNetCore;
using Abp.AspNetCore.Configuration;
using Abp.AutoMapper;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore;
using Abp.Localization.Dictionaries;
using Abp.Localization.Dictionaries.Json;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Reflection.Extensions;
using Hangfire;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Alerts.Operational;

using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.People;
using Peltafen.Compliance.Resources;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// The SOS module: registers its services, settings and application services (served as
    /// /api/services/app/...) and makes the database schema when it starts.
    /// </summary>
    [DependsOn(typeof(AbpAspNetCoreModule), typeof(AbpAutoMapperModule), typeof(AbpEntityFrameworkCoreModule))]
    public class ComplianceSosApplicationModule : AbpModule
    {
        /// <summary>
        /// The platform's alert service, for the jobs.
        /// </summary>
        public static IAlertService AlertService { get; private set; }

        public override void PreInitialize()
        {
            Configuration.MultiTenancy.IsEnabled = true;
            // Runs only when the host has registered IConfiguration; otherwise the default
            // connection string is left as it was.
            if (IocManager.IsRegistered<IConfiguration>())
            {
                Configuration.DefaultNameOrConnectionString = IocManager.Resolve<IConfiguration>().GetConnectionString("Default");
            }
            Configuration.Settings.Providers.Add<SosSettingProvider>();
            Configuration.Settings.Providers.Add<Peltafen.Compliance.Configuration.AppSettingProvider>();
            // Setting reads and writes go to the Setting table through SettingStore, with a new
            // store on each resolution.
            Configuration.ReplaceService<Abp.Configuration.ISettingStore, Peltafen.Compliance.Configuration.SettingStore>(DependencyLifeStyle.Transient);
            Configuration.Modules.AbpAspNetCore().CreateControllersForAppServices(typeof(ComplianceSosApplicationModule).GetAssembly());
            Configuration.Localization.Sources.Add(new DictionaryBasedLocalizationSource(Strings.SourceName,
                new JsonEmbeddedFileLocalizationDictionaryProvider(typeof(ComplianceSosApplicationModule).GetAssembly(), "Peltafen.Compliance.SosModule.Localization")));
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(ComplianceSosApplicationModule).GetAssembly());
            // The options are built once from the connection string and registered as a single
            // instance, so injected contexts and those made with new ComplianceDbContext() share
            // them.
            IocManager.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<DbContextOptions<ComplianceDbContext>>()
                .Instance(new DbContextOptionsBuilder<ComplianceDbContext>().UseSqlite(Configuration.DefaultNameOrConnectionString).Options));
            // Must follow the registration above and come before any parameterless
            // ComplianceDbContext is made.
            ComplianceDbContext.DefaultOptions = IocManager.Resolve<DbContextOptions<ComplianceDbContext>>();
            AbpEntityFrameworkCoreModule.RegisterDbContext<ComplianceDbContext>(IocManager);
            IocManager.Register<IDbPerTenantConnectionStringResolver, DbPerTenantConnectionStringResolver>(DependencyLifeStyle.Transient);
            // Resolved after registration by convention, so the static handles set here and below
            // can be used by code that does not receive services by injection.
            AlertService = IocManager.Resolve<IAlertService>();

            PersonIntegracionService = IocManager.Resolve<PersonIntegracionService>();
            SosCuentaRepository = IocManager.Resolve<IRepository<SosCuenta, long>>();
            PersonRepository = IocManager.Resolve<IRepository<Person, long>>();
        }

        public override void PostInitialize()
        {
            // Resolved as disposable, so the context used only to create the schema is released
            // when the method ends.
            using var dbContext = IocManager.ResolveAsDisposable<ComplianceDbContext>();
            // EnsureCreated builds the schema from the model only when the database does not
            // exist; it runs no migrations and leaves an existing schema as it is.
            dbContext.Object.Database.EnsureCreated();

            // CaptureJobLauncher's jobs run on Hangfire, in memory, in this host.
            GlobalConfiguration.Configuration.UseInMemoryStorage().UseActivator(new AbpHangfireJobActivator());
            // Started after the global storage and activator are set, because the server uses that
            // global configuration.
            _hangfireServer = new BackgroundJobServer();
        }

        public override void Shutdown()
        {
            // The null check covers a shutdown that happens before PostInitialize has made the
            // server.
            _hangfireServer?.Dispose();
        }

        private BackgroundJobServer _hangfireServer;

        /// <summary>
        /// Null until Initialize has run, as are the other static handles.
        /// </summary>
        public static PersonIntegracionService PersonIntegracionService { get; private set; }

        public static IRepository<SosCuenta, long> SosCuentaRepository { get; private set; }

        public static IRepository<Person, long> PersonRepository { get; private set; }
    }
}
