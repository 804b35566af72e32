/*
 * Reads and maintains accumulators, which hold a running count and amount per accumulable id and
 * period. An accumulator's key encodes its configuration id, accumulable id and date range.
 * TryParseKey splits the key, and both GetConfigurationForAcumulator and RecomputeAcumulator rely
 * on it. RecomputeAcumulator builds raw SQL from the configuration's table, column names and
 * filter, runs it on the unit of work's DbContext connection and transaction, and writes the count
 * and amount back. SubstractFromSeAcumulators lowers stored accumulators by the amounts of the
 * operations' sub-accumulators. Amounts are always stored as invariant-culture decimal strings.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// The accumulators and their configurations in the platform's database. It works on the
    /// current unit of work's connection, so the dbapi arguments are not used.
    /// </summary>
    public class AcumulatorService : IAcumulatorService, ITransientDependency
    {
        /// <summary>
        /// Alias for the operation table in the generated SQL. The "{a}" placeholders in the
        /// configuration's id format and filter criteria are replaced with it.
        /// </summary>
        private const string OperationAlias = "a";

        private readonly IRepository<SosAcumulator, string> _acumulatorRepository;
        private readonly IRepository<SosAcumulatorConfiguration, long> _configurationRepository;
        private readonly IRepository<SosSubAcumulator, long> _subAcumulatorRepository;
        private readonly IDbContextProvider<ComplianceDbContext> _dbContextProvider;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public AcumulatorService(IRepository<SosAcumulator, string> acumulatorRepository,
            IRepository<SosAcumulatorConfiguration, long> configurationRepository,
            IDbContextProvider<ComplianceDbContext> dbContextProvider,
            IUnitOfWorkManager unitOfWorkManager,
            IRepository<SosSubAcumulator, long> subAcumulatorRepository)
        {
            _subAcumulatorRepository = subAcumulatorRepository;
            _acumulatorRepository = acumulatorRepository;
            _configurationRepository = configurationRepository;
            _dbContextProvider = dbContextProvider;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public SosAcumulator GetAcumulator(int tenantId, SqlServerApi dbapi, string acumulatorId)
        {
            // Needs an active unit of work. The tenant set here applies only inside this scope.
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                // Returns null when no accumulator has the id.
                return _acumulatorRepository.FirstOrDefault(acumulatorId);
            }
        }

        /// <summary>
        /// The tenant's configuration whose id the accumulator key carries; null when the key
        /// names none.
        /// </summary>
        public SosAcumulatorConfiguration GetConfigurationForAcumulator(int tenantId, SqlServerApi dbapi, string acumulatorId)
        {
            // Only the configuration id is needed from the key. A key that does not parse yields
            // null.
            if (!TryParseKey(acumulatorId, out var aclId, out _, out _, out _))
                return null;
            // Matching TenId as well keeps another tenant's configuration with the same id from
            // being returned.
            return _configurationRepository.FirstOrDefault(c => c.Id == aclId && c.TenId == tenantId);
        }

        /// <summary>
        /// Counts the tenant's operations of the configuration's table whose accumulable id is
        /// the key's and whose date falls in the key's period (both days included), that meet the
        /// configuration's filter criteria; stores their count and the sum of their amounts.
        /// </summary>
        public void RecomputeAcumulator(int tenantId, SqlServerApi dbapi, SosAcumulatorConfiguration config, SosAcumulator acumulator)
        {
            // Expects a key that TryParseKey accepts. The period bounds and accumulable id all
            // come from it.
            TryParseKey(acumulator.Id, out _, out var idAcumulable, out var from, out var to);

            var a = OperationAlias;
            // With no format configured, the id term is the alias's IdAcumulable column. A format
            // may be any SQL expression over "{a}".
            var idTerm = (config.AclIdAcumulableFormato ?? "{a}.IdAcumulable").Replace("{a}", a);
            // Table and column names are spliced into the text from the configuration. Only the
            // tenant, id and dates are parameters. Casting the id term to varchar(40) lets numeric
            // or text id columns compare with the key's string id.
            var sql = $"SELECT COUNT(*), SUM({a}.{config.AclColumnaMonto}) FROM {config.AclTabla} {a}" +
                $" WHERE {a}.TenantId = @tenantId AND CAST(({idTerm}) AS varchar(40)) = @idAcumulable" +
                $" AND {a}.{config.AclColumnaFecha} >= @desde AND {a}.{config.AclColumnaFecha} < @hasta";
            // The criteria are ANDed in with parentheses, so an OR inside them cannot widen the
            // whole condition.
            if (config.AclFilterCriteria != null)
                sql += " AND (" + config.AclFilterCriteria.Replace("{a}", a).Replace("{Metadata}", $"{a}.Metadata") + ")";

            // The connection is opened through EF so that the CloseConnection in finally leaves
            // alone a connection EF already had open.
            var database = _dbContextProvider.GetDbContext().Database;
            database.OpenConnection();
            try
            {
                using var command = database.GetDbConnection().CreateCommand();
                // The command joins the unit of work's transaction when there is one. Otherwise it
                // runs with no transaction.
                command.Transaction = database.CurrentTransaction?.GetDbTransaction();
                command.CommandText = sql;
                AddParameter(command, "@tenantId", tenantId);
                AddParameter(command, "@idAcumulable", idAcumulable);
                AddParameter(command, "@desde", from.ToString("yyyy-MM-dd"));
                // The upper bound is the day after the key's end date, compared with <. An end day
                // D therefore gives @hasta D+1, and rows with a time part on day D still count.
                AddParameter(command, "@hasta", to.AddDays(1).ToString("yyyy-MM-dd"));
                using var reader = command.ExecuteReader();
                // An aggregate query without GROUP BY always returns one row. With no matching
                // operations, COUNT is 0 and SUM is NULL, which becomes an amount of 0.
                reader.Read();
                acumulator.ItemCount = Convert.ToInt64(reader.GetValue(0));
                var amount = reader.IsDBNull(1) ? 0m : Convert.ToDecimal(reader.GetValue(1), CultureInfo.InvariantCulture);
                acumulator.Amount = amount.ToString(CultureInfo.InvariantCulture);
            }
            finally
            {
                database.CloseConnection();
            }

            // Marks the entity as modified. Saving happens when the unit of work completes.
            _acumulatorRepository.Update(acumulator);
        }

        /// <summary>
        /// Gives every sub-accumulator recorded for the operation, or an empty collection when
        /// there is none.
        /// </summary>
        public SosAcumulatorRefCollection GetAcumulatorsRefByOperationId(SqlServerApi dbapi, string operationId)
        {
            var refs = new SosAcumulatorRefCollection();
            refs.AddRange(_subAcumulatorRepository.GetAll().Where(s => s.OperationId == operationId));
            return refs;
        }

        public void SubstractFromSeAcumulators(int tenantId, SosSeType seType, List<OperationInfo> operationSet)
        {
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                // Flattens the sub-accumulators of all the given operations and keeps those of
                // seType. Each one is subtracted from its accumulator, and missing accumulators
                // are skipped. Two entries for the same accumulator both subtract. The changes
                // rely on change tracking, with no Update call.
                foreach (var subAcumulator in operationSet.SelectMany(o => o.Acumulators).Where(s => s.SeType == seType))
                {
                    var acumulator = _acumulatorRepository.FirstOrDefault(subAcumulator.AcumulatorId);
                    if (acumulator == null)
                        continue;
                    acumulator.ItemCount -= subAcumulator.ItemCount;
                    // Example: an accumulator at count 5 and "100.50", minus a sub-accumulator of
                    // 2 and 30.25, becomes 3 and "70.25". A stored Amount that is not an invariant
                    // decimal makes decimal.Parse throw.
                    acumulator.Amount = (decimal.Parse(acumulator.Amount, CultureInfo.InvariantCulture) - subAcumulator.Amount).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The parameter is created through the provider-neutral DbCommand, so the provider infers
        /// its type from the value.
        /// </summary>
        private static void AddParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Splits a key 'acc' + configuration id + '.' + accumulable id + '.' + from + '.' + to +
        /// '.' + period kind; the accumulable id may itself hold dots.
        /// </summary>
        private static bool TryParseKey(string key, out long aclId, out string idAcumulable, out DateTime from, out DateTime to)
        {
            // Example: "acc12.X.Y.F.T.M" splits into 6 parts, giving configuration id 12,
            // accumulable id "X.Y", from F and to T. The last part is not checked.
            var parts = key.Split('.');
            aclId = 0;
            from = to = default;
            // The accumulable id is everything between the first part and the last three. It is
            // set before validation, and fewer than 5 parts yield an empty or partial id.
            idAcumulable = string.Join(".", parts.Skip(1).Take(parts.Length - 4));
            // Needs at least 5 parts and a first part of "acc" followed by a long, with both dates
            // in yyyyMMdd. Evaluation stops at the first failure, so later out values keep their
            // defaults.
            return parts.Length >= 5 && parts[0].StartsWith("acc") && long.TryParse(parts[0].Substring(3), out aclId)
                && DateTime.TryParseExact(parts[^3], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
                && DateTime.TryParseExact(parts[^2], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out to);
        }
    }
}
