/*
 * Integration tests for the capture pipeline on the shared host fixture. Each test seeds a capture
 * configuration under its own tenant id and writes a text file into the source folder that
 * LocalFileStorage computes for it. The capture is then started through Hangfire, the application
 * API or a job called directly. The tests check imported rows, error log messages and the backup
 * folder, polling with Until when the work runs on a background worker.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Domain.Uow;
using Hangfire;
using Hangfire.Storage;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Agent.Storages;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Alyc;
using Peltafen.Compliance.SosModule.Capture;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Psp;
using Peltafen.Compliance.SosModule.Universal;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// Classes in the "Host" collection share one HostFixture, and xUnit does not run tests of one
    /// collection in parallel; distinct tenant ids keep their data apart.
    /// </summary>
    [Collection("Host")]
    public class CaptureTests
    {
        private readonly HostFixture _host;

        public CaptureTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Stores a capture of banking operations (OperacionNro;MontoMonedaOperacion) and drops the
        /// file in its source folder.
        /// </summary>
        private SosCaptureConfiguration Store(int tenantId, string file, bool esArchivoLocal = true)
        {
            // The tenant's whole storage tree is removed first, so files left by an earlier run in
            // source or backup cannot satisfy or upset the assertions.
            var root = Path.Combine(LocalFileStorage.DefaultRootPath, tenantId.ToString());
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            var config = new SosCaptureConfiguration { TenantId = tenantId, CaptureName = "Operaciones", EsArchivoLocal = esArchivoLocal };
            // Two columns with ";" as separator, so each file line must split into exactly two
            // fields: "OP-1;100.5" gives OperacionNro "OP-1" and MontoMonedaOperacion 100.5.
            config.ImportConfigurationList.Add(new ImportConfiguration
            {
                TenantId = tenantId, BussinessEntityType = "SosBankingOperacion", TableName = "SosBankingOperaciones",
                ColumnNames = "OperacionNro,MontoMonedaOperacion", Separator = ";"
            });
            _host.Seed(config);
            File.WriteAllText(Path.Combine(Folder(config, "Source"), "ops.txt"), file);
            return config;
        }

        /// <summary>
        /// Any name other than "Source" gives the backup folder; both paths are for the operation
        /// entity kind.
        /// </summary>
        private static string Folder(SosCaptureConfiguration c, string name)
            => name == "Source" ? LocalFileStorage.GetSourceDirectoryPath(null, c.TenantId, SosCaptureEntityKinds.Operation, c)
                : LocalFileStorage.GetBackupDirectoryPath(null, c.TenantId, SosCaptureEntityKinds.Operation, c);

        /// <summary>
        /// The context is disposed when Query returns, so the lambda must materialize its result
        /// (Count, ToList, Single, ToArray) instead of returning a deferred query.
        /// </summary>
        private static T Query<T>(Func<ComplianceDbContext, T> query)
        {
            using var db = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>();
            return query(db.Object);
        }

        /// <summary>
        /// Polls up to 300 times with 100 ms pauses, about 30 seconds, then asserts once more so a
        /// condition that never holds fails the test.
        /// </summary>
        private static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                await Task.Delay(100);
            Assert.True(done());
        }

        /// <summary>
        /// Runs the capture job in-process and awaits it, so the checks after it need no polling;
        /// the arguments are strings, with the import enabled.
        /// </summary>
        private Task RunCapture(SosCaptureConfiguration config) => _host.Resolve<CaptureAsyncBackgroundJob>().ExecuteAsync(new JobArgs
        {
            TenantId = config.TenantId,
            ArgsDictionary = { ["ConfigurationId"] = config.Id.ToString(), ["SkipImportProcess"] = "false" }
        });

        [Fact]
        public async Task The_workflow_capture_job_imports_the_dropped_file_through_hangfire()
        {
            var config = Store(301, "OP-1;100.5\nOP-2;200\n");

            // The job is only enqueued here; Hangfire runs it on its worker, hence the polling
            // below.
            await _host.Resolve<IBackgroundJobManager>().EnqueueAsync<SosWorkFlowCaptureJob, SosCaptureLaunchInfo>(new SosCaptureLaunchInfo { CaptureConfigIdentifierId = config.Id });

            await Until(() => Query(db => db.SosBankingOperaciones.Count(x => x.TenantId == 301)) == 2);
            var ops = Query(db => db.SosBankingOperaciones.Where(x => x.TenantId == 301).OrderBy(x => x.OperacionNro).ToList());
            Assert.Equal(new[] { "OP-1", "OP-2" }, ops.Select(x => x.OperacionNro));
            Assert.Equal(100.5m, ops[0].MontoMonedaOperacion);
            Assert.Equal(32, ops[0].Id.Length);
            // Also polled, so the test waits for the file to reach the backup folder instead of
            // checking once.
            await Until(() => File.Exists(Path.Combine(Folder(config, "Backup"), "ops.txt")));
        }

        [Fact]
        public async Task An_operation_capture_launched_from_the_api_imports_the_file_of_each_business()
        {
            if (Directory.Exists(Path.Combine(LocalFileStorage.DefaultRootPath, "309")))
                Directory.Delete(Path.Combine(LocalFileStorage.DefaultRootPath, "309"), true);
            // Two import configurations, each with its own identification code and separator; each
            // file is named after its code.
            var config = new SosCaptureConfiguration { TenantId = 309, CaptureName = "Operaciones", EsArchivoLocal = true, ContextTypeId = (int)FroappContextTypes.Operation };
            config.ImportConfigurationList.Add(new ImportConfiguration { TenantId = 309, IdentificationCode = "ALY", BussinessEntityType = "SosAlycOperacion", TableName = "SosAlycOperaciones", ColumnNames = "OperacionNro,AcumulatorInfo", Separator = ";" });
            config.ImportConfigurationList.Add(new ImportConfiguration { TenantId = 309, IdentificationCode = "PSP", BussinessEntityType = "SosPspOperacion", TableName = "SosPspOperacions", ColumnNames = "OperacionNro,AlertConfigurations", Separator = "|" });
            _host.Seed(config);
            // The third lines are malformed: "A-3;x;y" has three fields and "P-3" one, against two
            // columns each.
            File.WriteAllText(Path.Combine(Folder(config, "Source"), "ALY.txt"), "A-1;acc1\nA-2;acc2\nA-3;x;y\n");
            File.WriteAllText(Path.Combine(Folder(config, "Source"), "PSP.txt"), "P-1|[]\nP-2|[]\nP-3\n");

            // Launches through the application API as tenant 309 and checks only the "success"
            // flag; the import itself runs in the background.
            Assert.True((bool)(await _host.Call(309, "SosParametrization", "LaunchCaptureBackgroundJob", new { id = config.Id }))["success"]);

            // IgnoreQueryFilters drops the context's global filters, so the explicit TenantId
            // condition alone selects the rows.
            string[] Errors() => Query(db => db.ErrorLogs.IgnoreQueryFilters().Where(x => x.TenantId == 309).Select(x => x.Message).ToArray());
            // Six messages are expected: one per malformed line (2) plus one business-rules error
            // per stored operation (2 Alyc, 2 Psp).
            await Until(() => Errors().Length == 6);
            Assert.Equal(new[] { "A-1", "A-2" }, Query(db => db.SosAlycOperaciones.Where(x => x.TenantId == 309).Select(x => x.OperacionNro).OrderBy(x => x).ToList()));
            Assert.Equal(new[] { "P-1", "P-2" }, Query(db => db.SosPspOperacions.Where(x => x.TenantId == 309).Select(x => x.OperacionNro).OrderBy(x => x).ToList()));
            Assert.True(File.Exists(Path.Combine(Folder(config, "Backup"), "ALY.txt")) && File.Exists(Path.Combine(Folder(config, "Backup"), "PSP.txt")));
            Assert.Contains(Errors(), e => e.StartsWith("ALY.txt, línea 3:"));
            Assert.Contains(Errors(), e => e.StartsWith("PSP.txt, línea 3:"));
            // Business process 0 ran for each stored operation and stopped at SQL Server.
            Assert.Equal(2, Errors().Count(e => e.StartsWith("Reglas de negocio de SosAlycOperacion ")));
            Assert.Equal(2, Errors().Count(e => e.StartsWith("Reglas de negocio de SosPspOperacion ")));
        }

        [Fact]
        public async Task The_jobs_without_capture_launch_it_skipping_the_import()
        {
            var withoutCapture = Store(302, "OP-1;1\n");
            var withNoCapture = Store(303, "OP-1;1\n");

            // Each parametrization job starts the capture job with SkipImportProcess=true, which
            // the loop below looks for among Hangfire's succeeded jobs.
            await _host.Resolve<SosParametrizationJobWithoutCapture>().ExecuteAsync(new SosCaptureLaunchInfo { CaptureConfigIdentifierId = withoutCapture.Id });
            await _host.Resolve<SosParametrizationJobWithNoCapture>().ExecuteAsync(new SosCaptureLaunchInfo { CaptureConfigIdentifierId = withNoCapture.Id });

            // The space after the id in the match keeps, for example, ConfigurationId=3 from
            // matching an argument that holds ConfigurationId=30.
            foreach (var config in new[] { withoutCapture, withNoCapture })
            {
                // The capture job itself ran to its end for that configuration.
                await Until(() => JobStorage.Current.GetMonitoringApi().SucceededJobs(0, 1000)
                    .Any(j => j.Value.Job.Args[4] is string a && a.Contains($"ConfigurationId={config.Id} ") && a.Contains("SkipImportProcess=true ")));
                Assert.True(File.Exists(Path.Combine(Folder(config, "Source"), "ops.txt")));
            }
            Assert.Equal(0, Query(db => db.SosBankingOperaciones.Count(x => x.TenantId == 302 || x.TenantId == 303)));
        }

        [Fact]
        public async Task A_capture_that_is_not_a_local_file_does_nothing()
        {
            var config = Store(304, "OP-1;1\n", esArchivoLocal: false);

            await RunCapture(config);

            Assert.True(File.Exists(Path.Combine(Folder(config, "Source"), "ops.txt")));
            Assert.Equal(0, Query(db => db.SosBankingOperaciones.Count(x => x.TenantId == 304)));
        }

        [Fact]
        public async Task A_malformed_line_is_recorded_and_the_good_ones_imported()
        {
            var config = Store(305, "OP-1;10\nOP-2\nOP-3;abc\n");

            await RunCapture(config);

            Assert.Equal("OP-1", Query(db => db.SosBankingOperaciones.Single(x => x.TenantId == 305)).OperacionNro);
            var errors = Query(db => db.ErrorLogs.IgnoreQueryFilters().Where(x => x.TenantId == 305 && x.Severity == "Error").Select(x => x.Message).ToList());
            Assert.Equal(2, errors.Count);
            // Each message names the file, the line, and the expected and found field counts.
            Assert.EndsWith("ops.txt, línea 2: Se esperaban 2 campos y hay 1.", errors[0]);
            Assert.Contains("línea 3", errors[1]);
        }

        [Fact]
        public void A_scheduled_capture_is_a_recurring_job_until_unscheduled()
        {
            var config = Store(306, "");
            // The check uses the same id the launcher derives with GetJobUrn, so it finds exactly
            // this configuration's recurring job.
            var urn = AgentJobLauncherBase.GetJobUrn(306, config);
            bool Scheduled() => JobStorage.Current.GetConnection().GetRecurringJobs().Any(j => j.Id == urn);

            // Scheduling must add that recurring job and unscheduling must remove it again.
            CaptureJobLauncher.ScheduleJob(306, 1, config);
            Assert.True(Scheduled());

            CaptureJobLauncher.UnscheduleJob(306, config);
            Assert.False(Scheduled());
        }

        [Fact]
        public void Business_process_0_runs_up_to_sql_server_what_each_business_does()
        {
            // The rules control carries tenant 307, operation id "op1" and the Psp entity type.
            var brpc = new SosCaptureBusinessRulesProcessControl { Ic = new ImportConfiguration { BussinessEntityType = "SosPspOperacion" }, Bri = "op1", TenantId = 307 };
            // Each call gets a new API; execution throws SqlException, as asserted, so the test
            // reads the command left on CurrentCommand.
            SqlServerApi Api() => new SqlServerApi(new SqlConnection("Server=127.0.0.1,1;Connect Timeout=1;Encrypt=false"));

            // Alyc only updates accumulators, and only when some are pending.
            var alyc = Api();
            _host.Resolve<SosAlycOperacionBusinessProcess0>().ExecuteBusinessRulesForNewOperation(alyc, brpc, "[]", true);
            // With no pending accumulators, no command text is built.
            Assert.Empty(alyc.CurrentCommand.CommandText);

            // One pending accumulator makes the Alyc process build an insert into Sos_Acumulator
            // carrying that accumulator id.
            brpc.AcumulatorsToProcess.Add(new SosCaptureBusinessRulesProcessControl.AcumulatorToProcess { AcumulatorId = "A1", OperationId = "op1" });
            Assert.ThrowsAny<SqlException>(() => _host.Resolve<SosAlycOperacionBusinessProcess0>().ExecuteBusinessRulesForNewOperation(alyc, brpc, "[]", false));
            Assert.StartsWith("INSERT INTO Sos_Acumulator ", alyc.CurrentCommand.CommandText);
            Assert.Equal("A1", alyc.CurrentCommand.Parameters["@AcumulatorId"].Value);

            // The shared process submits the operation to the later pass.
            brpc.AcumulatorsToProcess.Clear();
            var psp = Api();
            Assert.ThrowsAny<SqlException>(() => _host.Resolve<SosPspOperacionBusinessProcess0>().ExecuteBusinessRulesForNewOperation(psp, brpc, "[]", true));
            Assert.StartsWith("INSERT INTO Sos_OperationProcess ", psp.CurrentCommand.CommandText);
            Assert.Equal("SosPspOperacion", psp.CurrentCommand.Parameters["@EntityName"].Value);
        }

        [Fact]
        public void The_runner_records_the_operations_whose_rules_fail()
        {
            // The configuration names the Psp entity type but holds a banking operation with id
            // "op1"; the error message names both.
            var ic = new ImportConfiguration { BussinessEntityType = "SosPspOperacion" };
            ic.ImportedEntities.Add(new Banking.SosBankingOperacion { Id = "op1", AlertConfigurations = "[]" });
            var uowManager = _host.Resolve<IUnitOfWorkManager>();

            using (var uow = uowManager.Begin())
            using (uowManager.Current.SetTenantId(308))
            {
                // Run yields nothing for the failing operation; the failure goes to the error log
                // instead.
                Assert.Empty(BusinessRulesRunner.Run(uowManager.Current, ic).ToList());
                // Completing the unit of work before disposal lets its changes be saved, so the
                // row is visible to the Query below.
                uow.Complete();
            }

            Assert.Contains("SosPspOperacion op1", Query(db => db.ErrorLogs.IgnoreQueryFilters().Single(x => x.TenantId == 308)).Message);
        }
    }
}
