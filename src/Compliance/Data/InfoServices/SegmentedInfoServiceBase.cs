using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Runtime.Caching;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Data.InfoServices
{
    /// <summary>
    /// Base of the info services that turn the rule predicates of a segment into the WHERE clause of
    /// an operation.
    /// </summary>
    public abstract class SegmentedInfoServiceBase
    {
        // The variables and result columns of the accumulator SQL functions.
        protected const string acuIdTerm = "acum_id";
        protected const string personaIdColumn = "perid";
        protected const string acuFechaDesdeColumn = "FechaDesde";
        protected const string acuFechaHastaColumn = "FechaHasta";
        protected const string idAcumulableColumn = "IdAcumulable";
        protected const string metadataColumn = "Metadata";
        protected const string fechaAcumulableColumn = "FechaAcumulable";
        protected const string acumuladorIdColumn = "AcumuladorId";
        protected const string acumuladorValorColumn = "AcumuladorValor";
        protected const DataType acumuladorValorDataType = DataType.Decimal;
        protected const string evaluableValorColumn = "EvaluableValor";
        protected const DataType evaluableValorDataType = DataType.Decimal;
        protected const string fieldNameColumn = "fieldName";
        protected const string sqlTermColumn = "sqlTerm";
        protected const string visibleValueColumn = "VisibleValue";

        /// <summary>
        /// The settings of a tenant.
        /// </summary>
        protected static class Settings
        {
            public static T GetSettingValue<T>(string name, int tenantId) where T : struct =>
                IocManager.Instance.Resolve<ISettingManager>().GetSettingValueForTenant<T>(name, tenantId);
        }

        /// <summary>
        /// The entity with that id, read once and then kept in the cache (the same instance each time).
        /// </summary>
        protected T GetOrFromCache<T>(int? tenantId, long id) where T : class =>
            (T)IocManager.Instance.Resolve<ICacheManager>().GetCache(typeof(T).FullName).Get($"{tenantId}.{id}", _ =>
            {
                using var db = new ComplianceDbContext();
                return db.Set<T>().Find(id);
            });

        /// <summary>
        /// The predicate definitions the rules of the segment read, active or not.
        /// </summary>
        protected List<RulePredicateDefinition> GetRulePredicateDefinitions(Segment segment) =>
            segment.Predicates
                .SelectMany(sp => sp.RulePredicate.Rule.RuleMetricFormula.RuleMetric.RuleMetricModels)
                .SelectMany(rm => rm.RuleMetricColumnDefinitions)
                .Select(rmc => rmc.RulePredicateDefinition)
                .Distinct()
                .ToList();

        /// <summary>
        /// The active definition of the rule predicate among the segment's.
        /// </summary>
        protected RulePredicateDefinition GetRulePredicateDefinition(int tenantId, RulePredicate rulePredicate, Segment segment) =>
            GetRulePredicateDefinitions(segment).First(d => d.Id == rulePredicate.RpdId && d.IsActive);

        protected RuleMetricComputationBehavior GetRuleMetricComputationKindById(int tenantId, long id) =>
            GetOrFromCache<RuleMetricComputation>(tenantId, id).Behavior;

        /// <summary>
        /// Sets the variables on the operation and gives its variables.
        /// </summary>
        protected MetadataVariables GetOrInitializeMetadataVariables(DatabaseObject operation, Dictionary<string, OperationVariableExpression> variables)
        {
            foreach (var variable in variables)
                operation.Variables[variable.Key] = variable.Value;
            return new MetadataVariables(operation.Variables);
        }

        /// <summary>
        /// Sets the variables on the operation and gives the result columns of the accumulator
        /// functions, each cast to its data type.
        /// </summary>
        protected Dictionary<string, SqlExpressionVariable> GetOrInitializeSqlExpressionVariables(Dictionary<string, OperationVariableExpression> variables, DatabaseObject operation, Func<string, DataType> columnDataType)
        {
            GetOrInitializeMetadataVariables(operation, variables);
            return new[] { acumuladorValorColumn, evaluableValorColumn }.ToDictionary(c => c, c => new SqlExpressionVariable(
                $"CAST({c} AS {columnDataType(c) switch { DataType.Integer => "int", DataType.Decimal => "decimal(38, 6)", _ => "varchar(max)" }})"));
        }

        /// <summary>
        /// The values of the placeholders of a table's unnest SQL: alias, table (the version table
        /// when given) and each variable as the alias' column.
        /// </summary>
        protected Dictionary<string, string> GetConstantParameterValues(RuleMetricComputationBehavior kind, string alias, string table, List<string> variables, int rpeCalculation,
            Dictionary<string, (decimal? value, string visibleValue)> valueObject, bool avoidParameterization, bool always, string versionTable, bool isComparingWithVariable)
        {
            var values = variables.ToDictionary(v => v, v => $"{alias}.{v}");
            values["alias"] = alias;
            values["table"] = versionTable ?? table;
            return values;
        }

        /// <summary>
        /// A call of an accumulator SQL function: numbers as literals, a name of a variable or result
        /// column as its SQL, other text as written, and the last argument, the calculation, as a
        /// string literal. The optional expressions become variables of the operation under their key.
        /// </summary>
        protected SqlExpressionVariable CreateAccSqlExpressionVariable(string function, object[] columns, MetadataVariables variables,
            Dictionary<string, SqlExpressionVariable> sqlExpressionVariables, Dictionary<int, SqlExpressionVariable> optionalExpressions = null)
        {
            foreach (var expression in optionalExpressions ?? new Dictionary<int, SqlExpressionVariable>())
                variables.Set(expression.Key.ToString(), expression.Value.ToString());
            var arguments = columns.Select((c, i) => c is not string text ? Convert.ToString(c, CultureInfo.InvariantCulture)
                : i == columns.Length - 1 ? $"'{text}'"
                : variables.Contains(text) ? variables[text]
                : sqlExpressionVariables.TryGetValue(text, out var column) ? column.ToString() : text);
            return new SqlExpressionVariable($"{function}({string.Join(", ", arguments)})");
        }

        /// <summary>
        /// The regular path: the operation column the definition names compared, with the predicate's
        /// operator, to its value as a parameter.
        /// </summary>
        protected virtual Predicate ProcessRulePredicate(int tenantId, RulePredicate rulePredicate, Segment segment, DatabaseObject operation)
        {
            var definition = GetRulePredicateDefinition(tenantId, rulePredicate, segment);
            var parameter = "@p" + operation.WhereClause.Parameters.Count;
            operation.WhereClause.Parameters[parameter] = rulePredicate.RpeValor;
            var predicate = new Predicate($"{operation.Alias}.{definition.PredicateControl.Value}", rulePredicate.RpeOperador, parameter);
            operation.WhereClause.AddPredicate(rulePredicate.RpeConector.Trim(), null, predicate);
            return predicate;
        }
    }
}
