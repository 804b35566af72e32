/*
 * Integration tests of row capture across business lines. Each test seeds a tenant's lookups,
 * reads a repository's column options, stores rows through Capture/StoreRow, and then reads the
 * entities back through ComplianceDbContext or the business's own service. Every test has its own
 * tenant id (501, 503, 505 and so on), and every query filters by it, so rows from other tests
 * sharing the Host collection stay out. StoreTwoThenZero stores a row, then stores the same id
 * again without its business columns, showing that an update happens in place and keeps those
 * columns.
 */
using System;
using System.Linq;
using Abp.Domain.Uow;
using Microsoft.Data.SqlClient;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Cva;
using Peltafen.Compliance.SosModule.Governance;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// The capture grids through the platform's entry (Capture/GetColumnsOptions, Capture/StoreRow).
    /// </summary>
    [Collection("Host")]
    public class CaptureGridTests
    {
        /// <summary>
        /// Shared through the Host collection. Its Call sends a tenant's request to a named service
        /// and method and returns the JSON response as a JObject.
        /// </summary>
        private readonly HostFixture _host;

        public CaptureGridTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Returns the array under result. The repository name is escaped so that dots, percent
        /// signs and spaces in names reach the service unchanged.
        /// </summary>
        private async Task<JArray> Options(int tenantId, string repository) =>
            (JArray)(await _host.Call(tenantId, "Capture", "GetColumnsOptions", query: "?repositoryName=" + System.Uri.EscapeDataString(repository)))["result"];

        /// <summary>
        /// Returns the whole response so that callers can check success or error.message; the row
        /// goes in the body under row.
        /// </summary>
        private async Task<JObject> Store(int tenantId, string repository, object row) =>
            await _host.Call(tenantId, "Capture", "StoreRow", new { repositoryName = repository, row });

        /// <summary>
        /// The id doubles as operacionNro, and columns are merged over these defaults. For example,
        /// Op("AC1", 501, 100, new { esManual = true }) gives the base fields with amount 100 plus
        /// esManual. A null id stays a JSON null, which the Cva test relies on to get a generated
        /// id.
        /// </summary>
        private static JObject Op(string id, int tenantId, decimal monto = 10, object columns = null)
        {
            var row = JObject.FromObject(new { id, operacionNro = id, operacionTipoId = 1, fechaOperacion = "2024-05-01", personId = 1, monedaOperacionId = 1, montoMonedaOperacion = monto, empresaTransaccionId = 1, tenantId });
            row.Merge(JObject.FromObject(columns ?? new { }));
            return row;
        }

        /// <summary>
        /// Stores {prefix}1 (manual) and {prefix}2 with their business columns, then {prefix}1 again with amount 0, not manual.
        /// </summary>
        private async Task StoreTwoThenZero(int tenantId, string repository, string prefix, object columns1, object columns2)
        {
            // Only the first store's success is asserted. The third store reuses the first id with
            // amount 0 and esManual false and leaves out the first store's business columns, so
            // the checks that follow show the row updated in place with those columns kept.
            Assert.True((bool)(await Store(tenantId, repository, Op(prefix + "1", tenantId, 100, columns1)))["success"]);
            await Store(tenantId, repository, Op(prefix + "2", tenantId, 200, columns2));
            await Store(tenantId, repository, Op(prefix + "1", tenantId, 0, new { esManual = false }));
        }

        /// <summary>
        /// Each call resolves a fresh context. Queries on it add their own TenantId condition
        /// instead of relying on a tenant filter.
        /// </summary>
        private ComplianceDbContext Db() => _host.Resolve<ComplianceDbContext>();

        /// <summary>
        /// Seeds the tenant's company, currency and capture operation type.
        /// </summary>
        private void Lookups(int tenantId)
        {
            // The option lists below are built from these rows: the company named Empresa plus the
            // tenant id, the currency Peso whose Guid is ARS, and the capture operation type
            // Venta.
            _host.Seed(new Empresa { TenantId = tenantId, Nombre = "Empresa " + tenantId }, new SosMoneda { TenantId = tenantId, Nombre = "Peso", Guid = "ARS", MonedaId = 97 },
                new SosOperacionTipo { TenantId = tenantId, Nombre = "Venta", EsCaptura = true });
        }

        [Fact]
        public async Task Alyc_operation_options_list_the_tenants_values_and_rows_are_stored()
        {
            Lookups(501);
            var options = await Options(501, "SosAlycAddOrEditOperacionCaptureOnly");
            // Company options start with an empty entry, and currency options with Predeterminado,
            // before the tenant's own rows.
            Assert.Equal(new[] { "", "Empresa 501" }, options.Single(o => (string)o["columnId"] == "empresaTransaccionId")["foreignKey"].Values().Select(v => (string)v));
            Assert.Equal(new[] { "Predeterminado", "Peso" }, options.Single(o => (string)o["columnId"] == "monedaOperacionId")["foreignKey"].Values().Select(v => (string)v));

            await StoreTwoThenZero(501, "SosAlycAddOrEditOperacionCaptureOnly", "AC", new { esManual = true, sucursalTransaccionId = 3, paisTransaccionId = 32, beneficiarioIdentificationTypeId = 2 }, new { oficialCuentaUserId = 7 });
            Assert.Equal("AC2", (string)(await _host.Call(501, "SosAlyc", "GetOperacion", query: "?operacionId=AC2"))["result"]["id"]);
            // Ordering by the string Id puts AC1 before AC2. AC1 shows the zero-amount update with
            // its first-store columns still in place.
            var rows = Db().SosAlycOperaciones.Where(o => o.TenantId == 501).OrderBy(o => o.Id).ToList();
            Assert.Equal((0m, false, 3, 32L, 2L), (rows[0].MontoMonedaOperacion, rows[0].EsManual, rows[0].SucursalTransaccionId.Value, rows[0].PaisTransaccionId.Value, rows[0].BeneficiarioIdentificationTypeId.Value));
            Assert.Equal((200m, 7L), (rows[1].MontoMonedaOperacion, rows[1].OficialCuentaUserId.Value));
        }

        [Fact]
        public async Task An_alyc_boleto_needs_the_tenants_companies()
        {
            // Tenant 502 has no seeded company, so the boleto grid refuses the row and stores
            // nothing.
            var refused = await Store(502, "SosAlycAddOrEditBoletoCaptureOnly", new { empresaTransaccionId = 1 });
            Assert.Equal("El tenant no tiene empresas: cárguelas antes de capturar.", (string)refused["error"]["message"]);

            Lookups(503);
            Assert.Equal("Todos", (string)(await Options(503, "SosAlycAddOrEditBoletoCaptureOnly"))[0]["foreignKey"]["All"]);
            // Neither boleto row has an id, so each store inserts a new row and the tenant ends up
            // with two.
            await Store(503, "SosAlycAddOrEditBoletoCaptureOnly", new { empresaTransaccionId = 1, approxLocationId = 4 });
            await Store(503, "SosAlycAddOrEditBoletoCaptureOnly", new { empresaTransaccionId = 1 });
            Assert.Equal(2, Db().SosAlycBoletos.Count(b => b.TenantId == 503));
        }

        [Fact]
        public async Task Banking_operation_cards_and_loans_are_captured()
        {
            Lookups(505);
            // This grid is addressed by its data-services name, a dot and the repository. Several
            // columns may carry the name MonedaOperacionId, hence Last, and the currency is
            // offered by its Guid ARS.
            const string name = "SosBankingOperacionCaptureOnlyDataServices.SosBankingOperacionCaptureOnly";
            var monedas = (await Options(505, name)).Last(o => (string)o["columnName"] == "MonedaOperacionId")["dynamicCaptionOptions"]["options"];
            Assert.Contains("ARS", monedas.Select(m => (string)m["value"]));

            await StoreTwoThenZero(505, name, "BC", new { esManual = true, paisOrigenId = 32, cbuOrigen = "0110" }, new { beneficiarioDenominacion = "ACME", capital = 5 });
            var list = (await _host.Call(505, "SosBanking", "GetOperacionesForList", new { }))["result"]["items"];
            Assert.Equal(new[] { "BC1", "BC2" }, list.Select(o => (string)o["operacionId"]).OrderBy(i => i));
            var rows = Db().SosBankingOperaciones.Where(o => o.TenantId == 505).OrderBy(o => o.Id).ToList();
            Assert.Equal((0m, false, 32L, "0110"), (rows[0].MontoMonedaOperacion, rows[0].EsManual, rows[0].PaisOrigenId.Value, rows[0].CbuOrigen));
            Assert.Equal(("ACME", 5m), (rows[1].BeneficiarioDenominacion, rows[1].Capital.Value));

            // Card and loan rows use their own field names: empresaTransId lands in EmpresaId and
            // sucursalTransId in SucursalId.
            await Store(505, "SosProductoTarjetaCaptureOnlyDataServices.SosProductoTarjetaCaptureOnly", new { tarjetaNro = "4111", empresaTransId = 3, sucursalTransId = 9 });
            await Store(505, "SosProductoPrestamoCaptureOnlyDataServices.SosProductoPrestamoCaptureOnly", new { prestamoNro = "P1", monto = 1000, plazoMeses = 12 });
            var tarjeta = Db().SosProductoTarjetas.Single(t => t.TenantId == 505);
            Assert.Equal(("4111", 3, 9), (tarjeta.TarjetaNro, tarjeta.EmpresaId, tarjeta.SucursalId.Value));
            Assert.Equal(1000, Db().SosProductoPrestamos.Single(t => t.TenantId == 505).Monto);
        }

        [Fact]
        public async Task Concesionarios_builds_the_row_id_so_a_second_capture_updates_it()
        {
            Lookups(507);
            _host.Seed(new SosOperacionEstado { Id = 1, TenantId = 507, Nombre = "EnProceso" });
            const string name = "SosConcesionariosOperacionCaptureOnlyDataServices.SosConcesionariosOperacionCaptureOnly";
            // This grid's options use the keys column and optionsFrom, and Manual is listed after
            // the tenant's Venta.
            var tipos = (await Options(507, name)).Single(o => (string)o["column"] == "OperacionTipoId")["optionsFrom"];
            Assert.Equal(new[] { "Venta", "Manual" }, tipos.Select(t => (string)t["name"]));

            // The row has no id, so the service builds one from tenant, number, type, date and
            // state. For tenant 507 that is COMPLIANCE_T00507, V1, 1, 20240501 and EnProceso
            // joined by dots, so the second store with the same values updates the first row to
            // amount 2.
            await Store(507, name, new { operacionNro = "V1", operacionTipoId = 1, fechaOperacion = "2024-05-01", dominio = "AB123CD", montoMonedaOperacion = 1 });
            await Store(507, name, new { operacionNro = "V1", operacionTipoId = 1, fechaOperacion = "2024-05-01", dominio = "AB123CD", montoMonedaOperacion = 2 });
            await Store(507, name, new { operacionNro = "V2", operacionTipoId = 1, fechaOperacion = "2024-05-02" });
            var rows = Db().SosConcesionariosOperacion.Where(o => o.TenantId == 507).OrderBy(o => o.Id).ToList();
            Assert.Equal(new[] { "COMPLIANCE_T00507.V1.1.20240501.EnProceso", "COMPLIANCE_T00507.V2.1.20240502.EnProceso" }, rows.Select(o => o.Id));
            // The dominio value is stored as Field1Value, and a captured row is flagged
            // HasBeenCaptured.
            Assert.Equal((2m, "AB123CD", true), (rows[0].MontoMonedaOperacion, rows[0].Field1Value, rows[0].HasBeenCaptured));
        }

        [Fact]
        public async Task Cva_gives_a_row_without_id_a_new_one()
        {
            Lookups(509);
            Assert.Equal("Empresa 509", (string)(await Options(509, "Sos.SosCvaOperacion"))[0]["options"].Single()["value"]);
            // A row without an id gets a new id 32 characters long, which sorts last below because
            // CC1 and CC2 have 3 characters.
            await Store(509, "Sos.SosCvaOperacion", Op(null, 509));
            await StoreTwoThenZero(509, "Sos.SosCvaOperacion", "CC", new { esManual = true, provinciaConcesionarioId = 5, vehiculoModelo = "Gol" }, new { vehiculoVersion = "1.6" });
            var rows = Db().SosCvaOperacion.Where(o => o.TenantId == 509).OrderBy(o => o.Id.Length).ThenBy(o => o.Id).ToList();
            Assert.Equal(new[] { 3, 3, 32 }, rows.Select(o => o.Id.Length));
            Assert.Equal((0m, false, 5L, "Gol"), (rows[0].MontoMonedaOperacion, rows[0].EsManual, rows[0].ProvinciaConcesionarioId.Value, rows[0].VehiculoModelo));
            Assert.Equal("1.6", rows[1].VehiculoVersion);
        }

        [Fact]
        public void Cva_submits_a_captured_operation_to_its_business_process_on_sql_server()
        {
            var uowManager = _host.Resolve<IUnitOfWorkManager>();
            // The tenant 517 set on this unit of work is the value that later reaches @TenantId.
            using var uow = uowManager.Begin();
            using var tenant = uowManager.Current.SetTenantId(517);
            var dataServices = _host.Resolve<SosCvaOperacionCaptureOnlyDataServices>();
            var process = (SosOperacionBusinessProcess0)dataServices.GetBusinessProcess(true);
            Assert.IsType<SosCvaOperacionBusinessProcess0>(process);
            // The submission is expected to throw here; the checks that follow read the command
            // that DbApi prepared, through CurrentCommand.
            Assert.ThrowsAny<Exception>(() => process.SubmitOperationToProcess(dataServices, "x", "OP1", "Sos.SosCvaOperacion", SosBusinesses.CVA, 3, null, 1, EstadosDeProceso.Completed, EstadosDeProceso.None));
            var command = dataServices.DbApi.CurrentCommand;
            var parameters = command.Parameters.Cast<SqlParameter>().ToDictionary(p => p.ParameterName, p => p.Value);
            // The arguments reach named SqlParameters, with the business and both states as the
            // strings CVA, Completed and None. The arguments x, null and 1 are not among the
            // checked values.
            Assert.Equal(new object[] { 517, "OP1", "Sos.SosCvaOperacion", "CVA", 3, "Completed", "None" },
                new[] { "@TenantId", "@OperationId", "@EntityName", "@Business", "@EmpresaId", "@Estado", "@EstadoSiguiente" }.Select(n => parameters[n]));
            // Every parameter name must appear in the command text.
            Assert.All(parameters.Keys, n => Assert.Contains(n, command.CommandText));
        }

        [Fact]
        public async Task Psp_and_sgr_operations_are_stored()
        {
            Lookups(511);
            var psp = await Options(511, "Operations");
            // PSP currency options carry labels, and only the tenant's Peso is offered.
            Assert.Equal("Peso", (string)psp.First(o => (string)o["columnName"] == "MonedaOperacionId")["valueItems"].Single()["label"]);
            await StoreTwoThenZero(511, "Operations", "PS", new { esManual = true, sucursalTransaccionId = 2, paisDestinoId = 32 }, new { idTributariaOrigen = "20-1", cbuOrigen = "0330" });
            // Both spellings of the SGR repository name reach the same grid: the two rows land in
            // SosSgrOperacions, SG1 with official 7 and SG2 without one.
            await Store(511, "tenant%operations.operations_sgr%captureonly", Op("SG1", 511, columns: new { oficialCuentaUserId = 7 }));
            await Store(511, "tenant%operations_operations_sgr%capture-only", Op("SG2", 511));
            var rows = Db().SosPspOperacions.Where(o => o.TenantId == 511).OrderBy(o => o.Id).ToList();
            Assert.Equal((0m, false, 2, 32L), (rows[0].MontoMonedaOperacion, rows[0].EsManual, rows[0].SucursalTransaccionId.Value, rows[0].PaisDestinoId.Value));
            Assert.Equal(("20-1", "0330"), (rows[1].IdTributariaOrigen, rows[1].CbuOrigen));
            Assert.Equal(new long?[] { 7, null }, Db().SosSgrOperacions.Where(o => o.TenantId == 511).OrderBy(o => o.Id).Select(o => o.OficialCuentaUserId));
        }

        [Fact]
        public async Task An_account_capture_upserts_its_persons_the_account_and_the_links_and_monitoring_results_are_stored()
        {
            _host.Seed(new IdentificationType { TenantId = 513, Nombre = "DNI" });
            var cuenta = new { numero = "CT-1", tipoCuenta = "CA", persona = new { fullName = "Juan Gómez", idTax = "20-1" }, beneficiario = new { fullName = "Ana", idTax = "27-2" } };
            // Storing CT-1 twice and then CT-2 with the same holder gives two persons, two
            // accounts and three links. The repeated store adds no link, and the holder is reused
            // for CT-2.
            await Store(513, "SosCuenta", cuenta);
            await Store(513, "SosCuenta", cuenta);
            await Store(513, "SosCuenta", new { numero = "CT-2", persona = new { fullName = "Juan Gómez", idTax = "20-1" } });

            var db = Db();
            var persons = db.Persons.Where(p => p.TenantId == 513).ToDictionary(p => p.Id, p => p.FullName + " " + p.Number);
            Assert.Equal(new[] { "CT-1", "CT-2" }, db.SosCuentas.Where(c => c.TenantId == 513).Select(c => c.Numero).OrderBy(n => n));
            var links = db.SosCuentaPersons.Where(l => l.TenantId == 513).OrderBy(l => l.Id).ToList();
            // Each person prints as FullName plus Number, and the Number shown is the captured
            // idTax. The holder's role is Owner and the beneficiary's is Beneficiario.
            Assert.Equal(new[] { "Owner Juan Gómez 20-1", "Beneficiario Ana 27-2", "Owner Juan Gómez 20-1" }, links.Select(l => l.Relationship + " " + persons[l.PersonId]));
            Assert.Equal(2, persons.Count);
            // The only Clasificacion offered to this tenant is SinClasificacion.
            Assert.Equal(new[] { "SinClasificacion" }, (await Options(513, "SosCuenta")).Single(o => (string)o["name"] == "Clasificacion")["domain"].Values().Select(v => (string)v));

            Assert.True((bool)(await Store(513, "Monitoreo", new { id = "M1", resultType = "SosUniversalMonitoringResultType.Retenido" }))["success"]);
            await Store(513, "Monitoreo", new { id = "M2", resultType = "SosUniversalMonitoringResultType.Evento" });
            // ToList runs before Select so that Split works in memory. ResultType is stored as
            // sent, and the part after the dot is compared.
            Assert.Equal(new[] { "M1 Retenido", "M2 Evento" }, Db().SosUniversalMonitoreos.Where(m => m.TenantId == 513).OrderBy(m => m.Id).ToList().Select(m => m.Id + " " + m.ResultType.Split('.')[1]));
        }

        [Fact]
        public async Task A_repository_no_service_serves_is_refused()
        {
            // A repository name that no capture service serves is refused with a message naming
            // it.
            var refused = await Store(515, "SosNada", new { id = "X" });
            Assert.Equal("Ningún servicio de captura sirve el repositorio 'SosNada'", (string)refused["error"]["message"]);
        }
    }
}
