/*
 * Drives the SosParametrization service end to end through the shared host fixture and checks each
 * result against what earlier calls created. Every call goes through Ok, which fails the test
 * unless the response reports success and then returns its result. Names takes one field from each
 * item of a list result, and DeleteAndRecover builds the soft-delete round trip on top of both.
 * Tests create rows with CreateOrUpdate calls and read them back through list and edit endpoints.
 * Where no endpoint exists, rows are seeded straight into the host, and job side effects are read
 * from Hangfire storage or the background job manager.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Hangfire;
using Newtonsoft.Json.Linq;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Parameterization.Geo;
using Peltafen.Compliance.SosModule.Capture;
using Peltafen.Compliance.SosModule.Parametrization;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another over a single HostFixture, so data
    /// persists across tests; each test therefore uses its own tenant ids to keep its rows apart.
    /// </summary>
    [Collection("Host")]
    public class SosParametrizationTests
    {
        /// <summary>
        /// Shared fixture; it outlives each test instance, so rows written here stay visible to
        /// later tests.
        /// </summary>
        private readonly HostFixture _host;

        public SosParametrizationTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Calls the named method for the tenant, with an optional body and a query string such as
        /// "?Id=5". The whole answer is used as the failure message, so a server error's details
        /// appear in the test output. Returns only the result token.
        /// </summary>
        private async Task<JToken> Ok(int tenantId, string method, object body = null, string query = "")
        {
            var answer = await _host.Call(tenantId, "SosParametrization", method, body, query);
            Assert.True((bool)answer["success"], answer.ToString());
            return answer["result"];
        }

        /// <summary>
        /// Assumes a paged result with an items array and casts the chosen field of each item to a
        /// string, in server order.
        /// </summary>
        private async Task<string[]> Names(int tenantId, string method, string field, object input) =>
            (await Ok(tenantId, method, input))["items"].Select(i => (string)i[field]).ToArray();

        /// <summary>
        /// Deletes the row: the list hides it and shows it when asked; recovering brings it back.
        /// </summary>
        private async Task DeleteAndRecover(int tenantId, string entity, string list, string field, long id, string name)
        {
            // maxResultCount 1000 keeps paging from hiding the name. Checks go by name, so the
            // name must be unique in that tenant's list.
            await Ok(tenantId, "Delete" + entity, new { id });
            Assert.DoesNotContain(name, await Names(tenantId, list, field, new { maxResultCount = 1000 }));
            Assert.Contains(name, await Names(tenantId, list, field, new { maxResultCount = 1000, showDeletedItems = true }));
            await Ok(tenantId, "Recover" + entity, new { id });
            Assert.Contains(name, await Names(tenantId, list, field, new { maxResultCount = 1000 }));
        }

        [Fact]
        public async Task Accumulator_configurations_are_listed_edited_deleted_and_recovered()
        {
            // captureIdentifier is sent as the key "2"; the list later reports the resolved text
            // in captureIdentifierValue. The second row has no capture identifier.
            await Ok(401, "CreateOrUpdateAcumulador", new { name = "Acum401-a", acumulator = "AcumuladorPersona", captureIdentifier = "2" });
            await Ok(401, "CreateOrUpdateAcumulador", new { name = "Acum401-b", acumulator = "Otro" });

            // The name filter "Acum401" matches both rows, and "Name desc" puts "-b" first, so
            // items[1] is "Acum401-a".
            var list = await Ok(401, "GetAcumuladoresForList", new { name = "Acum401", sorting = "Name desc" });
            Assert.Equal(new[] { "Acum401-b", "Acum401-a" }, list["items"].Select(i => (string)i["name"]));
            var a = list["items"][1];
            Assert.Equal("Banking_SosBankingOperacionBusinessProcess0", (string)a["captureIdentifierValue"]);

            // The edit endpoint takes the id from the query string rather than from a body.
            var edit = await Ok(401, "GetAcumuladorForEdit", query: $"?Id={a["id"]}");
            // The business layer configuration comes back as a JSON string, so it is checked by
            // substring.
            Assert.Contains("\"UseIndividualAndCompanyAcounting\":true", (string)edit["acumulatorBusinessLayerConfiguration"]);
            var features = edit["plataformFeatures"];
            // Comparing tuples asserts three feature values in a single assertion.
            Assert.Equal((2, true, true), ((int)features["noEntidades"], (bool)features["useSucursales"], (bool)features["useListadoClasesDeColumnas"]));
            Assert.Equal(new[] { "Sos.Tenant.Acumulador", "Sos.Tenant.Captura", "Sos.Tenant.Importacion" },
                features["permissionsGrantedValidation"].Select(p => (string)p["permissionName"]));
            Assert.Contains("PersonId", features["listColumnsRenderersForAcumulatorTable"][0]["columnNamesRenderers"].Select(c => (string)c["name"]));
            Assert.Equal("PersonId", (string)edit["columnsForFilterByEntity"].Single()["name"]);
            Assert.Equal(new[] { "Fecha", "Amount" }, edit["columnsForFilterTable"].Select(c => (string)c["name"]));

            // Round-trips "Acum401-a" through delete and recover by its id.
            await DeleteAndRecover(401, "Acumulador", "GetAcumuladoresForList", "name", (long)a["id"], "Acum401-a");
        }

        [Fact]
        public async Task A_second_active_accumulator_is_refused_and_not_kept()
        {
            // Creates an active accumulator, then saves the same row again with its id and still
            // active; the assertion inside Ok shows that re-saving the already active one is
            // accepted.
            await Ok(402, "CreateOrUpdateAcumulador", new { name = "Acum402-activo", isActive = true });
            var id = (long)(await Ok(402, "GetAcumuladoresForList", new { name = "Acum402" }))["items"][0]["id"];
            await Ok(402, "CreateOrUpdateAcumulador", new { id, name = "Acum402-activo", isActive = true });

            // Called without Ok because this call is expected to fail; Ok would assert success.
            var refused = await _host.Call(402, "SosParametrization", "CreateOrUpdateAcumulador", new { name = "Acum402-otro", isActive = true });

            Assert.StartsWith("El acumulador que intenta activar", (string)refused["error"]["details"]);
            // The refused accumulator was not stored: only the first name remains under the
            // filter.
            Assert.Equal(new[] { "Acum402-activo" }, await Names(402, "GetAcumuladoresForList", "name", new { name = "Acum402" }));

            // Another tenant sees none of them and activates its own.
            Assert.Empty(await Names(412, "GetAcumuladoresForList", "name", new { showDeletedItems = true }));
            // Tenant 412 cannot open tenant 402's row by id; the call reports failure.
            Assert.False((bool)(await _host.Call(412, "SosParametrization", "GetAcumuladorForEdit", query: $"?Id={id}"))["success"]);
            // Tenant 412 can activate its own accumulator, so the single-active rule holds per
            // tenant.
            await Ok(412, "CreateOrUpdateAcumulador", new { name = "Acum412-activo", isActive = true });
            Assert.Equal(new[] { "Acum412-activo" }, await Names(412, "GetAcumuladoresForList", "name", new { }));
        }

        [Fact]
        public async Task Capture_configurations_are_listed_edited_deleted_and_recovered()
        {
            // Capture configuration keys "2" and "1" resolve to the display values checked below.
            // PP403 is the post-processing identifier that the dialog check later relies on.
            await Ok(403, "CreateOrUpdateCaptureConfig", new { captureName = "CapturaBanking", configurationProfilesKeyIdentifier = "2", postProcessingIdentifier = "PP403" });
            await Ok(403, "CreateOrUpdateCaptureConfig", new { captureName = "CapturaAlyc", configurationProfilesKeyIdentifier = "1" });

            // Ascending "CaptureName" sorts "CapturaAlyc" before "CapturaBanking", so items[1] is
            // the Banking row.
            var list = await Ok(403, "GetCaptureConfigForList", new { name = "Captura", sorting = "CaptureName" });
            Assert.Equal(new[] { "Alyc_SosAlycOperacionBusinessProcess0", "Banking_SosBankingOperacionBusinessProcess0" },
                list["items"].Select(i => (string)i["configurationProfilesKeyIdentifierValue"]));
            var id = (long)list["items"][1]["id"];

            // The edit view exposes the selected key and the configuration JSON as a string.
            var edit = await Ok(403, "GetCaptureConfigForEdit", query: $"?Id={id}");
            Assert.Equal("Banking", (string)edit["selectedCaptureKeyIdentifier"]["key"]);
            Assert.Contains("\"Separator\":\";\"", (string)edit["captureBusinessLayerConfiguration"]);

            // Functionality attached to the process parameter row. The detail row below gets its
            // own instance with the same values.
            var proceso = new Functionality { EntityKey = "Proc403", FilterOrder = "1" };
            // Seeds a sequence item for PP403, a process parameter described as "Proceso 403", and
            // a process detail row whose Parentkey is this capture configuration's id and whose
            // description equals the sequence value.
            _host.Seed(new ComplianceFrameworkSequenceItem { SequenceKey = "PP403", SequenceValue = "P-403" },
                new Descriptive { TenantId = 403, Computer = "PARAMETROPROCESO", Parentkey = "ParameterPROCESOKey", GetCodeOrDescription = "Proceso 403", Functionality = proceso },
                new Descriptive { TenantId = 403, Computer = "DETALLEPROCESO", Parentkey = id.ToString(), GetCodeOrDescription = "P-403", Functionality = new Functionality { EntityKey = "Proc403", FilterOrder = "1" } });
            // With those rows seeded, the dialog is expected to return the post-processing
            // identifier together with the process description.
            var dialog = await Ok(403, "GetLaunchBusinessProcessWithoutCaptureDialogInfo", new { id });
            Assert.Equal(("PP403", "Proceso 403"), ((string)dialog["businessProcess"], (string)dialog["businessProcessValue"]));

            // Soft-deletes and recovers the Banking configuration, checked by captureName.
            await DeleteAndRecover(403, "CaptureConfig", "GetCaptureConfigForList", "captureName", id, "CapturaBanking");
        }

        [Fact]
        public async Task Launching_a_capture_runs_the_capture_job_with_or_without_its_import()
        {
            // Two local-file configurations. The second sets useTransactionalProcess; the test
            // never checks that flag directly.
            await Ok(404, "CreateOrUpdateCaptureConfig", new { captureName = "Con404", esArchivoLocal = true });
            await Ok(404, "CreateOrUpdateCaptureConfig", new { captureName = "Sin404", esArchivoLocal = true, useTransactionalProcess = true });
            // Sorted by name, "Con404" comes before "Sin404", so ids[0] is Con404 and ids[1] is
            // Sin404.
            var ids = (await Ok(404, "GetCaptureConfigForList", new { sorting = "CaptureName" }))["items"].Select(i => (long)i["id"]).ToArray();

            // One launch is normal and the other skips capture; the loop below expects
            // SkipImportProcess false and true respectively.
            await Ok(404, "LaunchCaptureBackgroundJob", new { id = ids[0] });
            await Ok(404, "LaunchCaptureBackgroundJobWithoutCapture", new { id = ids[1] });

            foreach (var (id, skip) in new[] { (ids[0], "false"), (ids[1], "true") })
            {
                // Polls up to 300 times with 100 ms between checks, about 30 seconds, for Hangfire
                // to report a succeeded job.
                for (int i = 0; i < 300 && !CaptureRan(id, skip); i++)
                    await Task.Delay(100);
                // Asserts once more after the wait so a timeout fails the test instead of passing
                // silently.
                Assert.True(CaptureRan(id, skip));
            }
        }

        /// <summary>
        /// Scans the first 1000 succeeded Hangfire jobs and expects argument 4 to be a string of
        /// key=value pairs, each followed by a space. The trailing space keeps ConfigurationId=1
        /// from matching ConfigurationId=12. The tenant is fixed at 404.
        /// </summary>
        private static bool CaptureRan(long configId, string skip) => JobStorage.Current.GetMonitoringApi().SucceededJobs(0, 1000)
            .Any(j => j.Value.Job.Args[4] is string a && a.Contains($"TenantId=404 ") && a.Contains($"ConfigurationId={configId} ") && a.Contains($"SkipImportProcess={skip} "));

        [Fact]
        public async Task Turning_job_processing_off_removes_the_registered_job()
        {
            var jobs = _host.Resolve<IBackgroundJobManager>();
            // A one-hour delay keeps the job registered and unexecuted for the whole test.
            var jobId = await _host.Resolve<IBackgroundJobManager>().EnqueueAsync<SosWorkFlowCaptureJob, SosCaptureLaunchInfo>(new SosCaptureLaunchInfo(), delay: TimeSpan.FromHours(1));
            Assert.True(await jobs.IsJobRegisteredAsync<SosWorkFlowCaptureJob>(jobId));
            // Links the job to a new configuration with job processing turned on.
            await Ok(405, "CreateOrUpdateCaptureConfig", new { captureName = "Job405", jobId, useCaptureWithProcessByJob = true });
            var id = (long)(await Ok(405, "GetCaptureConfigForList", new { }))["items"][0]["id"];

            // Saving the same configuration with useCaptureWithProcessByJob false must unregister
            // the job.
            await Ok(405, "CreateOrUpdateCaptureConfig", new { id, captureName = "Job405", jobId, useCaptureWithProcessByJob = false });

            Assert.False(await jobs.IsJobRegisteredAsync<SosWorkFlowCaptureJob>(jobId));
            // The configuration itself survives the change.
            Assert.Equal("Job405", (string)(await Ok(405, "GetCaptureConfigForEdit", query: $"?Id={id}"))["captureName"]);
        }

        [Fact]
        public async Task Deleting_a_capture_configuration_removes_its_registered_job()
        {
            var jobs = _host.Resolve<IBackgroundJobManager>();
            var jobId = await jobs.EnqueueAsync<SosWorkFlowCaptureJob, SosCaptureLaunchInfo>(new SosCaptureLaunchInfo(), delay: TimeSpan.FromHours(1));
            // Seeds the configuration directly with a fixed id and the job id, bypassing the
            // create endpoint.
            _host.Seed(new SosCaptureConfiguration { Id = 270201, TenantId = 2702, CaptureName = "Job2702", JobId = jobId });

            // Deleting the configuration must also unregister its job.
            await Ok(2702, "DeleteCaptureConfig", new { id = 270201 });

            Assert.False(await jobs.IsJobRegisteredAsync<SosWorkFlowCaptureJob>(jobId));
        }

        [Fact]
        public async Task Launching_a_capture_stores_the_job_id_and_its_dialog_shows_a_process_without_sequence_item()
        {
            // Both configurations use job processing. Only the second has a post-processing
            // identifier, and no sequence item or descriptive is seeded for it.
            await Ok(2703, "CreateOrUpdateCaptureConfig", new { captureName = "Editar2703", esArchivoLocal = true, useCaptureWithProcessByJob = true });
            await Ok(2703, "CreateOrUpdateCaptureConfig", new { captureName = "Lanzar2703", esArchivoLocal = true, useCaptureWithProcessByJob = true, postProcessingIdentifier = "PP2703" });
            var ids = (await Ok(2703, "GetCaptureConfigForList", new { sorting = "CaptureName" }))["items"].Select(i => (long)i["id"]).ToArray();

            // One configuration is only re-saved and the other is launched. Both must end up with
            // a stored jobId, and the two ids must differ.
            await Ok(2703, "CreateOrUpdateCaptureConfig", new { id = ids[0], captureName = "Editar2703", esArchivoLocal = true, useCaptureWithProcessByJob = true });
            await Ok(2703, "LaunchCaptureBackgroundJob", new { id = ids[1] });

            var editado = (string)(await Ok(2703, "GetCaptureConfigForEdit", query: $"?Id={ids[0]}"))["jobId"];
            var lanzado = (string)(await Ok(2703, "GetCaptureConfigForEdit", query: $"?Id={ids[1]}"))["jobId"];
            Assert.False(string.IsNullOrEmpty(editado) || string.IsNullOrEmpty(lanzado));
            Assert.NotEqual(editado, lanzado);

            var dialog = await Ok(2703, "GetLaunchBusinessProcessWithoutCaptureDialogInfo", new { id = ids[1] });
            // With nothing seeded for PP2703, the dialog returns the identifier itself in both
            // fields.
            Assert.Equal(("PP2703", "PP2703"), ((string)dialog["businessProcess"], (string)dialog["businessProcessValue"]));
        }

        [Fact]
        public async Task Currencies_take_their_country_and_are_listed_edited_deleted_and_recovered()
        {
            // Seeds two countries with fixed ids so the currencies can refer to them by id string.
            _host.Seed(new Country { Id = 40601, CountryIdentification = "AR" }, new Country { Id = 40602, CountryIdentification = "UY" });
            var ars = await Ok(406, "CreateOrUpdateMoneda", new { codigoMoneda = "ARS", nombreMoneda = "Peso argentino", cotizacionMoneda = 1, paisIdentifier = new { identifier = "40601" } });
            // UYU is first saved with the wrong country and rate 25, then updated to 26.5 and
            // country 40602.
            var uyu = await Ok(406, "CreateOrUpdateMoneda", new { codigoMoneda = "UYU", nombreMoneda = "Peso uruguayo", cotizacionMoneda = 25, paisIdentifier = new { identifier = "40601" } });
            await Ok(406, "CreateOrUpdateMoneda", new { id = (long)uyu["id"], codigoMoneda = "UYU", nombreMoneda = "Peso uruguayo", cotizacionMoneda = 26.5, paisIdentifier = new { identifier = "40602" } });

            var edit = await Ok(406, "GetMonedaForEdit", query: $"?Id={uyu["id"]}");
            // paisIdentifier carries the country id in name and its identification code in value.
            Assert.Equal((26.5m, "40602", "UY"), ((decimal)edit["cotizacionMoneda"], (string)edit["paisIdentifier"]["name"], (string)edit["paisIdentifier"]["value"]));
            // The filter "Peso" matches both currencies; descending sort puts UYU first.
            Assert.Equal(new[] { "UYU", "ARS" }, await Names(406, "GetMonedasForList", "codigoMoneda", new { name = "Peso", sorting = "CodigoMoneda desc" }));

            await DeleteAndRecover(406, "Moneda", "GetMonedasForList", "codigoMoneda", (long)ars["id"], "ARS");
        }

        [Fact]
        public async Task Thresholds_are_listed_edited_deleted_and_recovered_within_the_tenant()
        {
            // Creates Efectivo, creates a second threshold, then updates Efectivo's value to
            // 120000 by id.
            var efectivo = await Ok(407, "CreateOrUpdateUmbral", new { concep = "Efectivo", concepCode = "EF", concepValue = "100000", valorAlto = 100000 });
            await Ok(407, "CreateOrUpdateUmbral", new { concep = "Transferencias", concepValue = "250000" });
            await Ok(407, "CreateOrUpdateUmbral", new { id = (long)efectivo["id"], concep = "Efectivo", concepCode = "EF", concepValue = "120000", valorAlto = 120000 });

            var edit = await Ok(407, "GetUmbralForEdit", query: $"?Id={efectivo["id"]}");
            Assert.Equal(("120000", 120000m), ((string)edit["concepValue"], (decimal)edit["valorAlto"]));
            // The filter "Efec" matches Efectivo only, not Transferencias.
            Assert.Equal(new[] { "Efectivo" }, await Names(407, "GetUmbralesForList", "concep", new { name = "Efec" }));
            // Another tenant sees none of tenant 407's thresholds.
            Assert.Empty(await Names(408, "GetUmbralesForList", "concep", new { }));

            await DeleteAndRecover(407, "Umbral", "GetUmbralesForList", "concep", (long)efectivo["id"], "Efectivo");
        }

        [Fact]
        public async Task The_threshold_value_provider_gives_the_tenants_thresholds_and_their_values()
        {
            var umbral = await Ok(409, "CreateOrUpdateUmbral", new { concep = "Cheques", concepValue = "5000" });
            // Resolves the value provider registered under the name "SosUmbral" straight from the
            // global container.
            var provider = Abp.Dependency.IocManager.Instance.IocContainer.Resolve<IValueProvider>("SosUmbral");
            // Exactly one registered provider uses that provider name.
            Assert.Single(Abp.Dependency.IocManager.Instance.IocContainer.ResolveAll<IValueProvider>(), p => p.ProviderName == "SosUmbral");

            // Tenant 409 has only the one threshold, so there is exactly one option.
            var option = (await provider.GetOptionsAsync(409)).Single();

            // The option's name is the threshold's concepValue and its value is the threshold id
            // as a string.
            Assert.Equal(("5000", (string)umbral["id"]), (option.Name, option.Value));
            Assert.Equal("5000", await provider.GetValueAsync(409, option.Value));
            // An unknown key gives a fallback text that includes the key in brackets.
            Assert.Equal("Información no disponible [999999]", await provider.GetValueAsync(409, "999999"));
        }

        [Fact]
        public async Task Opening_configurations_keep_their_companies_parameters_through_update_delete_and_recover()
        {
            var banco = new Empresa { TenantId = 410, Nombre = "Banco", IEmpresaCanProcessRuleConfigurations = true };
            var financiera = new Empresa { TenantId = 410, Nombre = "Financiera", IEmpresaCanProcessRuleConfigurations = true };
            // The soft-deleted company is still used in a configuration, to check the name lookup
            // for deleted companies.
            var cerrada = new Empresa { TenantId = 410, Nombre = "Cerrada", IEmpresaCanProcessRuleConfigurations = true, IsDeleted = true };
            _host.Seed(banco, financiera, cerrada);
            // Builds one company entry with a single NUM parameter named after the argument.
            object Company(Empresa e, string parameter) => new { empresaid = e.Id, listPersonConfigParameters = new[] { new { name = parameter, codigoTipoBase = "NUM" } } };
            var first = await Ok(410, "CreateOrUpdateAperturacionOperacionCuentaPerson", new { aperturaAlertConfigKeyIdentifier = "ALERTA", companyCongigs = new[] { Company(banco, "Edad") } });
            // A second configuration that uses only the matrix key and the deleted company.
            await Ok(410, "CreateOrUpdateAperturacionOperacionCuentaPerson", new { aperturaMatrixConfigKeyIdentifier = "MATRIZ", companyCongigs = new[] { Company(cerrada, "Ingresos") } });
            // Updates the first configuration to two companies; the edit view must then list both.
            await Ok(410, "CreateOrUpdateAperturacionOperacionCuentaPerson", new { id = (long)first["id"], aperturaAlertConfigKeyIdentifier = "ALERTA", companyCongigs = new[] { Company(banco, "Edad"), Company(financiera, "Antiguedad") } });

            var edit = await Ok(410, "GetAperturacionOperacionCuentaPersonForEdit", query: $"?Id={first["id"]}");
            // The matrix identifier was never sent for this row, yet it comes back as
            // "OperacionCuentaPerson".
            Assert.Equal(("ALERTA", "OperacionCuentaPerson"), ((string)edit["aperturaAlertConfigKeyIdentifier"], (string)edit["aperturaMatrixConfigKeyIdentifier"]));
            Assert.Equal(new[] { "Banco", "Financiera" }, edit["companyCongigs"].Select(c => (string)c["empresa"]["nombre"]));
            // The list filter also matches parameter names, so "Antiguedad" finds the updated
            // configuration.
            Assert.Equal(new[] { "ALERTA" }, await Names(410, "GetAperturacionOperacionCuentaPersonForList", "aperturaAlertConfigKeyIdentifier", new { name = "Antiguedad" }));
            // A deleted company still shows its name in the list.
            Assert.Equal("Cerrada", (string)(await Ok(410, "GetAperturacionOperacionCuentaPersonForList", new { name = "Ingresos" }))["items"][0]["companyCongigs"][0]["empresa"]["nombre"]);

            await DeleteAndRecover(410, "AperturacionOperacionCuentaPerson", "GetAperturacionOperacionCuentaPersonForList", "aperturaAlertConfigKeyIdentifier", (long)first["id"], "ALERTA");
            // After delete and recover, the second company entry still carries its "Antiguedad"
            // parameter.
            Assert.Equal("Antiguedad", (string)(await Ok(410, "GetAperturacionOperacionCuentaPersonForList", new { name = "Antiguedad" }))["items"][0]["companyCongigs"][1]["listPersonConfigParameters"][0]["name"]);
        }
    }
}
