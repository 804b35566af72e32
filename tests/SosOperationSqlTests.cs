/*
 * Checks the SQL text and parameters that the operations services build for SQL Server; statements
 * are only built and read, never executed. Probe exposes OperationsServiceBase's
 * BuildFilterCondition. The page, count and delete statements are assembled with the query
 * builders. Each test compares the exact statement text. AssertBoundWithTheCodes then confirms
 * that every @name in that text is on the command, and that the alert codes travel as one
 * structured parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// The statements the operations services build for SQL Server, with their parameters.
    /// </summary>
    public class SosOperationSqlTests
    {
        /// <summary>
        /// The SqlServerApi wraps a connection that is never opened; it serves only to build text
        /// and parameters. xUnit creates a new instance for every test, so every test starts with
        /// fresh builder state.
        /// </summary>
        private readonly SqlServerApi Dbapi = new SqlServerApi(new SqlConnection());
        private static readonly string[] Codes = { "A1", "A2" };

        [Fact]
        public void The_filter_condition_takes_its_values_as_parameters_and_is_empty_without_criteria()
        {
            var command = new SqlCommand();
            var filter = new SosOperationFilter
            {
                OperationDate = new DateRangeFilter { Start = new DateTime(2024, 1, 1), End = new DateTime(2024, 6, 30) },
                De = "5", DeType = "F", ForSubType = "", AlertCode = Codes, KeepDaysBeforeDelete = 30
            };

            // With no date, person or alert criterion, the condition is empty, even though
            // KeepDaysBeforeDelete is set and the surveillance flag is false.
            Assert.Equal("", Probe.Build(new SosOperationFilter { KeepDaysBeforeDelete = 30, AlertCode = new string[0] }, command));
            var condition = Probe.Build(filter, command);
            // An empty ForSubType adds no clause. The alert codes become an EXISTS over
            // @PeAlertCode, the false surveillance flag becomes a literal "= 0", and the kept days
            // use the named @KeepDaysBeforeDelete. Spacing is part of the match, including the
            // double space after the EXISTS group.
            Assert.Equal("Sos_Operation.TransDate BETWEEN @p0 AND @p1 AND Sos_Operation.OriginPersonId = @p2 AND Sos_Operation.OriginPersonTypeId = @p3"
                + " AND (EXISTS (SELECT t.Id FROM Sos_Alert t WHERE t.RefersToOperationId = Sos_Operation.Id AND t.TipoAlertaVigentesCompleto IN (SELECT o.Column1 FROM @PeAlertCode o))) "
                + " AND Sos_Operation.IncludeTransactionInSurveilance = 0 AND Sos_Operation.RecordedDate < DATEADD(day, -@KeepDaysBeforeDelete, GETDATE())",
                condition);
            AssertBoundWithTheCodes(condition, command);
            // The scalar values are bound in clause order, and the kept days are bound as a long
            // (30L).
            Assert.Equal(new object[] { new DateTime(2024, 1, 1), new DateTime(2024, 6, 30), "5", "F", 30L },
                command.Parameters.Cast<SqlParameter>().Where(p => p.SqlDbType != SqlDbType.Structured).Select(p => p.Value));
        }

        [Fact]
        public void Person_criteria_keep_the_matching_operations_and_the_kept_days_count_back_from_today()
        {
            var command = new SqlCommand();

            // With IncludeTransactionInSurveilance true, no surveillance clause appears. All
            // person criteria here are beneficiary or origin subtype ones.
            var condition = Probe.Build(new SosOperationFilter { DeSubType = "S", For = "290001", ForType = "J", ForSubType = "P", IncludeTransactionInSurveilance = true, KeepDaysBeforeDelete = 10 }, command);

            Assert.Equal("Sos_Operation.OriginPersonSubtypeId = @p0 AND Sos_Operation.BeneficiaryPersonId = @p1 AND Sos_Operation.BeneficiaryPersonTypeId = @p2"
                + " AND Sos_Operation.BeneficiaryPersonSubtypeId = @p3 AND Sos_Operation.RecordedDate < DATEADD(day, -@KeepDaysBeforeDelete, GETDATE())", condition);
            // There are no alert codes, so no structured parameter exists, and the five scalar
            // values are the whole list.
            Assert.Equal(new object[] { "S", "290001", "J", "P", 10L }, command.Parameters.Cast<SqlParameter>().Select(p => p.Value));
        }

        [Fact]
        public void The_preview_page_and_its_count_are_built_with_their_own_parameters()
        {
            var dml = Dbapi.DataSetManipulationLanguageBuilder;
            // The condition is written into Dbapi.CurrentCommand, so its @p0 and @PeAlertCode sit
            // on the same command as the page's own paging parameters.
            dml.Select.Columns($"{sos_Operation.Ref}.[{sos_Operation.Id}]").From.Table(sos_Operation.Ref)
                .Where.If(true, c => c.Condition(Probe.Build(new SosOperationFilter { For = "7", AlertCode = Codes }, Dbapi.CurrentCommand)));
            dml.Select["Select"].OrderBy.Item(SortDirections.DESC, sos_Operation.Ref, sos_Operation.Amount);
            // Paging adds @OffsetRows and @FetchRows. Together with @p0 and @PeAlertCode they make
            // the four parameters checked below.
            dml.Select["Select"].OffsetRows(20, 10);
            var countCommand = new SqlCommand();
            // The count conditions use a command of their own. AppendIfTrue returns null for a
            // missing value, as with OriginPersonId, and the alert-code call's result is wrapped
            // into an EXISTS only when it is a string.
            var count = new FilterConditionBuilder(sos_Operation.Ref, countCommand);
            var conditions = new List<string>
            {
                count.AppendIfTrue(sos_Operation.TransDate, new DateRangeFilter { Start = new DateTime(2024, 1, 1) }),
                count.AppendIfTrue(sos_Operation.OriginPersonId, null),
                count.AppendIfTrue(Dbapi.SqlSetParamName(DbObjectPrefix.Pe, "AlertCode", null, "."), Codes) is string c8
                    ? $"EXISTS (SELECT s.Column1 FROM @{c8} s WHERE s.Column1 IN (SELECT o.{sos_Alert.TipoAlertaVigentesCompleto} FROM {sos_Alert.Ref} o WHERE o.{sos_Alert.RefersToOperationId} = {sos_Operation.Ref}.{sos_Operation.Id}))" : null,
                count.AppendIfTrue(sos_Operation.IncludeTransactionInSurveilance, 0, typeof(int))
            };

            var page = dml[nameof(sos_Operation.Select)].Statement;
            Assert.Equal("SELECT Sos_Operation.[Id] FROM Sos_Operation WHERE Sos_Operation.BeneficiaryPersonId = @p0"
                + " AND (EXISTS (SELECT t.Id FROM Sos_Alert t WHERE t.RefersToOperationId = Sos_Operation.Id AND t.TipoAlertaVigentesCompleto IN (SELECT o.Column1 FROM @PeAlertCode o))) "
                + " AND Sos_Operation.IncludeTransactionInSurveilance = 0 ORDER BY Sos_Operation.Amount DESC OFFSET @OffsetRows ROWS FETCH NEXT @FetchRows ROWS ONLY", page);
            Assert.Equal((page, 4), (Dbapi.CurrentCommand.CommandText, Dbapi.CurrentCommand.Parameters.Count));
            AssertBoundWithTheCodes(page, Dbapi.CurrentCommand);
            // The null entries are dropped, and the remaining conditions are joined with AND after
            // WHERE.
            var total = Dbapi.QueryBuilders(DbObjectPrefix.Pe).Count.Query(sos_Operation.Ref, conditions.Where(c => c != null));
            Assert.Equal("SELECT COUNT(*) FROM Sos_Operation WHERE Sos_Operation.TransDate >= @p0"
                + " AND EXISTS (SELECT s.Column1 FROM @PeAlertCode s WHERE s.Column1 IN (SELECT o.TipoAlertaVigentesCompleto FROM Sos_Alert o WHERE o.RefersToOperationId = Sos_Operation.Id)) AND Sos_Operation.IncludeTransactionInSurveilance = @p2", total);
            AssertBoundWithTheCodes(total, countCommand);
        }

        [Fact]
        public void An_operations_rows_are_deleted_by_its_id_parameter()
        {
            var dml = Dbapi.DataSetManipulationLanguageBuilder;
            // The invariant parameter has the fixed name @OpOperationId rather than a numbered
            // @pN, so the delete text stays the same for every operation.
            var operationId = Dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true);
            dml.Delete.From.Table(sos_Alert.Ref).Where.Condition($"{sos_Alert.Ref}.{sos_Alert.RefersToOperationId} = {operationId}");

            Assert.Equal("DELETE FROM Sos_Alert WHERE Sos_Alert.RefersToOperationId = @OpOperationId", dml[nameof(sos_Alert.Delete)].Statement);
            // VariableParameter pairs that name with the value for one operation.
            Assert.Equal(("@OpOperationId", "op-1"), (Dbapi.VariableParameter(operationId, "op-1").ParameterName, Dbapi.VariableParameter(operationId, "op-1").Value));
        }

        /// <summary>
        /// Every parameter the text names is on the command, the alert codes as the rows of the set parameter.
        /// </summary>
        private static void AssertBoundWithTheCodes(string sql, SqlCommand command)
        {
            // ToDictionary keys the parameters by name and throws on duplicates, so a parameter
            // added twice fails here.
            var parameters = command.Parameters.Cast<SqlParameter>().ToDictionary(p => p.ParameterName);
            Assert.All(Regex.Matches(sql, @"@\w+").Select(m => m.Value), name => Assert.Contains(name, parameters.Keys));
            var codes = parameters["@PeAlertCode"];
            Assert.Equal((SqlDbType.Structured, FilterConditionBuilder.SetTypeName), (codes.SqlDbType, codes.TypeName));
            // Each code is a row of the table value, in the given order, under the column Column1.
            Assert.Equal(Codes, ((DataTable)codes.Value).Rows.Cast<DataRow>().Select(r => r["Column1"]));
        }

        /// <summary>
        /// Business is required by the base class, and Build forwards to the protected
        /// BuildFilterCondition against the sos_Operation table reference.
        /// </summary>
        private class Probe : OperationsServiceBase
        {
            public override SosBusinesses Business => SosBusinesses.Cambio;

            public static string Build(SosOperationFilter filter, SqlCommand command) => BuildFilterCondition(filter, command, sos_Operation.Ref);
        }
    }
}
