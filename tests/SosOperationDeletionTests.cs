/*
 * Covers operation deletion and removal from statistics. The SosOperation endpoints are called
 * through the host: the settings-based view model, filter options, preview, launching a deletion,
 * and marking an alert unusual. The two background jobs are resolved from the container and run
 * directly, with a ListLogger attached so their Warn-and-above lines can be asserted. The PSP
 * service and the accumulator service are driven inside one unit of work. Database state is read
 * back through a fresh ComplianceDbContext with IgnoreQueryFilters, so the context's global query
 * filters do not hide the rows being checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Events.Bus;
using Castle.Core.Logging;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Alerts.Operational;
using Peltafen.Compliance.CancelTokens;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Psp;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// Tenant 801 is the tenant of the jobs (System_Domain:Name "Default" in the host's settings).
    /// </summary>
    [Collection("Host")]
    public class SosOperationDeletionTests
    {
        private readonly HostFixture _host;

        public SosOperationDeletionTests(HostFixture host)
        {
            _host = host;
            // xUnit builds a new instance of the class for every test while the fixture stays
            // shared. Tenant 801 is therefore seeded only when it is not already there, which
            // avoids inserting it twice.
            using var db = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>();
            if (!db.Object.Tenants.Any(t => t.Id == 801))
                _host.Seed(new Tenant { Id = 801, TenancyName = "Default" });
        }

        [Fact]
        public async Task Deletion_view_model_answers_from_the_tenants_settings()
        {
            // Only tenant 802 holds these two settings, both "true".
            _host.Seed(new Setting { TenantId = 802, Name = AppSettingNames.OperationDeletorCanDeleteForCambio, Value = "true" },
                new Setting { TenantId = 802, Name = AppSettingNames.OperationDeletorCanDeleteNewOperations, Value = "true" });

            var model = (await _host.Call(802, "SosOperation", "GetOperationsDeleteViewModel"))["result"];
            // Tenant 803 has no settings, so none of its flags may come back true. Checking the
            // serialized answer for "true" covers every flag at once.
            var other = (await _host.Call(803, "SosOperation", "GetOperationsDeleteViewModel"))["result"];

            // The three flags with no setting for 802 come back false.
            Assert.Equal((true, true, false, false, false), ((bool)model["canDeleteNewOperations"], (bool)model["canDeleteForCambio"],
                (bool)model["canDeleteForPsp"], (bool)model["canDeleteForSpot"], (bool)model["canDeleteForSimulador"]));
            Assert.DoesNotContain("true", other.ToString());
        }

        [Fact]
        public async Task An_unknown_business_is_refused_and_one_without_a_case_gets_nothing()
        {
            // A business name that cannot be recognised makes the call fail. The lower-case "alyc"
            // below is accepted.
            Assert.False((bool)(await _host.Call(801, "SosOperation", "GetFilterOptions", query: "?businessValue=Banana"))["success"]);
            var alyc = await _host.Call(801, "SosOperation", "GetFilterOptions", query: "?businessValue=alyc");
            var sgr = await _host.Call(801, "SosOperation", "LoadOperationPreview", new { business = "Sgr" });
            Assert.Equal((true, true), ((bool)alyc["success"], (bool)sgr["success"]));
            // The ?? yields null only when both results are null. So neither Alyc's filter options
            // nor Sgr's preview returns anything, even though both calls succeed.
            Assert.Equal((string)null, (string)alyc["result"] ?? (string)sgr["result"]);
        }

        [Fact]
        public async Task Launching_a_deletion_records_its_task_and_the_job_works_up_to_SQL_Server()
        {
            var filter = new { business = "Cambio", de = "5", keepDaysBeforeDelete = 30 };
            Assert.True((bool)(await _host.Call(804, "SosOperation", "LaunchDeletionProcess", filter))["success"]);
            // Launching stores an agent task status for tenant 804 under the delete job's task
            // name, with Total starting at "0".
            using (var db = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>())
                Assert.Equal("0", db.Object.AgentTaskStatuses.IgnoreQueryFilters().Single(s => s.TenantId == 804 && s.TaskName == OperationsDeleteJob.TaskName).Total);

            // The job is then run directly with the same filter that was posted.
            var log = await RunDeleteJob(new SosOperationFilter { Business = "Cambio", De = "5", KeepDaysBeforeDelete = 30 });

            Assert.StartsWith("Fatal No se pueden eliminar la operaciones porque ha ocurrido el error", log.Single().Text);
            // The single Fatal line wraps a SqlException, which shows the job got as far as
            // executing its statement.
            Assert.IsType<SqlException>(log.Single().Error.InnerException);
        }

        [Fact]
        public async Task Delete_job_refuses_a_missing_filter_an_unknown_business_and_one_without_a_service()
        {
            // Select is lazy, so each job runs, and blocks on .Result, only when Assert.Equal
            // enumerates the lines. They run one after another. The three inputs are no filter, an
            // unknown business, and Alyc, a known business with no operations service.
            var lines = new[] { null, new SosOperationFilter { Business = "Banana" }, new SosOperationFilter { Business = "Alyc" } }
                .Select(f => RunDeleteJob(f).Result.Single().Text);

            Assert.Equal(new[]
            {
                "Fatal No se pueden eliminar las operaciones porque el filtro es incorrecto.",
                "Fatal No se pueden eliminar las operaciones porque el negocio Banana es incorrecto.",
                "Fatal No se pueden eliminar las operaciones porque el negocio 'Alyc' no tiene un servicio de operaciones inplementado."
            }, lines);
        }

        [Fact]
        public async Task Marking_an_alert_unusual_authorizes_it_and_its_job_takes_the_operation_out_of_statistics_keeping_the_alerts_data()
        {
            // The operational alert holds SeFileCode "SE-1". The alert for the same operation
            // holds "SE-0" and result id 9 in its Clob. After the job, the Clob should carry SE-1
            // and still keep 9.
            _host.Seed(new OperationalAlert { Id = "oa-805", TenantId = 801, OperationId = "op-805", SeFileCode = "SE-1", InvolveInWarning = "SI" },
                new Alert { Id = "al-805", TenantId = 801, Clob = "{\"SeFileCode\":\"SE-0\",\"SeInformationResultId\":9}",
                    ViolatedRuleInfo = new ViolatedRuleInfo { RuleCode = "R-9", AlertType = "T-1", OperationHierarchy = new OperationHierarchy { Operation = new AlertOperation { Id = "op-805" } } } });
            var events = new List<CarrierEventArgs>();
            // The handler records every CarrierEventArgs published on the bus. Disposing it at the
            // end of the method removes the registration.
            using var handler = _host.Resolve<IEventBus>().Register<CarrierEventArgs>(e => events.Add(e));

            var answer = await _host.Call(801, "SosOperation", "MarkAlertAsUnusualAndRemoveOperationsFromStatistics", new { operationalAlertId = "oa-805", opinion = "Inusual" });

            Assert.True((bool)answer["success"]);
            using (var db = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>())
            {
                var operational = db.Object.OperationalAlerts.IgnoreQueryFilters().Single(a => a.Id == "oa-805");
                // Marking stores the opinion, authorizes the operational alert, takes it out of
                // statistics and switches InvolveInWarning from "SI" to "NO".
                Assert.Equal(("Inusual", true, false, "NO"), (operational.Opinion, operational.Authorized, operational.InvolveInStatistics, operational.InvolveInWarning));
                // The status row recorded for the remove job is keyed by the alert's id, not by
                // the operation's.
                Assert.Equal("al-805", db.Object.AgentTaskStatuses.IgnoreQueryFilters().Single(s => s.TaskName == RemoveOperationsFromStatistictsJob.TaskName && s.TenantId == 801).Key);
            }
            // The job completes in the background, so the test polls up to 40 times, 500 ms apart
            // (about 20 s), for the event keyed by the operation id.
            for (var i = 0; i < 40 && !events.Any(e => e.Key == "op-805"); i++)
                await Task.Delay(500);
            var done = events.Single(e => e.Key == "op-805");
            Assert.Equal((JobTypeId.Sos_RemoveOperationsFromStatistictsJob, "Id", 0), (done.JobTypeId, done.KeyName, done.Index));
            using (var db = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>())
            {
                var alert = db.Object.Alerts.IgnoreQueryFilters().Single(a => a.ViolatedRuleInfo.OperationHierarchy.Operation.Id == "op-805");
                var clob = JObject.Parse(alert.Clob);
                // The rule code and alert type are kept. The Clob's SeFileCode now comes from the
                // operational alert, its result id 9 is kept, and Opinion and InvolveInStatistics
                // false are added.
                Assert.Equal(("R-9", "T-1", "SE-1", 9L, "Inusual", false), (alert.ViolatedRuleInfo.RuleCode, alert.ViolatedRuleInfo.AlertType,
                    (string)clob["SeFileCode"], (long)clob["SeInformationResultId"], (string)clob["Opinion"], (bool)clob["InvolveInStatistics"]));
            }
        }

        [Fact]
        public async Task Remove_job_stops_on_its_cancel_token_and_refuses_a_missing_operation()
        {
            // A cancel token for op-806 exists before the job runs, so the first run stops at its
            // first element.
            _host.Seed(new CancelToken { TenantId = 801, Type = CancelTokenType.OnRemoveFromStatisticst, Key = "op-806" });
            var log = new ListLogger();
            var job = _host.Resolve<RemoveOperationsFromStatistictsJob>();
            job.Logger = log;

            // The first run names op-806 and logs only the abort warning. The second run passes no
            // operation ids and logs only the Fatal refusal.
            await job.ExecuteAsync(new JobArgs(JobTypeId.Sos_RemoveOperationsFromStatistictsJob) { InvokedByUserId = 1 }
                .SetParameter(RemoveOperationsFromStatistictsJob.OriginOperationIdsArgName, "op-806"));
            await job.ExecuteAsync(new JobArgs(JobTypeId.Sos_RemoveOperationsFromStatistictsJob) { InvokedByUserId = 1 });

            Assert.Equal(new[] { "Warn Se ha abortado la ejecución del Job en el elemento 1.",
                "Fatal No se pueden quitar la operaciones de las estadísticas porque el Id de operacion no existe." }, log.Select(l => l.Text));
        }

        [Fact]
        public async Task An_operation_set_knows_its_alerts_and_accumulators_and_only_its_SE_is_taken_out()
        {
            // The accumulator starts at 5 items and "100.5", stored as a string. The
            // sub-accumulator records 1 item and 40.25 for op-807 under the same SE type.
            _host.Seed(new SosAcumulator { Id = "acc-807", TenantId = 807, ItemCount = 5, Amount = "100.5" },
                new SosSubAcumulator { TenantId = 807, OperationId = "op-807", AcumulatorId = "acc-807", SeType = SosSeType.SosOperationalAlertCreated, ItemCount = 1, Amount = 40.25m },
                new Alert { Id = "al-807", TenantId = 807, ViolatedRuleInfo = new ViolatedRuleInfo { OperationHierarchy = new OperationHierarchy { Operation = new AlertOperation { Id = "op-807" } } } });
            var set = new List<OperationInfo>();
            // Both service calls share this unit of work, so the subtraction is committed only by
            // CompleteAsync.
            using (var uow = _host.Resolve<IUnitOfWorkManager>().Begin())
            {
                // Called with null as the second argument and the operation id, this returns true
                // and appends op-807's entry to set.
                Assert.True(_host.Resolve<PspOperationsService>().GetDeleteableOperationSet(807, null, "op-807", set));
                _host.Resolve<IAcumulatorService>().SubstractFromSeAcumulators(807, SosSeType.SosOperationalAlertCreated, set);
                await uow.CompleteAsync();
            }

            // The entry is marked InAlerts because of al-807, and carries the single
            // sub-accumulator.
            Assert.Equal((true, 1), (set.Single().InAlerts, set.Single().Acumulators.Count));
            using var db = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>();
            // AsNoTracking reads the values as stored, not a tracked copy.
            var acumulator = db.Object.Sos_Acumuladores.IgnoreQueryFilters().AsNoTracking().Single(a => a.Id == "acc-807");
            // The subtraction gives 5 − 1 = 4 items and 100.5 − 40.25 = 60.25, written back as the
            // string "60.25".
            Assert.Equal((4L, "60.25"), (acumulator.ItemCount, acumulator.Amount));
        }

        /// <summary>
        /// The filter, null included, goes into the job arguments under FilterArgName. The captured
        /// log is returned for the caller to assert on.
        /// </summary>
        private async Task<ListLogger> RunDeleteJob(SosOperationFilter filter)
        {
            var log = new ListLogger();
            var job = _host.Resolve<OperationsDeleteJob>();
            job.Logger = log;
            await job.ExecuteAsync(new JobArgs(JobTypeId.Sos_OperationsDeleteJob) { InvokedByUserId = 1 }.SetParameter(OperationsDeleteJob.FilterArgName, filter));
            return log;
        }

        /// <summary>
        /// The base class is built with LoggerLevel.Warn, so only Warn, Error and Fatal reach Log.
        /// Each call is kept as "Level message" together with its exception, for example "Fatal No
        /// se pueden…".
        /// </summary>
        private class ListLogger : LevelFilteredLogger, IEnumerable<(string Text, Exception Error)>
        {
            private readonly List<(string, Exception)> _lines = new List<(string, Exception)>();

            public ListLogger() : base(LoggerLevel.Warn)
            {
            }

            protected override void Log(LoggerLevel level, string name, string message, Exception exception) => _lines.Add(($"{level} {message}", exception));

            /// <summary>
            /// Child loggers are this same instance, so anything logged through a child lands in
            /// the same list.
            /// </summary>
            public override ILogger CreateChildLogger(string name) => this;

            public IEnumerator<(string Text, Exception Error)> GetEnumerator() => _lines.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
