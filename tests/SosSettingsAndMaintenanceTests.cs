/*
 * Checks that SOS settings are stored per tenant, and that recomputing stale accumulators counts
 * each one's operations over its period. Each test uses its own tenant id and its own operations
 * table. Two tests seed accumulators at 99 items, start the recompute either through the endpoint
 * or by running the job in process, then read the stored rows back through a fresh context.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Abp.Dependency;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Maintenance;
using Peltafen.Compliance.SosModule.Parametrization;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// xUnit gives every class in the "Host" collection the same HostFixture and never runs them in
    /// parallel.
    /// </summary>
    [Collection("Host")]
    public class SosSettingsAndMaintenanceTests
    {
        private readonly HostFixture _host;

        public SosSettingsAndMaintenanceTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task Settings_are_changed_and_read_back_for_one_tenant_while_another_keeps_its_own()
        {
            var update = await _host.Call(701, "SosSettings", "UpdateSettings",
                new { acumulaPersonasCuenta = "0", finDeSemanaP = false, mestralParameters = "{\"umbral\":5}" }, verb: HttpMethod.Put);
            Assert.True((bool)update["success"]);

            var changed = (await _host.Call(701, "SosSettings", "GetSettings"))["result"];
            var other = (await _host.Call(702, "SosSettings", "GetSettings"))["result"];
            Assert.Equal(("0", false, "{\"umbral\":5}"), ((string)changed["acumulaPersonasCuenta"], (bool)changed["finDeSemanaP"], (string)changed["mestralParameters"]));
            // Tenant 702 was never updated, so it still reports the defaults "1", true and no
            // parameters, which shows the update reached tenant 701 only.
            Assert.Equal(("1", true, null), ((string)other["acumulaPersonasCuenta"], (bool)other["finDeSemanaP"], (string)other["mestralParameters"]));
        }

        [Fact]
        public async Task Recompute_makes_the_job_count_each_accumulators_operations_over_its_period()
        {
            var (todas, creditos, sinConfiguracion) = SeedStaleAcumulators(703);

            Assert.True((bool)(await _host.Call(703, "SosMaintenance", "RecomputeRegisteredAcumulators", new { }))["success"]);

            // The counts can change after the endpoint has returned, so this polls until the first
            // accumulator leaves its seeded 99, at most 60 times 500 ms (about 30 seconds).
            for (var i = 0; i < 60 && Read(todas).ItemCount == 99; i++)
                await Task.Delay(500);
            // Only tenant 703, person 9876 and March match: 100.50 + 200.25 + 50 = 350.75. The 31
            // March 23:59 row counts; the April row, person 5555 and tenant 1 do not.
            Assert.Equal((3L, "350.75"), (Read(todas).ItemCount, Read(todas).Amount));
            // The credit criteria keep only the two 'C' rows: 100.50 + 50 = 150.5.
            Assert.Equal((2L, "150.5"), (Read(creditos).ItemCount, Read(creditos).Amount));
            // This id does not follow the acc pattern of the other two, so the job leaves it at
            // 99.
            Assert.Equal(99L, Read(sinConfiguracion).ItemCount);
        }

        [Fact]
        public async Task An_unknown_process_name_does_nothing()
        {
            var (todas, _, _) = SeedStaleAcumulators(704);
            var job = _host.Resolve<SosMaintenanceAsyncBackgroundJob>();

            // A process name the job does not recognise must return without touching any
            // accumulator.
            await job.ExecuteAsync(new JobArgs { TenantId = 704, Process = "Desconocido" });

            Assert.Equal((99L, "1"), (Read(todas).ItemCount, Read(todas).Amount));
        }

        /// <summary>
        /// Operations of the tenant's table and two stale accumulators of person 9876 over March
        /// 2024: one counts all its operations, one only credits; a third names no configuration.
        /// </summary>
        private (string, string, string) SeedStaleAcumulators(int tenantId)
        {
            var table = "Operaciones" + tenantId;
            using (var db = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>())
            {
                db.Object.Database.ExecuteSqlRaw($"CREATE TABLE {table} (TenantId INTEGER, PersonId INTEGER, Fecha TEXT, Monto TEXT, Sentido TEXT)");
                db.Object.Database.ExecuteSqlRaw($@"INSERT INTO {table} VALUES ({tenantId}, 9876, '2024-03-01 09:00:00', '100.50', 'C'),
                    ({tenantId}, 9876, '2024-03-15', '200.25', 'D'), ({tenantId}, 9876, '2024-03-31 23:59:00', '50', 'C'),
                    ({tenantId}, 9876, '2024-04-01', '999', 'C'), ({tenantId}, 5555, '2024-03-10', '7', 'C'), (1, 9876, '2024-03-10', '1000', 'C')");
            }
            SosAcumulatorConfiguration Config(string criteria) => new SosAcumulatorConfiguration
            {
                TenId = tenantId, AclPeriodo = "MM", AclTabla = table, AclColumnaFecha = "Fecha", AclColumnaMonto = "Monto",
                AclIdAcumulableFormato = "{a}.PersonId", AclFilterCriteria = criteria
            };
            var all = Config(null);
            var credits = Config("{a}.Sentido = 'C'");
            // Seeding assigns the configuration ids that the accumulator ids below embed, so it
            // has to come first.
            _host.Seed(all, credits);
            SosAcumulator Stale(string id) => new SosAcumulator { Id = id, TenantId = tenantId, PersonId = 9876, ItemCount = 99, Amount = "1" };
            // The ids read acc{configuration id}.{person}.{first day}.{last day}.{period}, and
            // every row starts at 99 and "1" so any recompute shows.
            var acumulators = new[] { Stale($"acc{all.Id}.9876.20240301.20240331.MM"), Stale($"acc{credits.Id}.9876.20240301.20240331.MM"), Stale($"FIRMEZA_IGR.{tenantId}") };
            _host.Seed(acumulators);
            return (acumulators[0].Id, acumulators[1].Id, acumulators[2].Id);
        }

        private static SosAcumulator Read(string id)
        {
            using var db = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>();
            // A new context read with AsNoTracking returns the stored row, not a cached entity,
            // which the polling loop needs.
            return db.Object.Sos_Acumuladores.AsNoTracking().Single(a => a.Id == id);
        }
    }
}
