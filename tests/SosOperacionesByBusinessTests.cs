/*
 * Exercises the per-business operations services (Alyc, Banking, Concesionarios, Cva, Psp and Sgr)
 * through the shared host fixture. Each test seeds rows under its own tenant id, plus at least one
 * row under a neighbouring tenant, then calls GetOperacion and GetOperacionesForList and checks
 * the JSON answer. The foreign rows show that both endpoints scope by the caller's tenant. Op
 * builds a minimal operation of any SosOperacion subclass. Joined and PspOrSgr are whole scenarios
 * that several business services run with their own operation type and tenant.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Alyc;
using Peltafen.Compliance.SosModule.Banking;
using Peltafen.Compliance.SosModule.Concesionarios;
using Peltafen.Compliance.SosModule.Cva;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Psp;
using Peltafen.Compliance.SosModule.Sgr;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// Every class in the "Host" collection receives the same HostFixture instance, and xUnit runs
    /// them one after another. Distinct tenant ids are therefore what keep one test's seeded rows
    /// out of another's results.
    /// </summary>
    [Collection("Host")]
    public class SosOperacionesByBusinessTests
    {
        private readonly HostFixture _host;

        public SosOperacionesByBusinessTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// The id is reused as the operation number, and the date string sets both FechaOperacion
        /// and CreationTime, so ordering by either column gives the same sequence. Person defaults
        /// to 0, product to none and creator to user 1.
        /// </summary>
        private static T Op<T>(string id, int tenantId, long tipo, string fecha, long person = 0, long? producto = null, long creator = 1) where T : SosOperacion, new() =>
            new T { Id = id, TenantId = tenantId, OperacionNro = id, OperacionTipoId = tipo, FechaOperacion = DateTime.Parse(fecha), CreationTime = DateTime.Parse(fecha), PersonId = person, ProductoId = producto, CreatorUserId = creator };

        [Fact]
        public async Task Alyc_gets_the_tenants_operation_and_pages_the_filtered_list_with_the_choices_in_use()
        {
            var compra = new SosOperacionTipo { TenantId = 601, Nombre = "Compra" };
            var venta = new SosOperacionTipo { TenantId = 601, Nombre = "Venta" };
            var bono = new SosProducto { TenantId = 601, Nombre = "Bono" };
            // The "Sin uso" type is seeded but no operation refers to it. The choices assertion
            // below expects only Compra and Venta, so the list offers only the types its
            // operations use.
            _host.Seed(compra, venta, bono, new SosOperacionTipo { TenantId = 601, Nombre = "Sin uso" });
            // AL9 is stored under tenant 602, so tenant 601 must not be able to read it.
            _host.Seed(Op<SosAlycOperacion>("AL1", 601, compra.Id, "2024-01-01", producto: bono.Id), Op<SosAlycOperacion>("AL2", 601, venta.Id, "2024-01-02"),
                Op<SosAlycOperacion>("AL3", 601, compra.Id, "2024-01-03", producto: bono.Id), Op<SosAlycOperacion>("AL9", 602, compra.Id, "2024-01-04"));

            Assert.Equal("AL1", (string)(await _host.Call(601, "SosAlyc", "GetOperacion", query: "?operacionId=AL1"))["result"]["id"]);
            var foreign = await _host.Call(601, "SosAlyc", "GetOperacion", query: "?operacionId=AL9");
            // An id owned by another tenant gets the same not-found message as an id that does not
            // exist.
            Assert.Equal("No se encontró una operación asociada al identificador AL9", (string)foreign["error"]["message"]);

            // Filtering on Compra matches AL1 and AL3, with AL9 excluded by tenant. totalCount is
            // therefore 2, while maxResultCount 1 returns a single item. That item is AL3, the
            // later of the two, so this list is newest first.
            var page = (await _host.Call(601, "SosAlyc", "GetOperacionesForList", new { operacionTipoId = compra.Id, maxResultCount = 1 }))["result"];
            Assert.Equal(2, (int)page["totalCount"]);
            Assert.Equal("AL3", (string)page["items"].Single()["operacionId"]);
            // The descriptions are sorted before comparing, so the order in which the service
            // returns its choices is not part of the check.
            Assert.Equal(new[] { "Compra", "Venta" }, page["operacionTipos"].Select(t => (string)t["description"]).OrderBy(n => n));
            Assert.Equal("Bono", (string)page["productos"].Single()["description"]);
        }

        [Fact]
        public async Task Banking_gets_the_tenants_operation_and_limits_the_filtered_list()
        {
            // The list shows this person's name as "Perez Lopez, Juan", which is ApellidoPaterno,
            // ApellidoMaterno, a comma, then PrimerNombre.
            var natural = new NaturalPerson { TenantId = 603, PrimerNombre = "Juan", ApellidoPaterno = "Perez", ApellidoMaterno = "Lopez" };
            var legal = new LegalPerson { TenantId = 603, RazonSocial = "Acme SA" };
            var deposito = new SosOperacionTipo { TenantId = 603, Nombre = "Deposito" };
            _host.Seed(natural, legal, deposito);
            // The Person rows copy natural.Id and legal.Id. Those ids are read only after the
            // first Seed has stored those rows, which is why seeding happens in two rounds.
            var juan = new Person { TenantId = 603, NaturalPersonId = natural.Id, Number = "20111" };
            var acme = new Person { TenantId = 603, LegalPersonId = legal.Id };
            _host.Seed(juan, acme);
            var b1 = Op<SosBankingOperacion>("BK1", 603, deposito.Id, "2024-02-01", juan.Id);
            // The list is expected to report this currency id as monedaId and its code as "USD".
            b1.MonedaOperacionId = 97;
            // BK3's type id is one past Deposito's, so it does not match the type-name filter, and
            // BK9 belongs to tenant 604. The detail row shares BK1's id and supplies the 150 that
            // appears as the row's monto.
            _host.Seed(b1, Op<SosBankingOperacion>("BK2", 603, deposito.Id, "2024-02-02", acme.Id), Op<SosBankingOperacion>("BK3", 603, deposito.Id + 1, "2024-02-03"),
                Op<SosBankingOperacion>("BK9", 604, deposito.Id, "2024-02-04"), new SosBankingOperacionDetalle { Id = "BK1", TenantId = 603, Monto = 150 });

            var one = (await _host.Call(603, "SosBanking", "GetOperacion", query: "?operacionId=BK1"))["result"];
            Assert.Equal(("BK1", 97L), ((string)one["operacionId"], (long)one["monedaId"]));
            // Here a foreign operation shows up only as success false; no result is returned.
            Assert.False((bool)(await _host.Call(603, "SosBanking", "GetOperacion", query: "?operacionId=BK9"))["success"]);

            // Banking filters by type names (operationTypes), not by type ids.
            var all = (await _host.Call(603, "SosBanking", "GetOperacionesForList", new { operationTypes = new[] { "Deposito" } }))["result"];
            // BK1 comes before BK2, so this list runs oldest first, unlike the other businesses'
            // lists in this file.
            Assert.Equal(new[] { "BK1", "BK2" }, all["items"].Select(i => (string)i["operacionId"]));
            Assert.Equal(("Perez Lopez, Juan", "USD", 150m), ((string)all["items"][0]["persona"]["nombre"], (string)all["items"][0]["monedaCodigo"], (decimal)all["items"][0]["monto"]));
            Assert.Equal("Acme SA", (string)all["items"][1]["persona"]["nombre"]);
            // resultSetSize cuts the list to that many rows and adds a message that quotes the
            // limit.
            var limited = (await _host.Call(603, "SosBanking", "GetOperacionesForList", new { operationTypes = new[] { "Deposito" }, resultSetSize = 1 }))["result"];
            Assert.Equal("BK1", (string)limited["items"].Single()["operacionId"]);
            Assert.Equal("Resultado limitado a 1 registros. Si obtiene demasiados resultados pruebe una búsqueda más precisa.", (string)limited["displayResultMessage"]);
        }

        [Fact]
        public async Task Concesionarios_lists_the_tenants_own_or_matching_operations_newest_first()
        {
            // Only CO1 is linked to the HlPerson (6051, "Maria"). Only CO2 has creator 2, as every
            // other row keeps the default creator 1. CO9 belongs to tenant 606.
            _host.Seed(new HlPerson { TenantId = 605, PersonId = 6051, Name = "Maria" },
                Op<SosConcesionariosOperacion>("CO1", 605, 1, "2024-03-01", 6051), Op<SosConcesionariosOperacion>("CO2", 605, 1, "2024-03-02", creator: 2),
                Op<SosConcesionariosOperacion>("CO3", 605, 1, "2024-03-03"), Op<SosConcesionariosOperacion>("CO9", 606, 1, "2024-03-04"));

            var one = (await _host.Call(605, "SosConcesionarios", "GetOperacion", query: "?operacionId=CO1"))["result"];
            Assert.Equal("CO1", (string)one["id"]);
            Assert.False((bool)(await _host.Call(605, "SosConcesionarios", "GetOperacion", query: "?operacionId=CO9"))["success"]);

            var own = (await _host.Call(605, "SosConcesionarios", "GetOperacionesForList", new { tenantId = 605, onlyOwnTransactions = true }))["result"];
            // With onlyOwnTransactions, CO2 (creator 2) is left out, and CO3 and CO1 come back
            // newest first.
            Assert.Equal(new[] { "CO3", "CO1" }, own["items"].Select(i => (string)i["operacionId"]));
            // The text "Mar" matches CO1 only, through its person's name.
            var byName = (await _host.Call(605, "SosConcesionarios", "GetOperacionesForList", new { tenantId = 605, filter = "Mar" }))["result"];
            Assert.Equal("CO1", (string)byName["items"].Single()["operacionId"]);
            // The tenantId sent in the body is 606, but the caller is tenant 605, and no rows come
            // back. Naming another tenant in the body does not expose that tenant's CO9.
            Assert.Equal(0, (int)(await _host.Call(605, "SosConcesionarios", "GetOperacionesForList", new { tenantId = 606 }))["result"]["totalCount"]);
        }

        [Fact]
        public async Task Cva_lists_the_tenants_operations_between_inclusive_dates()
        {
            _host.Seed(Op<SosCvaOperacion>("CV1", 607, 1, "2024-04-01"), Op<SosCvaOperacion>("CV2", 607, 1, "2024-04-02"),
                Op<SosCvaOperacion>("CV3", 607, 1, "2024-04-03"), Op<SosCvaOperacion>("CV9", 608, 1, "2024-04-02"));

            Assert.Equal("CV1", (string)(await _host.Call(607, "SosCva", "GetOperacion", query: "?operacionId=CV1"))["result"]["id"]);
            Assert.False((bool)(await _host.Call(607, "SosCva", "GetOperacion", query: "?operacionId=CV9"))["success"]);

            // The range 04-02 to 04-03 includes both end days: CV2 and CV3 match and CV1 falls
            // before it. CV9 has an in-range date but belongs to tenant 608.
            var list = (await _host.Call(607, "SosCva", "GetOperacionesForList", new { tenantId = 607, fechaOperacionFrom = "2024-04-02", fechaOperacionTo = "2024-04-03" }))["result"];
            Assert.Equal(new[] { "CV3", "CV2" }, list["items"].Select(i => (string)i["operacionId"]));
        }

        [Fact]
        public async Task Banking_Concesionarios_and_Cva_answer_an_unknown_operation_as_not_found_and_page_their_lists()
        {
            // These tenants have no operations at all, and each service answers with the same
            // not-found message that quotes the requested id.
            foreach (var (service, tenantId) in new[] { ("SosBanking", 2501), ("SosConcesionarios", 2502), ("SosCva", 2503) })
                Assert.Equal("No se encontró una operación asociada al identificador i25-X", (string)(await _host.Call(tenantId, service, "GetOperacion", query: "?operacionId=i25-X"))["error"]["message"]);

            _host.Seed(Op<SosConcesionariosOperacion>("i25-C1", 2502, 1, "2024-03-01"), Op<SosConcesionariosOperacion>("i25-C2", 2502, 1, "2024-03-02"), Op<SosConcesionariosOperacion>("i25-C3", 2502, 1, "2024-03-03"),
                Op<SosCvaOperacion>("i25-V1", 2503, 1, "2024-04-01"), Op<SosCvaOperacion>("i25-V2", 2503, 1, "2024-04-02"), Op<SosCvaOperacion>("i25-V3", 2503, 1, "2024-04-03"));
            // With three rows, skipping one and taking one gives the middle row, numbered 2,
            // whichever direction the list is sorted. The check therefore tests paging and the
            // total without depending on the sort.
            foreach (var (service, tenantId, prefix) in new[] { ("SosConcesionarios", 2502, "i25-C"), ("SosCva", 2503, "i25-V") })
            {
                var page = (await _host.Call(tenantId, service, "GetOperacionesForList", new { tenantId, filterSkipCount = 1, maxResultCount = 1 }))["result"];
                Assert.Equal(3, (int)page["totalCount"]);
                Assert.Equal(new[] { prefix + "2" }, page["items"].Select(i => (string)i["operacionId"]));
            }
        }

        [Fact]
        public async Task Alyc_Concesionarios_and_Cva_rows_carry_the_operations_joins_and_take_product_and_company_filters()
        {
            // Each business runs the shared join scenario under a tenant of its own, so the seeded
            // currencies, products and accounts never collide.
            await Joined<SosAlycOperacion>(613, "SosAlyc");
            await Joined<SosConcesionariosOperacion>(615, "SosConcesionarios");
            await Joined<SosCvaOperacion>(617, "SosCva");

            var one = (await _host.Call(615, "SosConcesionarios", "GetOperacion", query: "?operacionId=J1-615"))["result"];
            // The Concesionarios single-operation answer also carries the business's own columns,
            // which Venta sets only for that type.
            Assert.Equal(("AB123", "F-0001", 500.25m), ((string)one["dominio"], (string)one["numeroFactura"], (decimal)one["montoFactura"]));
        }

        /// <summary>
        /// Two operations (Bono on an account of Norte, Accion on one of Sur; newest first) list with their super
        /// fields, currencies, product, account, company and creation date. The Concesionarios/Cva input narrows
        /// by product, company ids, company name, account and origin; Alyc's by the product.
        /// </summary>
        private async Task Joined<T>(int tenantId, string service) where T : SosOperacion, new()
        {
            // Alias and Monto come back on list rows as operacionTipoAlias and operacionTipoMonto.
            var tipo = new SosOperacionTipo { TenantId = tenantId, Nombre = "Venta", Alias = "VT", Monto = 10 };
            var peso = new SosMoneda { TenantId = tenantId, Nombre = "Peso" };
            var bono = new SosProducto { TenantId = tenantId, Nombre = "Bono" };
            var accion = new SosProducto { TenantId = tenantId, Nombre = "Accion" };
            var norte = new Compliance.Commons.Empresa { TenantId = tenantId, Nombre = "Norte" };
            var sur = new Compliance.Commons.Empresa { TenantId = tenantId, Nombre = "Sur" };
            _host.Seed(tipo, peso, bono, accion, norte, sur);
            // Dolar points to Peso through MonedaLocalId, so a row's localMonedaOperacionName
            // reads "Peso". Dolar and the accounts are seeded after the rows whose ids they copy.
            var dolar = new SosMoneda { TenantId = tenantId, Nombre = "Dolar", MonedaLocalId = peso.Id };
            var c1 = new Universal.SosCuenta { TenantId = tenantId, Numero = "N-1", EmpresaId = norte.Id };
            var c2 = new Universal.SosCuenta { TenantId = tenantId, Numero = "S-2", EmpresaId = sur.Id };
            _host.Seed(dolar, c1, c2);
            T Venta(int n, SosProducto producto, Universal.SosCuenta cuenta)
            {
                // The date template supports single-digit n only, and Venta is called with 1 and
                // 2. Its 10:30 time must survive into createdDateTime.
                var op = Op<T>($"J{n}-{tenantId}", tenantId, tipo.Id, $"2024-06-0{n} 10:30", producto: producto.Id);
                (op.CuentaId, op.MonedaOperacionId, op.Field1Id, op.Field1Value, op.FieldSubtype, op.CreationApp) = (cuenta.Id, dolar.Id, n, "F" + n, "S" + n, "App" + n);
                if (op is SosConcesionariosOperacion co)
                    (co.Dominio, co.NumeroFactura, co.MontoFactura) = ("AB123", "F-0001", 500.25m);
                return op;
            }
            _host.Seed(Venta(1, bono, c1), Venta(2, accion, c2));

            // Every filter object is turned into a JObject and always gets the scenario's tenantId
            // added before it is posted.
            async Task<Newtonsoft.Json.Linq.JToken> List(object filters)
            {
                var body = Newtonsoft.Json.Linq.JObject.FromObject(filters);
                body["tenantId"] = tenantId;
                return (await _host.Call(tenantId, service, "GetOperacionesForList", body))["result"];
            }
            // The "-tenant" suffix is cut off each operation id, so the same expected ids such as
            // J1 and J2 hold for every tenant.
            string[] Ids(Newtonsoft.Json.Linq.JToken page) => page["items"].Select(i => ((string)i["operacionId"]).Split('-')[0]).ToArray();

            var all = await List(new { maxResultCount = 10 });
            // J2, dated June 2, comes before J1, dated June 1: newest first.
            Assert.Equal(new[] { "J2", "J1" }, Ids(all));
            var row = all["items"][0];
            Assert.Equal((2L, "F2", "S2", "VT", 10m, "Dolar", "Peso"), ((long)row["field1Id"], (string)row["field1Value"], (string)row["fieldSubtype"],
                (string)row["operacionTipoAlias"], (decimal)row["operacionTipoMonto"], (string)row["monedaOperacionName"], (string)row["localMonedaOperacionName"]));
            Assert.Equal(("Accion", "S-2", "Sur", new DateTime(2024, 6, 2, 10, 30, 0)), ((string)row["productoName"], (string)row["cuentaName"],
                (string)row["cuentaEmpresaName"], (DateTime)row["createdDateTime"]));

            var alyc = service == "SosAlyc";
            // Alyc filters on a single productoId. Concesionarios and Cva take a list of { id }
            // objects in productIdsForFilter. Either way, only J1 carries Bono.
            Assert.Equal(new[] { "J1" }, Ids(await List(alyc ? new { productoId = bono.Id, maxResultCount = 10 } : (object)new { productIdsForFilter = new[] { new { id = bono.Id } } })));
            if (!alyc)
            {
                Assert.Equal(new[] { "J2" }, Ids(await List(new { empresaIdsForFilter = new[] { new { id = sur.Id } } })));
                Assert.Equal(new[] { "J1" }, Ids(await List(new { empresa = new { name = "Norte" } })));
                // Account c2 and origin App2 both belong to J2, so J2 comes back. With c1 and App2
                // nothing does, so the criteria are combined with AND.
                Assert.Equal(new[] { "J2" }, Ids(await List(new { cuentaIdsForFilter = new[] { new { id = c2.Id } }, originsForFilter = new[] { new { name = "App2" } } })));
                Assert.Empty(Ids(await List(new { cuentaIdsForFilter = new[] { new { id = c1.Id } }, originsForFilter = new[] { new { name = "App2" } } })));
            }
        }

        [Fact]
        public Task Psp_gets_the_tenants_operation_and_pages_the_joined_list() => PspOrSgr<SosPspOperacion>(609, "SosPsp");

        [Fact]
        public Task Sgr_gets_the_tenants_operation_and_pages_the_joined_list() => PspOrSgr<SosSgrOperacion>(611, "SosSgr");

        /// <summary>
        /// An operation without a headline person is left out (inner join); one without an account is kept (left join).
        /// </summary>
        private async Task PspOrSgr<T>(int tenantId, string service) where T : SosOperacion, new()
        {
            var tipo = new SosOperacionTipo { TenantId = tenantId, Nombre = "Pago" };
            var peso = new SosMoneda { TenantId = tenantId, Nombre = "Peso" };
            var empresa = new Compliance.Commons.Empresa { TenantId = tenantId, Nombre = "Emp" + tenantId };
            // The User's Id equals tenantId, and Pago uses it as the creator, which is how
            // createdByFullName resolves to "Oficial Uno". Only person 1 has an HlPerson row.
            _host.Seed(tipo, peso, empresa, new User { Id = tenantId, Name = "oficial", FullName = "Oficial Uno" }, new HlPerson { TenantId = tenantId, PersonId = 1, Name = "Ana" });
            var dolar = new SosMoneda { TenantId = tenantId, Nombre = "Dolar", MonedaLocalId = peso.Id };
            var cuenta = new Universal.SosCuenta { TenantId = tenantId, Numero = "CT-" + tenantId, EmpresaId = empresa.Id };
            _host.Seed(dolar, cuenta);
            T Pago(string id, string fecha, long person = 1)
            {
                // Ids are the prefix followed by the tenant id, for example "P1-609", so both
                // businesses can seed in the same database.
                var op = Op<T>(id + tenantId, tenantId, tipo.Id, fecha, person, creator: tenantId);
                op.MonedaOperacionId = dolar.Id;
                return op;
            }
            var first = Pago("P1-", "2024-05-01");
            // Only P1 has an account. The empresa filter at the end relies on this because it
            // reaches the company through the account.
            first.CuentaId = cuenta.Id;
            // P3 uses person 2, which has no HlPerson, so the inner join drops it. P9 is stored
            // under the next tenant id.
            _host.Seed(first, Pago("P2-", "2024-05-02"), Pago("P3-", "2024-05-01", person: 2), Pago("P4-", "2024-05-03"), Op<T>("P9-" + tenantId, tenantId + 1, tipo.Id, "2024-05-01"));

            Assert.Equal(first.Id, (string)(await _host.Call(tenantId, service, "GetOperacion", query: $"?operacionId={first.Id}"))["result"]["id"]);
            // For these businesses a foreign operation comes back as a null result, not as an
            // error.
            Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, (await _host.Call(tenantId, service, "GetOperacion", query: $"?operacionId=P9-{tenantId}"))["result"].Type);

            // With dates up to 05-02, P1 and P2 remain. P3 is dropped by the join and P4 (05-03)
            // is past the bound, which gives total 2. A single newest-first item is P2, which also
            // shows that the upper bound includes its own day.
            var page = (await _host.Call(tenantId, service, "GetOperacionesForList", new { fechaOperacionTo = "2024-05-02", maxResultCount = 1 }))["result"];
            Assert.Equal(2, (int)page["totalCount"]);
            var item = page["items"].Single();
            Assert.Equal(("P2-" + tenantId, "Pago", "Dolar", "Peso", "Oficial Uno"), ((string)item["operacionId"], (string)item["operacionTipoName"],
                (string)item["monedaOperacionName"], (string)item["localMonedaOperacionName"], (string)item["createdByFullName"]));
            // Filtering by company name returns only P1, the operation whose account belongs to
            // that company, and the row carries the account number as cuentaName.
            var ofEmpresa = (await _host.Call(tenantId, service, "GetOperacionesForList", new { empresa = new { name = empresa.Nombre } }))["result"]["items"].Single();
            Assert.Equal((first.Id, cuenta.Numero), ((string)ofEmpresa["operacionId"], (string)ofEmpresa["cuentaName"]));
        }
    }
}
