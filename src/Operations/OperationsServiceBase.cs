/*
 * Base class for the per-business operation services, working on the tenant's operation table in
 * SQL Server through SqlServerApi. BuildFilterCondition turns a SosOperationFilter into a
 * parameterized WHERE clause. Both EnumerateOperationIdsForDelete, which yields the ids to delete,
 * and GetOperationsAsync, which returns a sorted page and a total, use it. Deletion is two steps
 * on the caller's dbapi: GetDeleteableOperationSet gathers each operation's alert flag and
 * accumulator refs, then DeleteOperationSet calls RemoveOperation per entry and subtracts the set
 * from the accumulators between BeginTransaction and Commit. GetFilterOptionsAsync reports the
 * first and last months that have operations. The read methods each open their own connection
 * through GetDbConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Abp.Dependency;
using Abp.MultiTenancy;
using Abp.Domain.Services;

using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;

using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Alerts.Operational;
using Peltafen.Compliance;
using Peltafen.Compliance.Agent;
using Abp.Application.Services.Dto;
using System.Threading.Tasks;

namespace Peltafen.Compliance.SosModule.Operations
{
    public abstract partial class OperationsServiceBase : DomainService, IOperationsService
    {
        /// <summary>
        /// GetDbConnection uses this to find the connection string for a tenant, so it must be set
        /// before any query method runs.
        /// </summary>
        public IDbPerTenantConnectionStringResolver ConnectionStringResolver { get; set; }

        /// <summary>
        /// Both delete steps use this: GetDeleteableOperationSet to read accumulator refs and
        /// DeleteOperationSet to subtract them.
        /// </summary>
        public IAcumulatorService AcumulatorService { get; set; }

        public abstract SosBusinesses Business { get; }

        public virtual void CopyOperationToDeletionTable(SqlServerApi dbapi, string operationId, long userId, DateTime timestamp) { }

        /// <summary>
        /// Parameters are added to command as the clause is built, so the returned text only works
        /// when run on that same command. alias is put in front of every column name.
        /// </summary>
        protected static string BuildFilterCondition(SosOperationFilter filter, IDbCommand command, string alias)
        {

            var filterConditionBuilder = new FilterConditionBuilder(alias, command);

            // The date range uses AlwaysAppend, so it goes in whenever OperationDate is set.
            if (filter.OperationDate != null)
                filterConditionBuilder.AlwaysAppend(FilterConditionBuilder.DateRange($"{alias}.{sos_Operation.TransDate}", filter.OperationDate.Start, filter.OperationDate.End));
            // Person and type criteria use Equal, which keeps only the operations that match
            // these values.
            if (filter.De != null)
                filterConditionBuilder.AppendIfTrue("AND", DevelopmentHelper.ConvertTo<long>(filter.De), FilterConditionBuilder.Equal($"{alias}.{sos_Operation.OriginPersonId}", filter.De));
            if (filter.DeType != null)
                filterConditionBuilder.AppendIfTrue("AND", filter.DeType, FilterConditionBuilder.Equal($"{alias}.{sos_Operation.OriginPersonTypeId}", filter.DeType));
            if (filter.DeSubType != null)
                filterConditionBuilder.AppendIfTrue("AND", filter.DeSubType, FilterConditionBuilder.Equal($"{alias}.{sos_Operation.OriginPersonSubtypeId}", filter.DeSubType));
            if (filter.For != null)
                filterConditionBuilder.AppendIfTrue("AND", DevelopmentHelper.ConvertTo<long>(filter.For), FilterConditionBuilder.Equal($"{alias}.{sos_Operation.BeneficiaryPersonId}", filter.For));
            if (filter.ForType != null)
                filterConditionBuilder.AppendIfTrue("AND", filter.ForType, FilterConditionBuilder.Equal($"{alias}.{sos_Operation.BeneficiaryPersonTypeId}", filter.ForType));
            if (filter.ForSubType != null)
                filterConditionBuilder.AppendIfTrue("AND", filter.ForSubType, FilterConditionBuilder.Equal($"{alias}.{sos_Operation.BeneficiaryPersonSubtypeId}", filter.ForSubType));
            // This keeps an operation only when one of its alerts has a TipoAlertaVigentesCompleto
            // value in the AlertCode set parameter. AlertCode.Length is passed as the condition
            // argument.
            if (filter.AlertCode != null)
                filterConditionBuilder.AppendIfTrue("AND", filter.AlertCode.Length, $"(EXISTS (SELECT t.{sos_Alert.Id} FROM {sos_Alert.Ref} t WHERE t.{sos_Alert.RefersToOperationId} = {alias}.{sos_Operation.Id} AND t.{sos_Alert.TipoAlertaVigentesCompleto} IN (SELECT o.Column1 FROM {DbApi.SqlSetParamName(DbObjectPrefix.Pe, "AlertCode", null, ".", true)} o))) ");
            // Binds AlertCode to the set parameter that the EXISTS clause above reads from. Both
            // SqlSetParamName calls use the same prefix and key and differ only in their last
            // argument.
            filterConditionBuilder.AppendIfTrue(DbApi.SqlSetParamName(DbObjectPrefix.Pe, "AlertCode", null, ".", false), filter.AlertCode);

            // When nothing was added by the criteria above, an empty string is returned and the
            // surveillance and retention checks below are not added.
            if (filterConditionBuilder.IsEmpty)
                return "";

            // Unless the filter asks to include them, only rows whose
            // IncludeTransactionInSurveilance flag is 0 match.
            if (filter.IncludeTransactionInSurveilance == false)
                filterConditionBuilder.AppendAlways("AND", $"{alias}.{sos_Operation.IncludeTransactionInSurveilance} = 0");

            // With KeepDaysBeforeDelete = 30, only rows recorded more than 30 days before the
            // server's GETDATE() match. The day count is bound as a parameter built from its
            // string form. Zero or a negative value adds no check.
            if (filter.KeepDaysBeforeDelete > 0)
                filterConditionBuilder.AppendAlways("AND", $"{alias}.{sos_Operation.RecordedDate} < DATEADD(day, -{command.AddLongParameter(nameof(filter.KeepDaysBeforeDelete), filter.KeepDaysBeforeDelete.ToString()).ParameterName}, GETDATE())");

            return filterConditionBuilder.BuildCondition();
        }

        /// <summary>
        /// Runs on the caller's dbapi. With three entries, RemoveOperation runs three times,
        /// followed by one subtraction call for the whole set before Commit.
        /// </summary>
        public virtual void DeleteOperationSet(int tenantId, long userId, SqlServerApi dbapi, List<OperationInfo> operationSet)
        {
            // Se eliminan los registros en Sos_OperationAttribute
            // Se eliminan los registros en Sos_Alert
            // Se eliminan los registros en Sos_OperationalAlert
            // Se eliminan los registros en Sos_Acumulator
            // Se eliminan los registros en Sos_SubAcumulator

            dbapi.BeginTransaction();
            foreach (var operationInfo in operationSet)
                this.RemoveOperation(dbapi, operationInfo.Id);

            // e-SOS 3.3
            //  1) ELIMINAR SE DE ALERTAS PARA ESTA OPERACIÓN
            //  2) SUMAR MONTO OPERACION AL TOTAL DE LA SE
            this.AcumulatorService.SubstractFromSeAcumulators(tenantId, SosSeType.SosOperationalAlertCreated, operationSet);
            dbapi.Commit();
        }

        /// <summary>
        /// Deletes the rows that reference the operation id from five tables, one statement each,
        /// all bound to the same invariant parameter name. The sos_Operation row itself is not
        /// deleted here.
        /// </summary>
        protected void RemoveOperation(SqlServerApi dbapi, string operationId)
        {
            // Se eliminan los registros en Sos_OperationAttribute
            {
                var dmlOperation = dbapi.DataSetManipulationLanguageBuilder;
                dmlOperation.Delete
                    .From.Table(sos_OperationAttribute.Ref)
                    .Where.Condition($"{sos_OperationAttribute.Ref}.{sos_OperationAttribute.OperationId} = {dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true)}")
                    ;
                dbapi.ExecuteNonQuery(dmlOperation[nameof(sos_OperationAttribute.Delete)].Statement, dbapi.VariableParameter(dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true), operationId));
            }

            // Se eliminan los registros en sos_Alert
            {
                var dmlOperation = dbapi.DataSetManipulationLanguageBuilder;
                dmlOperation.Delete
                    .From.Table(sos_Alert.Ref)
                    .Where.Condition($"{sos_Alert.Ref}.{sos_Alert.RefersToOperationId} = {dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true)}")
                    ;
                dbapi.ExecuteNonQuery(dmlOperation[nameof(sos_Alert.Delete)].Statement, dbapi.VariableParameter(dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true), operationId));
            }

            // Los acumuladores generados por alertas relacionadas a la operacion se eliminan primero
            // Se eliminan los registros en Sos_OperationalAlert
            {
                var dmlOperation = dbapi.DataSetManipulationLanguageBuilder;
                dmlOperation.Delete
                    .From.Table(sos_OperationalAlert.Ref)
                    .Where.Condition($"{sos_OperationalAlert.Ref}.{sos_OperationalAlert.OperationId} = {dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true)}")
                    ;
                dbapi.ExecuteNonQuery(dmlOperation[nameof(sos_OperationalAlert.Delete)].Statement, dbapi.VariableParameter(dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true), operationId));
            }

            // Se eliminan los registros en Sos_SubAcumulator
            {
                var dmlOperation = dbapi.DataSetManipulationLanguageBuilder;
                dmlOperation.Delete
                    .From.Table(sos_SubAcumulator.Ref)
                    .Where.Condition($"{sos_SubAcumulator.Ref}.{sos_SubAcumulator.OperationId} = {dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true)}")
                    ;
                dbapi.ExecuteNonQuery(dmlOperation[nameof(sos_SubAcumulator.Delete)].Statement, dbapi.VariableParameter(dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true), operationId));
            }

            // Se eliminan los registros en sos_Acumulator
            {
                var dmlOperation = dbapi.DataSetManipulationLanguageBuilder;
                dmlOperation.Delete
                    .From.Table(sos_Acumulator.Ref)
                    .Where.Condition($"{sos_Acumulator.Ref}.{sos_Acumulator.OperationId} = {dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true)}")
                    ;
                dbapi.ExecuteNonQuery(dmlOperation[nameof(sos_Acumulator.Delete)].Statement, dbapi.VariableParameter(dbapi.BuildInvariantParameter(DbObjectPrefix.Op, "OperationId", true), operationId));
            }
        }

        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts. The connection opens on
        /// the first MoveNext and is disposed when enumeration ends or the enumerator is disposed.
        /// </summary>
        public virtual IEnumerable<string> EnumerateOperationIdsForDelete(int tenantId, SosOperationFilter filter)
        {
            using SqlServerApi dbapi = new SqlServerApi(this.GetDbConnection(tenantId));

            DataSetManipulationLanguageBuilder dmlOperation = dbapi.DataSetManipulationLanguageBuilder;
            dmlOperation.Select
                .Columns($"{sos_Operation.Ref}.[{sos_Operation.Id}]")
                .From.Table(sos_Operation.Ref)
                .Where.If(BuildFilterCondition(filter, dbapi.CurrentCommand, sos_Operation.Ref) is var filterCondition, c => c.Condition(filterCondition))
            ;
            using (var reader = dbapi.ExecuteReader(dmlOperation[nameof(sos_Operation.Select)].Statement))
            {
                while (reader.Read())
                {
                    // GetString(0) requires the Id column to come back as a string type.
                    yield return reader.GetString(0);
                }
            }
            // AcceptChanges runs only after every row has been read and the reader is closed. A
            // consumer that stops early skips it.
            dbapi.AcceptChanges();
        }

        /// <summary>
        /// Returns an already opened connection that the caller owns; the read methods wrap it in
        /// SqlServerApi inside using.
        /// </summary>
        protected SqlConnection GetDbConnection(int tenantId)
        {
            string connectionString = ConnectionStringResolver.GetNameOrConnectionString(new DbPerTenantConnectionStringResolveArgs(tenantId));

            SqlConnection cn = new SqlConnection(connectionString);
            cn.Open();
            return cn;
        }

        /// <summary>
        /// The base version adds exactly one entry for the given id and always returns true.
        /// Overrides can return false to refuse, and the delete job then stops.
        /// </summary>
        public virtual bool GetDeleteableOperationSet(int tenantId, SqlServerApi dbapi, string operationId, List<OperationInfo> operationSet)
        {
            var alertRepository = CreateRepositoryService<Alert>(tenantId);

            var operationInfo = new OperationInfo
            {
                Id = operationId,
                InAlerts = alertRepository.Collection.Any(c => c.ViolatedRuleInfo.OperationHierarchy.Operation.Id == operationId)
            };
            operationSet.Add(operationInfo);

            // Se determina si la operación grabó contadores de acumulado
            operationInfo.Acumulators = this.AcumulatorService.GetAcumulatorsRefByOperationId(dbapi, operationInfo.Id);

            return true;
        }

        /// <summary>
        /// Reads the earliest and latest CreationTime and moves each back to the 1st of its month
        /// while keeping the time of day. For example, 2023-03-17 10:45 becomes 2023-03-01 10:45.
        /// </summary>
        public virtual async Task<SosOperationFilterOptions> GetFilterOptionsAsync(int tenantId)
        {
            using SqlServerApi dbapi = new SqlServerApi(this.GetDbConnection(tenantId));

            DataSetManipulationLanguageBuilder dmlOperation = dbapi.DataSetManipulationLanguageBuilder;
            dmlOperation.Select
                .Columns(
                    $"min({sos_Operation.Ref}.[{sos_Operation.CreationTime}]) AS FirstMonth",
                    $"max({sos_Operation.Ref}.[{sos_Operation.CreationTime}]) AS LastMonth"
                )
                .From.Table(sos_Operation.Ref)
                ;
            var result = new SosOperationFilterOptions();
            using (var reader = await dbapi.ExecuteReaderAsync(dmlOperation[nameof(sos_Operation.Select)].Statement))
            {
                // On an empty table MIN and MAX are NULL, so the default options object with unset
                // months is returned.
                if (await reader.ReadAsync() && !reader.IsDBNull(0) && !reader.IsDBNull(1))
                {
                    var firstMonth = reader.GetFieldValue<DateTime>(0);
                    firstMonth = firstMonth.AddDays(-firstMonth.Day + 1);
                    var lastMonth = reader.GetFieldValue<DateTime>(1);
                    lastMonth = lastMonth.AddDays(-lastMonth.Day + 1);
                    return new SosOperationFilterOptions
                    {
                        FirstMonth = firstMonth,
                        LastMonth = lastMonth
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// Returns one page of the filtered operations, sorted and offset, and a TotalCount from a
        /// separate COUNT query. The count's conditions cover the date, the six person and type
        /// fields, the alert codes and the surveillance flag.
        /// </summary>
        public virtual async Task<PagedResultDto<SosOperationListView>> GetOperationsAsync(int tenantId, SosOperationFilter filter)
        {
            using SqlServerApi dbapi = new SqlServerApi(this.GetDbConnection(tenantId));

            DataSetManipulationLanguageBuilder dmlOperation = dbapi.DataSetManipulationLanguageBuilder;
            dmlOperation.Select
                .Columns(
                    $"{sos_Operation.Ref}.{sos_Operation.Id} AS OperationId",
                    $"{sos_Operation.Ref}.{sos_Operation.LclOperationNro} AS OperationNro",
                    $"{sos_Operation.Ref}.{sos_Operation.TransDate} AS Date",
                    $"{sos_Operation.Ref}.{sos_Operation.Amount} AS Amount",
                    $"{sos_Operation.Ref}.{sos_Operation.OriginPersonId} AS DePersonId",
                    $"{sos_Operation.Ref}.{sos_Operation.OriginPersonTypeId} AS DeTypeId",
                    $"{sos_Operation.Ref}.{sos_Operation.OriginPersonSubtypeId} AS DeSubtypeId",
                    $"{sos_Operation.Ref}.{sos_Operation.BeneficiaryPersonId} AS ForPersonId",
                    $"{sos_Operation.Ref}.{sos_Operation.BeneficiaryPersonTypeId} AS ForTypeId",
                    $"{sos_Operation.Ref}.{sos_Operation.BeneficiaryPersonSubtypeId} AS ForSubtypeId",
                    $"{sos_Operation.Ref}.{sos_Operation.IncludeTransactionInSurveilance} AS IncludeTransactionInSurveilance",
                    $"{sos_Operation.Ref}.{sos_Operation.RecordedDate} AS RecordedDate",
                    $"(SELECT TOP 1 o.{sos_Alert.Id} FROM {sos_Alert.Ref} o WHERE o.{sos_Alert.RefersToOperationId} = {sos_Operation.Ref}.{sos_Operation.Id}) AS AlertId"
                )
                .From.Table(sos_Operation.Ref)
                .Where.If(BuildFilterCondition(filter, dbapi.CurrentCommand, sos_Operation.Ref) is var filterCondition, c => c.Condition(filterCondition))
            ;
            (string SortColumnName, SortDirections SortDirection) sortResult = (filter.Sorting.Left, SortDirections.ASC);
            {
                // The "desc" match is case-sensitive; any other value sorts ascending. Left maps
                // Date, OperationNro and Amount to columns, and any other name falls back to
                // TransDate. ("Amount", "desc") orders by Amount descending.
                if (filter.Sorting.Right == "desc")
                    sortResult.SortDirection = SortDirections.DESC;
                switch (sortResult.SortColumnName)
                {
                    case "Date": sortResult.SortColumnName = sos_Operation.TransDate; break;
                    case "OperationNro": sortResult.SortColumnName = sos_Operation.LclOperationNro; break;
                    case "Amount": sortResult.SortColumnName = sos_Operation.Amount; break;
                    default: sortResult.SortColumnName = sos_Operation.TransDate; break;
                }
                dmlOperation.Select[sos_Operation.Select].OrderBy
                    .Item(sortResult.SortDirection, sos_Operation.Ref, sortResult.SortColumnName)
                    ;
            }
            // With SkipCount 20 and MaxResultCount 10, rows 21 to 30 of the sorted result are
            // returned.
            dmlOperation.Select[sos_Operation.Select].OffsetRows(filter.SkipCount, filter.MaxResultCount);

            var page = new List<SosOperationListView>();
            dbapi.CurrentCommand.Prepare();
            using (var reader = await dbapi.ExecuteReaderAsync(dmlOperation[nameof(sos_Operation.Select)].Statement))
            {
                while (await reader.ReadAsync())
                {
                    // index walks the columns in the SELECT order above, so adding or moving a
                    // column there needs the same change here. The Int64 columns are turned into
                    // strings, and a NULL AlertId becomes "".
                    int index = 0;
                    page.Add(new SosOperationListView
                    {
                        Id = reader.GetFieldValue<string>(index++),
                        OperationNro = reader.GetInt64(index++).ToString(),
                        Date = reader.GetFieldValue<DateTime>(index++),
                        Amount = reader.GetDecimal(index++),
                        De = reader.GetInt64(index++).ToString(),
                        DeType = reader.GetFieldValue<string>(index++),
                        DeSubType = reader.GetFieldValue<string>(index++),
                        For = reader.GetInt64(index++).ToString(),
                        ForType = reader.GetFieldValue<string>(index++),
                        ForSubType = reader.GetFieldValue<string>(index++),
                        IncludeTransactionInSurveilance = reader.GetFieldValue<bool>(index++),
                        RecordedDate = reader.GetFieldValue<DateTime>(index++),
                        AlertId = reader.IsDBNull(index) ? "" : reader.GetString(index)
                    });
                    index++;
                }
            }
            // The count builder works on the same CurrentCommand, so its parameters join the ones
            // already added for the page query.
            FilterConditionBuilder fcBuilder = new FilterConditionBuilder(
                sos_Operation.Ref,
                dbapi.CurrentCommand
            );
            List<string> countConditions = new List<string>();
            if (fcBuilder.AppendIfTrue(sos_Operation.TransDate, filter.OperationDate) is string c1)
                countConditions.Add(c1);
            if (filter.De != null && fcBuilder.AppendIfTrue(sos_Operation.OriginPersonId, filter.De) is string c2)
                countConditions.Add(c2);
            if (filter.DeType != null && fcBuilder.AppendIfTrue(sos_Operation.OriginPersonTypeId, filter.DeType) is string c3)
                countConditions.Add(c3);
            if (filter.DeSubType != null && fcBuilder.AppendIfTrue(sos_Operation.OriginPersonSubtypeId, filter.DeSubType) is string c4)
                countConditions.Add(c4);
            if (filter.For != null && fcBuilder.AppendIfTrue(sos_Operation.BeneficiaryPersonId, filter.For) is string c5)
                countConditions.Add(c5);
            if (filter.ForType != null && fcBuilder.AppendIfTrue(sos_Operation.BeneficiaryPersonTypeId, filter.ForType) is string c6)
                countConditions.Add(c6);
            if (filter.ForSubType != null && fcBuilder.AppendIfTrue(sos_Operation.BeneficiaryPersonSubtypeId, filter.ForSubType) is string c7)
                countConditions.Add(c7);
            // The string returned for the AlertCode set is used after @ as the table the EXISTS
            // clause selects from.
            if (filter.AlertCode != null && fcBuilder.AppendIfTrue(dbapi.SqlSetParamName(DbObjectPrefix.Pe, "AlertCode", null, "."), filter.AlertCode) is string c8)
                countConditions.Add($"EXISTS (SELECT s.Column1 FROM @{c8} s WHERE s.Column1 IN (SELECT o.{sos_Alert.TipoAlertaVigentesCompleto} FROM {sos_Alert.Ref} o WHERE o.{sos_Alert.RefersToOperationId} = {sos_Operation.Ref}.{sos_Operation.Id}))");
            if (filter.IncludeTransactionInSurveilance == false && fcBuilder.AppendIfTrue(sos_Operation.IncludeTransactionInSurveilance, 0, typeof(int)) is string c9)
                countConditions.Add(c9);
            // TotalCount counts every matching row regardless of SkipCount and MaxResultCount, so
            // the client can page through the results.
            return new PagedResultDto<SosOperationListView>
            {
                Items = page,
                TotalCount = dbapi.ExecuteScalar<int>(dbapi.QueryBuilders(DbObjectPrefix.Pe).Count.Query(sos_Operation.Ref, countConditions))
            };
        }
    }
}
