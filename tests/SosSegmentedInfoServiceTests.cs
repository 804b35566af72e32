/*
 * Tests protected helpers of SosSegmentedInfoServiceBase through a nested subclass that exposes
 * them. The helpers turn rule predicates into where text, compute period date ranges, and build
 * accumulator id terms. Predicate builds the smallest rule graph whose column definition links a
 * variable to definition 1 inside a one-predicate segment. Accumulator configurations and metric
 * computations are seeded first so their ids exist, and generated SQL is compared as exact text.
 */
using System;
using System.Collections.Generic;
using Abp.Configuration;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.SosModule.Parametrization;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    [Collection("Host")]
    public class SosSegmentedInfoServiceTests
    {
        private readonly HostFixture _host;

        public SosSegmentedInfoServiceTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Exposes the protected helpers. Process always passes 9876 as the second argument, and
        /// that number appears at the end of the generated accumulator call.
        /// </summary>
        private class InfoService : SosSegmentedInfoServiceBase
        {
            public Predicate Process(int tenantId, DatabaseObject operation, RulePredicate rulePredicate, Segment segment) =>
                ProcessAcumulatorRulePredicate(tenantId, 9876, operation, rulePredicate, segment);

            public static (DateTime, DateTime) Range(DateTime today, string periodKind, int offset) => ComputeRangeStartAndEndOfPeriod(today, periodKind, offset);

            /// <summary>
            /// Builds the term against alias "a", with null and 0 for the last two arguments.
            /// </summary>
            public static string Term(SosAcumulatorConfiguration acum, DateTime today, string periodKind) => BuildAcumulatorIdTerm(acum, new DatabaseObject { Alias = "a" }, today, periodKind, null, 0);
        }

        /// <summary>
        /// A rule predicate of definition 1 (control and value given) in a one-predicate segment.
        /// </summary>
        private static (RulePredicate, Segment) Predicate(ControlKind control, long ctcId, string value, long rmcId, string operador)
        {
            // Definition Id 1 matches RpdId 1 below. The column definition's Variable is the same
            // value given to the control.
            var definition = new RulePredicateDefinition { Id = 1, IsActive = true, PredicateControl = new PredicateControl { Control = (int)control, CtcId = ctcId, Value = value } };
            var rule = new Rule { RuleMetricFormula = new RuleMetricFormula { RuleMetric = new RuleMetric { RuleMetricModels = new List<RuleMetricModel> {
                new RuleMetricModel { RuleMetricColumnDefinitions = new List<RuleMetricColumnDefinition> { new RuleMetricColumnDefinition { Variable = value, RulePredicateDefinition = definition } } } } } } };
            // RpeValor "1000" becomes parameter @p0, and the " AND " connector is what joins this
            // predicate to the operation's existing where text.
            var rulePredicate = new RulePredicate { RpdId = 1, RmcId = rmcId, RpeOperador = operador, RpeValor = "1000", RpeConector = " AND ", RpeOffset = 0, Rule = rule };
            return (rulePredicate, new Segment { Predicates = new List<SegmentPredicate> { new SegmentPredicate { RulePredicate = rulePredicate } } });
        }

        [Fact]
        public void An_accumulator_predicate_and_a_column_predicate_become_the_operations_where_text()
        {
            // One monthly accumulator whose calculation and id format contain placeholders, and
            // one yearly alert accumulator that uses double-entry filtering.
            var (acu, alert) = (new SosAcumulatorConfiguration { TenId = 910, AclPeriodo = "MM", AclCalculo = "dbo.accSum({VAR:acum_id}, {VAR:perid}, 'M')", AclIdAcumulableFormato = "{a}.PersonId" },
                new SosAcumulatorConfiguration { TenId = 910, AclPeriodo = "AA", AclCalculo = "x", FncId = AcumuladorFunctions.AceredaCalculoAlerta, AclWhPartidaDoble = true });
            var (sum, max) = (new RuleMetricComputation { Behavior = RuleMetricComputationBehavior.SUM }, new RuleMetricComputation { Behavior = RuleMetricComputationBehavior.MAX });
            // Seeding makes the ids that the predicates refer to.
            _host.Seed(acu, alert, sum, max);
            var service = new InfoService();
            var operation = new DatabaseObject { Alias = "a" };

            // Control 0 with variable Monto yields a plain column comparison, "a.Monto > @p0".
            var (column, columnSegment) = Predicate(0, 0, "Monto", sum.Id, ">");
            service.Process(910, operation, column, columnSegment);
            var (accumulated, segment) = Predicate(ControlKind.Acumulador, acu.Id, null, sum.Id, ">");
            // Appends the accumulator predicate to the same operation after the column predicate,
            // and returns its container.
            var container = service.Process(910, operation, accumulated, segment);

            var where = operation.WhereClause.ToString();
            // The where text is checked in three pieces: the column comparison first, the
            // accumulator value call in the middle, and the id term built from the configured
            // format at the end.
            Assert.StartsWith("a.Monto > @p0  AND (CAST(AcumuladorValor AS decimal(38, 6)) >=>= CAST(EvaluableValor AS decimal(38, 6))) dbo.accValue(ISNULL(/*sos.alerts*/@Lista,'-')", where);
            Assert.Contains($"@Medio2 ,'-'), 1, 0.0, FechaAcumulable, acumuladorIdColumn, 0, 'dbo.accSum(CONCAT(''acc'',\n    CONVERT(varchar(12), {acu.Id}),\n    ''.'', a.PersonId, ''.'', ", where);
            Assert.EndsWith("112), ''.MM''), 9876, ''M'')')", where);
            Assert.Equal(("1000", " AND ("), (operation.WhereClause.Parameters["@p0"], container.Clause));

            // A MAX computation on the alert accumulator, processed into a fresh object with alias
            // t, produces an acuTrace call instead.
            var (traced, traceSegment) = Predicate(ControlKind.Acumulador, alert.Id, null, max.Id, "<");
            var trace = new DatabaseObject { Alias = "t" };
            service.Process(910, trace, traced, traceSegment);
            Assert.Equal("IdAcumulable  AND (CAST(AcumuladorValor AS decimal(38, 6)) >=MAX=<= CAST(EvaluableValor AS decimal(38, 6))) dbo.acuTrace("
                + "ISNULL(/*sos.alerts*/@Lista,'-')+ISNULL(/*sos.alerts*/@Medio,'-')+ISNULL(/*sos.alerts*/@Sentido,'-')+ISNULL(/*sos.alerts*/@Caja,'-')+ISNULL(/*sos.alerts*/@Medio2 ,'-'), "
                + "ReportedFields.BatchID, ReportedFields.ReceivedDate, ReportedFields.Value / 100.0, FechaAcumulable, 1, idAcumulableColumn, 1, 'x')", trace.WhereClause.ToString());

            // On alert transactions whose segment filters on BatchID, the accumulable id is the batch's.
            traced.Rule.RuleMetricFormula.RuleMetric.RuleMetricModels[0].RuleMetricColumnDefinitions.Add(new RuleMetricColumnDefinition
            { Variable = "BatchID", RulePredicateDefinition = new RulePredicateDefinition { Id = 2, PredicateControl = new PredicateControl { Control = (int)ControlKind.Rsapjwb } } });
            // Alert transaction metadata with a batch id column, a table, and an unnest template
            // whose placeholders are filled in the expected subquery.
            var alerts = new Data.Query.SuspiciousOperationModule.TransaccionAlertaOperationMetadata { Alias = "t", TraBatchIdColumn = "IdAcumulable", OpdTable = "SOS_TRANSACCION_ALERTA",
                UnnestWithParameterizableValuesSql = "SELECT {VAR:IdAcumulable} FROM {VAR:table} {VAR:alias}" };
            // Setting the transaction DatId marks this object as an alert transaction for the base
            // service.
            alerts.DataObject.DatId = Data.Query.SuspiciousOperationModule.Transaction_dat_id;
            service.Process(910, alerts, traced, traceSegment);
            Assert.StartsWith("(SELECT TOP 1 wb.IdAcumulable FROM (SELECT wb.IdAcumulable FROM SOS_TRANSACCION_ALERTA wb) AS wb ORDER BY 1 DESC) CAST(AcumuladorValor AS decimal(38, 6)) >=MAX=<= CAST(EvaluableValor AS decimal(38, 6)) dbo.acuTrace(",
                alerts.WhereClause.ToString());
        }

        [Fact]
        public void The_accumulator_key_takes_the_filter_criteria_and_a_week_from_its_first_day_to_today()
        {
            // {a} becomes the alias and {Metadata} becomes a column on that alias, as the expected
            // text shows.
            var term = InfoService.Term(new SosAcumulatorConfiguration { Id = 260001, AclFilterCriteria = "{a}.Monto > 0 OR {Metadata} = 1" }, new DateTime(2024, 3, 13), "WW");

            Assert.StartsWith("(CASE WHEN 1 = 1 AND (a.Monto > 0 OR a.Metadata = 1) THEN CONCAT('acc',\n    CONVERT(varchar(12), 260001),", term.Replace("\r", ""));
            // For the Wednesday given, the week start is the preceding Sunday, written as
            // yyyyMMdd.
            Assert.Contains("WHEN 'WW' = 'WW' THEN '20240310'", term);
            Assert.Contains("WHEN 'WW' = 'WW' THEN GETDATE()", term);
            Assert.EndsWith("'.WW') END)", term);
            // Without filter criteria there is no CASE wrapper; the term starts directly with the
            // CONCAT.
            Assert.StartsWith("CONCAT('acc',", InfoService.Term(new SosAcumulatorConfiguration(), new DateTime(2024, 3, 13), "WW"));
        }

        [Fact]
        public void Period_ranges_start_a_day_before_the_period_plus_the_offset_and_the_week_start_follows_the_setting()
        {
            var wednesday = new DateTime(2024, 3, 13);
            // A monthly range runs from the day before the first of the month to the given day.
            Assert.Equal((new DateTime(2024, 2, 29), new DateTime(2024, 3, 13)), InfoService.Range(wednesday, "MM", 0));
            // Offset 2 moves both ends: the start goes two days past the day before the year
            // began, and the end two days past the given day.
            Assert.Equal((new DateTime(2024, 1, 2), new DateTime(2024, 3, 15)), InfoService.Range(wednesday, "AA", 2));
            // An unknown period kind falls back to the yearly start and leaves the end at the
            // given day.
            Assert.Equal((new DateTime(2023, 12, 31), wednesday), InfoService.Range(wednesday, "??", 0));
            // The daily start comes from DateTime.Today, not from the day passed in.
            Assert.Equal((DateTime.Today.AddDays(-1), wednesday), InfoService.Range(wednesday, "DD", 0));
            // With the default setting, the week range starts the Saturday before.
            Assert.Equal((new DateTime(2024, 3, 9), wednesday), InfoService.Range(wednesday, "WW", 0));

            var settings = _host.Resolve<ISettingManager>();
            // Changes the setting on tenant 1; the week start then moves to the Thursday on or
            // before the day before the given date.
            settings.ChangeSettingForTenant(1, SosSettingNames.FinDeSemanaP, "false");
            try
            {
                Assert.Equal((new DateTime(2024, 3, 7), wednesday), InfoService.Range(wednesday, "WW", 0));
                Assert.Equal(new DateTime(2024, 3, 7), InfoService.Range(new DateTime(2024, 3, 11), "WW", 0).Item1);
                Assert.Equal(new DateTime(2024, 3, 14), InfoService.Range(new DateTime(2024, 3, 16), "WW", 0).Item1);
            }
            finally
            {
                // Restores "true" in finally so later tests in the shared host see the default
                // week start.
                settings.ChangeSettingForTenant(1, SosSettingNames.FinDeSemanaP, "true");
            }
        }
    }
}
