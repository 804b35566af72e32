/*
 * Integration tests for the accumulator side: the person information service, the repository
 * queries used for IGR computation, and the tenant initializer that copies base accumulator
 * configurations. Data is seeded through the shared host fixture under test-specific tenant ids.
 * The initializer's run is expected to throw after sending its SQL Server insert, so the tests
 * capture that SqlCommand through the SqlClient diagnostic listener and replay it on the
 * SQLite-backed context to check the inserted row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Dependency;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Data.Responsability;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    [Collection("Host")]
    public class SosAcumulatorPlugInTests
    {
        private readonly HostFixture _host;

        public SosAcumulatorPlugInTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task Person_information_has_the_sections_of_the_behavior_and_accumulators()
        {
            var config = new SosAcumulatorConfiguration { TenId = 901, CatalogId = "Debit" };
            _host.Seed(config);
            var behavior = new SosPersonBehavior { TenantId = 901, PersonId = 9011, CatalogId = "Minorista" };
            _host.Seed(behavior);
            // Accumulators of person 9011, linked to the behavior and the configuration, all under
            // catalog "CA".
            SosAcumulator Acc(string id, SosValueType type, long count, string amount) => new SosAcumulator
            { Id = id, TenantId = 901, PersonId = 9011, PersonBehaviorId = behavior.Id, SosConfigId = config.Id, CatalogId = "CA", ValueType = type, ItemCount = count, Amount = amount };
            // Sub-accumulators for catalog "CA" in 2024; only January (10) and March (20) are
            // seeded, so other months read 0.
            SosSubAcumulator Sub(int month, long count) => new SosSubAcumulator
            { TenantId = 901, PersonBehaviorId = behavior.Id, CatalogId = "CA", WhithCatalogId = "Caja", ThroughCatalogId = "Efectivo", CalcStatistic = true, Year = 2024, Month = month, ItemCount = count };
            // One Cred accumulator with ItemCount 2 and amount "100.5" and one Debt with 3 and
            // "40"; they feed the sums in the first and fourth sections.
            _host.Seed(Acc("p901.1", SosValueType.Cred, 2, "100.5"), Acc("p901.2", SosValueType.Debt, 3, "40"), Sub(1, 10), Sub(3, 20));

            var still = new SosPersonBehavior { TenantId = 901, PersonId = 9013, CatalogId = "Quieto" };
            _host.Seed(still);
            _host.Seed(new SosSubAcumulator { TenantId = 901, PersonBehaviorId = still.Id, CatalogId = "CA", CalcStatistic = true, Month = 1 });

            var service = _host.Resolve<IPersonInformationService>();
            var result = await service.GetPersonInformationAsync(901, 9011);
            // Nothing is seeded for person 9012 here, and the result has no sections.
            var none = await service.GetPersonInformationAsync(901, 9012);
            // No movement in any month: the average is 0.
            var withoutMovement = await service.GetPersonInformationAsync(901, 9013);

            string Fields(int i) => string.Join(",", result.Sections[i].BasicFields.Select(f => $"{f.Name}={f.Value}"));
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, result.Sections.Select(s => s.Id));
            Assert.Equal("Catalogo=Minorista,CreditSum=2,DebitSum=3,CreditMountSum=100.5,DebitMountSum=40", Fields(0));
            Assert.Equal("CatalogId=CA,Actividad=,Canal=Caja,Product=Efectivo,Modality=False", Fields(2));
            Assert.Equal("Product=CA,Debit=40,Credit=100.5", Fields(3));
            Assert.StartsWith("Nombre=CA,Enero=10,EneroFecha=2024/1/1,Febrero=0,Marzo=20,MarzoFecha=2024/3/1,Abril=0", Fields(4));
            // Promedio averages the seeded months, (10 + 20) / 2 = 15; months without rows show 0
            // but do not lower the average.
            Assert.EndsWith("Diciembre=0,Promedio=15", Fields(4));
            Assert.Equal(16, result.Sections[4].MainColumnModel.Columns.Count);
            Assert.Equal("Personalizado/AcumulatorsPersonInformationService", result.Appearance);
            Assert.Empty(none.Sections);
            // Without accumulators only the first three sections appear, with the same appearance
            // as the full result.
            Assert.Equal(new[] { "1", "2", "3" }, withoutMovement.Sections.Select(s => s.Id));
            Assert.Equal(result.Appearance, withoutMovement.Appearance);
        }

        [Fact]
        public async Task Person_information_month_dates_take_the_year_of_the_twelve_months_to_the_last_and_no_movement_averages_zero()
        {
            var behavior = new SosPersonBehavior { Id = 260101, TenantId = 2601, PersonId = 260101, CatalogId = "Minorista" };
            _host.Seed(behavior);
            SosSubAcumulator Sub(string catalog, int year, int month, long count) => new SosSubAcumulator
            { TenantId = 2601, PersonBehaviorId = behavior.Id, CatalogId = catalog, CalcStatistic = true, Year = year, Month = month, ItemCount = count };
            // Catalog A has one row with count 0; catalog B has November 2023 (4) and February
            // 2024 (6), in two different years.
            _host.Seed(Sub("A", 2024, 5, 0), Sub("B", 2023, 11, 4), Sub("B", 2024, 2, 6));

            var result = await _host.Resolve<IPersonInformationService>().GetPersonInformationAsync(2601, 260101);

            string Field(int i, string name) => result.Sections[i].BasicFields.SingleOrDefault(f => f.Name == name)?.Value;
            // The sections at index 2 and 3 are the monthly sections of catalogs A and B, one per
            // catalog.
            Assert.Equal(new[] { "1", "2", "3", "4" }, result.Sections.Select(s => s.Id));
            // A's only month has count 0, so its average is 0 / 1 = 0.
            Assert.Equal(("A", "0"), (Field(2, "Nombre"), Field(2, "Promedio")));
            // B's average is (4 + 6) / 2 = 5, and each month date takes the year of its own row:
            // 2023 for November, 2024 for February.
            Assert.Equal(("2023/11/1", "2024/2/1", "5"), (Field(3, "NoviembreFecha"), Field(3, "FebreroFecha"), Field(3, "Promedio")));
        }

        [Fact]
        public void Repository_finds_the_earliest_firmeza_igr_accumulator_in_the_range_and_the_period_values()
        {
            var config = new SosAcumulatorConfiguration { TenId = 902 };
            _host.Seed(config);
            SosAcumulator Acc(string id, string clave, string fecha, string creado, SosValueType type = SosValueType.Cred, string amount = "0") => new SosAcumulator
            { Id = id, TenantId = 902, PersonId = 9021, Clave = clave, Fecha = DateTime.Parse(fecha), CreationTime = DateTime.Parse(creado), ValueType = type, Amount = amount };
            // igr902.c is dated after the range end and igr902.d has another Clave; the period
            // rows' ids hold the configuration id, the person, start and end dates and a period
            // code, three "MM" and one "AA".
            _host.Seed(Acc("igr902.a", "FIRMEZA_IGR", "2024-03-10 18:00", "2024-03-12"), Acc("igr902.b", "FIRMEZA_IGR", "2024-03-20", "2024-03-11"),
                Acc("igr902.c", "FIRMEZA_IGR", "2024-04-01", "2024-03-01"), Acc("igr902.d", "OTRA", "2024-03-15", "2024-01-01"),
                Acc($"acc{config.Id}.9021.20240101.20240131.MM", null, "2024-01-31", "2024-01-31", SosValueType.Cred, "10.5"),
                Acc($"acc{config.Id}.9021.20240201.20240229.MM", null, "2024-02-29", "2024-02-29", SosValueType.Debt, "7"),
                Acc($"acc{config.Id}.9021.20240301.20240331.MM", null, "2024-03-31", "2024-03-31", SosValueType.Cred, "3"),
                Acc($"acc{config.Id}.9021.20240101.20241231.AA", null, "2024-03-31", "2024-03-31", SosValueType.Cred, "99"));
            var repository = _host.Resolve<SosAcumulatorRepository>();

            // Expected igr902.b, whose Fecha lies inside the range and which was created before
            // igr902.a, whose Fecha is 18:00 on the start day, before the 23:00 start.
            Assert.Equal("igr902.b", repository.GetHigherRiskAcumulatorIdForIgrComputation(9021, new DateTime(2024, 3, 10, 23, 0, 0), new DateTime(2024, 3, 31)));
            // From 2024-05-01 with no end no FIRMEZA_IGR row qualifies, and "-1" is returned.
            Assert.Equal("-1", repository.GetHigherRiskAcumulatorIdForIgrComputation(9021, new DateTime(2024, 5, 1), null));
            // Only "MM" rows with ValueType Cred up to 2024-03-31 count: January 10.5 and March 3;
            // the February Debt row and the "AA" row are left out.
            Assert.Equal(new[] { 10.5m, 3m }, repository.GetPropertyValuesForIgrComputation(config, "MM", "Amount", "ValueType", "Cred", 9021, null, new DateTime(2024, 3, 31)));
        }

        [Fact]
        public async Task Tenant_initializer_copies_nothing_from_a_source_without_base_accumulators_and_inserts_the_others_on_sql_server()
        {
            // Tenant 903's only configuration has BaseConceptId "ACUM1", and initializing 904 from
            // it must write nothing.
            _host.Seed(new SosAcumulatorConfiguration { TenId = 903, BaseConceptId = "ACUM1", AclNombre = "Copiado" });
            var initializer = IocManager.Instance.ResolveAll<ITenantInitializer>().Single(i => i.Order == (int)ITenantInitializerOrder.Sos);

            await initializer.InitializeTenantAsync(903, 904);

            // A base configuration whose name holds single quotes, plus one responsibility base,
            // both for source tenant 905.
            var baseAcum = new SosAcumulatorConfiguration { TenId = 905, AclNombre = "Base 'A'", AclDescripcion = "D", AclCalculo = "SUM", AclPeriodo = "MM" };
            _host.Seed(baseAcum, new ResponsabilityBase { TenId = 905, AccessorKindId = 1, ProductId = 1 });
            var commands = new List<object>();
            // Each SqlClient diagnostic event is recorded as its payload's Command property, or
            // null when the payload has none, until the subscription is disposed when the test
            // ends.
            using var listener = DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(l =>
            {
                if (l.Name == "SqlClientDiagnosticListener")
                    l.Subscribe(new Observer<KeyValuePair<string, object>>(e => commands.Add(e.Value.GetType().GetProperty("Command")?.GetValue(e.Value))));
            }));
            // The commands sent before the expected InvalidOperationException stay recorded.
            await Assert.ThrowsAsync<InvalidOperationException>(() => initializer.InitializeTenantAsync(905, 906));

            using var db = new ComplianceDbContext();
            Assert.Equal(0, db.SosAcumulatorConfigurations.Count(c => c.TenId == 904 || c.TenId == 906));
            Assert.Equal(0, db.ResponsabilityBases.Count(r => r.TenId == 904 || r.TenId == 906));
            var command = Assert.IsType<Microsoft.Data.SqlClient.SqlCommand>(commands.First());
            // Carriage returns are removed so the prefix matches whatever line endings the command
            // text uses.
            Assert.StartsWith("insert into SosAcumulatorConfigurations\n(TEN_ID,ACLNOMBRE,", command.CommandText.Replace("\r", ""));
            // The copy targets tenant 906, passes the quoted name as a parameter value, and sends
            // TBC_ID as DBNull.
            Assert.Equal((906, "Base 'A'", (object)DBNull.Value), (command.Parameters["TEN_ID"].Value, command.Parameters["ACLNOMBRE"].Value, command.Parameters["TBC_ID"].Value));
            // The schema takes that insert, and the row is tenant 906's.
            db.Database.ExecuteSqlRaw(command.CommandText, command.Parameters.Cast<Microsoft.Data.SqlClient.SqlParameter>().Select(p => new Microsoft.Data.Sqlite.SqliteParameter("@" + p.ParameterName, p.Value)));
            var copied = db.SosAcumulatorConfigurations.Single(c => c.TenId == 906);
            Assert.Equal((906, "SUM", false), (copied.TenantId, copied.AclCalculo, copied.IsActive));

            // Tenant 907 already has a configuration whose BaseConceptId is "ACUM" plus the base
            // id, so the initializer sends no command for it.
            _host.Seed(new SosAcumulatorConfiguration { TenId = 907, BaseConceptId = "ACUM" + baseAcum.Id });
            commands.Clear();
            await initializer.InitializeTenantAsync(905, 907);
            Assert.Empty(commands);
        }

        [Fact]
        public async Task Tenant_initializer_inserts_the_copy_under_its_base_id_so_a_second_run_skips_it()
        {
            // With Id 260002 the copy is expected to get BaseConceptId "ACUM260002".
            var baseAcum = new SosAcumulatorConfiguration { Id = 260002, TenId = 2602, AclNombre = "Base", AclDescripcion = "D", AclCalculo = "SUM", AclPeriodo = "MM", AclFlags = 2 };
            _host.Seed(baseAcum);
            var initializer = IocManager.Instance.ResolveAll<ITenantInitializer>().Single(i => i.Order == (int)ITenantInitializerOrder.Sos);
            var commands = new List<object>();
            using var listener = DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(l =>
            {
                if (l.Name == "SqlClientDiagnosticListener")
                    l.Subscribe(new Observer<KeyValuePair<string, object>>(e => commands.Add(e.Value.GetType().GetProperty("Command")?.GetValue(e.Value))));
            }));
            await Assert.ThrowsAsync<InvalidOperationException>(() => initializer.InitializeTenantAsync(2602, 2603));

            // What SQL Server would have inserted, run on SQLite.
            var command = Assert.IsType<Microsoft.Data.SqlClient.SqlCommand>(commands.First());
            using var db = new ComplianceDbContext();
            // Each SqlClient parameter is replayed as a SQLite parameter named with an "@" prefix
            // so it binds to the replayed command text.
            db.Database.ExecuteSqlRaw(command.CommandText, command.Parameters.Cast<Microsoft.Data.SqlClient.SqlParameter>().Select(p => new Microsoft.Data.Sqlite.SqliteParameter("@" + p.ParameterName, p.Value)));
            Assert.Equal("ACUM" + baseAcum.Id, db.SosAcumulatorConfigurations.Single(c => c.TenId == 2603).BaseConceptId);

            commands.Clear();
            // The target already holds a configuration with that BaseConceptId, so no command is
            // sent and the count stays 1.
            await initializer.InitializeTenantAsync(2602, 2603);
            Assert.Empty(commands);
            Assert.Equal(1, db.SosAcumulatorConfigurations.Count(c => c.TenId == 2603));
        }

        /// <summary>
        /// Minimal IObserver that forwards each value to the given action and ignores completion
        /// and errors, so the listener subscriptions can be written as lambdas.
        /// </summary>
        private class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _next;
            public Observer(Action<T> next) => _next = next;
            public void OnNext(T value) => _next(value);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
