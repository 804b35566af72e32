/*
 * Calls the SOS universal service through the shared host for one tenant at a time and checks the
 * JSON replies. The tests cover accounts (create, duplicate check, filtered paging, edit, soft
 * delete and recover) and links between accounts and persons (relation names, available persons,
 * edit forms, hard delete). They also cover stored alert snapshots and a tenant setting's default.
 * Each test uses its own tenant ids, so rows seeded by one never reach another's counts. Ids are
 * read back from list or seed results before they are used in later calls.
 */
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Universal;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// Shares the host, and with it the database, with the other classes in the "Host" collection.
    /// </summary>
    [Collection("Host")]
    public class SosUniversalApplicationServiceTests
    {
        private const string Service = "SosUniversal";
        private readonly HostFixture _host;

        public SosUniversalApplicationServiceTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task Accounts_are_created_listed_with_filter_and_page_and_duplicates_refused()
        {
            await _host.Call(101, Service, "CreateOrUpdateCuenta", new { numero = "C-1", tipoCuenta = "CA" });
            await _host.Call(101, Service, "CreateOrUpdateCuenta", new { numero = "C-2", tipoCuenta = "CO" });
            // X-9 misses the "C-" filter and C-3 belongs to tenant 102, so neither may be counted
            // on the page below.
            await _host.Call(101, Service, "CreateOrUpdateCuenta", new { numero = "X-9" });
            await _host.Call(102, Service, "CreateOrUpdateCuenta", new { numero = "C-3" });

            var duplicate = await _host.Call(101, Service, "CreateOrUpdateCuenta", new { numero = "C-1" });
            // A second C-1 in the same tenant is refused with this message, not stored.
            Assert.Equal("El numero de cuenta ya existe en el sistema.", (string)duplicate["error"]["message"]);

            var page = await _host.Call(101, Service, "GetCuentasForList", new { filter = "C-", maxResultCount = 1 });
            // totalCount counts both matches, C-1 and C-2, though the page holds only one. Getting
            // C-2 on that page fixes the default order this test expects.
            Assert.Equal(2, (int)page["result"]["totalCount"]);
            Assert.Equal("C-2", (string)page["result"]["items"].Single()["numero"]);
        }

        [Fact]
        public async Task An_edit_keeps_its_own_number_and_sets_the_suppression()
        {
            await _host.Call(103, Service, "CreateOrUpdateCuenta", new { numero = "E-1" });
            var id = (long)(await _host.Call(103, Service, "GetCuentasForList", new { }))["result"]["items"][0]["id"];

            // Posting the account's own number together with its id must not count as a duplicate.
            var edit = await _host.Call(103, Service, "CreateOrUpdateCuenta", new { id, numero = "E-1", bloqueada = true });

            Assert.True((bool)edit["success"]);
            var cuenta = (await _host.Call(103, Service, "GetCuentasForList", new { }))["result"]["items"][0];
            // The bloqueada input comes back as the supressed flag in the list.
            Assert.True((bool)cuenta["supressed"]);
        }

        [Fact]
        public async Task An_account_form_posted_back_unchanged_keeps_its_suppression_and_credit_limit()
        {
            await _host.Call(108, Service, "CreateOrUpdateCuenta", new { numero = "F-1", supression = "Baja", limiteCredito = 5000m });
            var id = (long)(await _host.Call(108, Service, "GetCuentasForList", new { }))["result"]["items"][0]["id"];

            var form = (await _host.Call(108, Service, "GetCuentaForEdit", query: $"?Id={id}"))["result"]["sosCuenta"];
            Assert.Equal("Baja", (string)form["supression"]);
            Assert.Equal(5000m, (decimal)form["limiteCredito"]);
            // The edit form is posted back unchanged, so fields it carries but the list does not
            // show must keep their values.
            Assert.True((bool)(await _host.Call(108, Service, "CreateOrUpdateCuenta", form))["success"]);

            var stored = (await _host.Call(108, Service, "GetCuentaForEdit", query: $"?Id={id}"))["result"]["sosCuenta"];
            Assert.Equal("Baja", (string)stored["supression"]);
            Assert.Equal(5000m, (decimal)stored["limiteCredito"]);
        }

        [Fact]
        public async Task A_deleted_account_is_hidden_until_recovered()
        {
            await _host.Call(104, Service, "CreateOrUpdateCuenta", new { numero = "D-1" });
            var id = (long)(await _host.Call(104, Service, "GetCuentasForList", new { }))["result"]["items"][0]["id"];

            await _host.Call(104, Service, "DeleteCuenta", new { id });
            // After a delete the account drops out of the list, and recovering it brings it back.
            Assert.Equal(0, (int)(await _host.Call(104, Service, "GetCuentasForList", new { }))["result"]["totalCount"]);

            await _host.Call(104, Service, "RecoverCuenta", new { id });
            Assert.Equal(1, (int)(await _host.Call(104, Service, "GetCuentasForList", new { }))["result"]["totalCount"]);
        }

        [Fact]
        public async Task Account_holders_are_linked_listed_and_removed()
        {
            var ana = new Person { TenantId = 105, FullName = "Ana Perez", Number = "20111" };
            var juan = new Person { TenantId = 105, FullName = "Juan Gomez", Number = "20222" };
            var titular = new Descriptive { TenantId = 105, ModuleTypeKey = GlobalDescriptives.TipoRelacion, Nombre = "Titular" };
            var cuenta = new SosCuenta { TenantId = 105, Numero = "H-1" };
            // Seeding assigns the ids used below. The descriptive of type TipoRelacion is where a
            // link's relation name comes from.
            _host.Seed(ana, juan, titular, cuenta);
            var link = new { sosCuenta = new { id = cuenta.Id, numero = "H-1" }, person = new { id = ana.Id, fullName = ana.FullName }, isOwner = true, relationTypeKey = titular.Id };

            await _host.Call(105, Service, "CreateOrUpdateCuentaPerson", link);
            var duplicate = await _host.Call(105, Service, "CreateOrUpdateCuentaPerson", link);
            // Linking the same person to the same account again is refused, and the message names
            // the account number, the person id and the full name.
            Assert.Equal($"Existen resgistros similares de la cuenta H-1 y {ana.Id} - Ana Perez", (string)duplicate["error"]["message"]);

            var links = (await _host.Call(105, Service, "GetCuentaPersonForList", new { sosCuentaId = cuenta.Id, filter = "Ana" }))["result"];
            Assert.Equal("Titular", (string)links["items"][0]["relation"]);
            var available = (await _host.Call(105, Service, "GetAvailablePersonsForCuenta", new { sosCuentaId = cuenta.Id }))["result"];
            // The available list for the account leaves out the person already linked, so only the
            // other seeded person remains.
            Assert.Equal("Juan Gomez", (string)available["items"].Single()["fullName"]);
            var ofPerson = (await _host.Call(105, Service, "GetCuentasForPerson", query: $"?personId={ana.Id}"))["result"];
            Assert.Equal("Ana Perez", (string)ofPerson.Single()["personFullName"]);

            var linkId = (long)links["items"][0]["id"];
            var form = (await _host.Call(105, Service, "GetCuentaPersonForEdit", query: $"?Id={linkId}"))["result"]["sosCuentaPerson"];
            // The edit form nests the account and the person with their display fields, ready to
            // post back after one value changes.
            Assert.Equal((cuenta.Id, "H-1", ana.Id, "Ana Perez"), ((long)form["sosCuenta"]["id"], (string)form["sosCuenta"]["numero"], (long)form["person"]["id"], (string)form["person"]["fullName"]));
            form["porcentajePropiedad"] = 50m;
            Assert.True((bool)(await _host.Call(105, Service, "CreateOrUpdateCuentaPerson", form))["success"]);
            var edited = (await _host.Call(105, Service, "GetCuentaPersonForEdit", query: $"?Id={linkId}"))["result"]["sosCuentaPerson"];
            Assert.Equal(50m, (decimal)edited["porcentajePropiedad"]);
            await _host.Call(105, Service, "DeleteCuentaPerson", new { id = linkId });
            Assert.Equal(0, (int)(await _host.Call(105, Service, "GetCuentaPersonForList", new { sosCuentaId = cuenta.Id }))["result"]["totalCount"]);
            await _host.Call(105, Service, "RecoverCuentaPerson", new { id = linkId });
            // A recovered link can still be hard deleted, after which recovery finds nothing and
            // the reply shows no success.
            await _host.Call(105, Service, "HardDeleteCuentaPerson", new { id = linkId });
            var recovered = await _host.Call(105, Service, "RecoverCuentaPerson", new { id = linkId });
            Assert.False((bool)recovered["success"]);
        }

        [Fact]
        public async Task A_link_keeps_its_substitute_flag_and_is_listed_without_a_known_relation_type()
        {
            var ana = new Person { TenantId = 2800, FullName = "Ana Ruiz", Number = "i28-1" };
            var cuenta = new SosCuenta { TenantId = 2800, Numero = "i28-C1" };
            _host.Seed(ana, cuenta);
            // No descriptive with key 280099 is seeded for this tenant, so the link has no
            // relation name to resolve.
            await _host.Call(2800, Service, "CreateOrUpdateCuentaPerson", new { sosCuenta = new { id = cuenta.Id }, person = new { id = ana.Id }, isOwner = true, relationTypeKey = 280099 });

            var link = (await _host.Call(2800, Service, "GetCuentaPersonForList", new { sosCuentaId = cuenta.Id }))["result"]["items"].Single();
            // The link is still listed with its person's name, and its relation is null.
            Assert.Equal(("Ana Ruiz", null), ((string)link["personFullName"], (string)link["relation"]));
            var form = (await _host.Call(2800, Service, "GetCuentaPersonForEdit", query: $"?Id={link["id"]}"))["result"]["sosCuentaPerson"];
            // isSuplente was never sent, so it reads false, while isOwner keeps the true that was
            // posted.
            Assert.Equal((true, false), ((bool)form["isOwner"], (bool)form["isSuplente"]));
            form["isOwner"] = false;
            form["isSuplente"] = true;
            await _host.Call(2800, Service, "CreateOrUpdateCuentaPerson", form);
            var edited = (await _host.Call(2800, Service, "GetCuentaPersonForEdit", query: $"?Id={link["id"]}"))["result"]["sosCuentaPerson"];
            Assert.Equal((false, true), ((bool)edited["isOwner"], (bool)edited["isSuplente"]));
        }

        [Fact]
        public async Task The_alert_snapshot_is_the_stored_one()
        {
            _host.Seed(new SosAlertSnapshotStore { TenantId = 106, AlertId = 7, Snapshot = "{\"AlertId\":7,\"Values\":{\"Monto\":\"1500\"}}" });

            var snapshot = (await _host.Call(106, Service, "GetAlertSnapshot", query: "?alertId=7"))["result"];
            // Id 8 has no stored snapshot, so the result is a JSON null, not an error.
            var missing = (await _host.Call(106, Service, "GetAlertSnapshot", query: "?alertId=8"))["result"];

            // The values come back from the stored JSON text, here the "1500" amount.
            Assert.Equal("1500", (string)snapshot["values"]["Monto"]);
            Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, missing.Type);
        }

        [Fact]
        public async Task A_tenant_accumulates_per_account_holder_until_it_is_set()
        {
            var settings = _host.Resolve<ISettingManager>();

            // Tenant 107 never sets this value, so it reads the default "1", the same one tenant
            // 702 reports in the settings test.
            Assert.Equal("1", await settings.GetSettingValueForTenantAsync("AcumulaPersonasCuenta", 107));
        }
    }
}
