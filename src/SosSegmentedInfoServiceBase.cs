/*
 * Turns an accumulator rule predicate into SQL predicates on an operation query.
 * ProcessAcumulatorRulePredicate loads the accumulator configuration through
 * GetAcumulatorConfiguration and computes the C# date range with ComputeRangeStartAndEndOfPeriod.
 * It then builds the SQL accumulator key with BuildAcumulatorIdTerm and turns all of these into
 * named query variables. Those variables are substituted into the accumulator's calculation text
 * and into a call to dbo.acuTrace or dbo.accValue, which is added to the operation's WHERE clause.
 * Predicates whose control is not an accumulator go to the base class's ProcessRulePredicate. The
 * weekly start date in the SQL key comes from the same ComputeRangeStartAndEndOfPeriod call that
 * the C# range uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.InfoServices;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Base for segmented info services that adds accumulator handling on top of
    /// SegmentedInfoServiceBase; every member here is protected, for use by derived services.
    /// </summary>
    public abstract class SosSegmentedInfoServiceBase : SegmentedInfoServiceBase
    {
        /// <summary>
        /// Fetches the configuration through GetOrFromCache and then calls PopulateProperty for
        /// sixteen property/id pairs before returning the same object; each pair names the target
        /// property first and the id it is filled from second.
        /// </summary>
        protected SosAcumulatorConfiguration GetAcumulatorConfiguration(int? tenantId, long id)
        {
            var acum = GetOrFromCache<SosAcumulatorConfiguration>(tenantId, id);

            acum.PopulateProperty(a => a.Funcion, a => a.FncId);
            acum.PopulateProperty(a => a.Tablacorp, a => a.TbcId);
            acum.PopulateProperty(a => a.Nivelproductosujeto, a => a.NprId);
            acum.PopulateProperty(a => a.Origensujeto, a => a.OreId);
            acum.PopulateProperty(a => a.Calculo, a => a.AclCalculo);
            acum.PopulateProperty(a => a.Tipoinstrumentoemail, a => a.AcuTiposInstrEmail);
            acum.PopulateProperty(a => a.Origenpersonemail, a => a.AcuOrigenPersonaEmail);
            acum.PopulateProperty(a => a.Tipobusquedarapida, a => a.AcuTipoBusqRapida);
            acum.PopulateProperty(a => a.Tipofiltrosegmento, a => a.AcuTipoFiltroSegmento);
            acum.PopulateProperty(a => a.Plantillaemail, a => a.PlaId);
            acum.PopulateProperty(a => a.Actividadeconomica, a => a.AceID);
            acum.PopulateProperty(a => a.Moneda, a => a.MonID);
            acum.PopulateProperty(a => a.Origenpersonatrabajo, a => a.AcuOrigenPersonaTrabajo);
            acum.PopulateProperty(a => a.Origenpersonevivienda, a => a.AcuOrigenPersonaVivienda);
            acum.PopulateProperty(a => a.Origenpersonjudicial, a => a.AcuOrigenPersonaJudicial);
            acum.PopulateProperty(a => a.Origenpersoncontacto, a => a.AcuOrigenPersonaContacto);

            return acum;
        }

        /// <summary>
        /// The lookup runs on the calling thread before the completed task is returned, so a
        /// failure throws directly from this call instead of faulting the task.
        /// </summary>
        protected Task<SosAcumulatorConfiguration> GetAcumulatorConfigurationAsync(int? tenantId, long id)
        {
            return Task.FromResult(GetAcumulatorConfiguration(tenantId, id));
        }

        /// <summary>
        /// Returns SQL text that yields one accumulator key per operation row: 'acc', the
        /// accumulator id, the accumulable id, the period start, the period end and the period
        /// kind, joined by dots, with dates as yyyyMMdd (style 112). Example: period DD with offset
        /// 1 gives a start of today and an end of tomorrow, so the key looks like
        /// acc7.&lt;id&gt;.&lt;today&gt;.&lt;tomorrow&gt;.DD.
        /// </summary>
        protected static string BuildAcumulatorIdTerm(SosAcumulatorConfiguration acum, DatabaseObject operation, DateTime today, string periodKind, string offsetType, int offset)
        {
            // The operation alias replaces every {a} placeholder below, so configured SQL
            // fragments refer to this operation's table.
            var a = operation.Alias;

            // by default "id acumulable" as string
            string idAcumulable = $"convert(varchar(40), {a}.{idAcumulableColumn})";
            // A configured format is a full SQL expression with {a} placeholders, and it replaces
            // the default varchar(40) conversion of the accumulable column.
            if (acum.AclIdAcumulableFormato != null)
            {
                idAcumulable = acum.AclIdAcumulableFormato
                    .Replace("{a}", a);
            }

            // by default there is no filter criteria
            var filterCriteria = "";
            // The criteria are wrapped as " AND (...) " so they can follow the fixed "WHEN 1 = 1"
            // below; {Metadata} becomes the alias-qualified metadata column.
            if (acum.AclFilterCriteria != null)
            {
                filterCriteria = " AND (" + acum.AclFilterCriteria
                    .Replace("{a}", a)
                    .Replace("{Metadata}", $"{a}.{metadataColumn}") + ") ";
            }

            // Only operations derived from OperationWithIdAcumulableBase can redirect the key to
            // an environment or declaration accumulator; for any other operation the cast gives
            // null and the plain key is used.
            var operConIdAcumulador = operation as OperationWithIdAcumulableBase;

            // next will be a case expression adding a 'category name' when required
            string idTerm;

            // The plain key is used when the operation cannot redirect, or when neither of its
            // find ids is set; the placeholders are filled at the end of the method.
            if (operConIdAcumulador == null ||
                (operConIdAcumulador.EnvIdfind == null && operConIdAcumulador.DecIdfind == null))
            {
                // no category generation required!
                idTerm = @"CONCAT('acc',
    CONVERT(varchar(12), {acuId}),
    '.', {idAcumulable}, '.', {fechaDesde}, '.', {fechaHasta}, '.{per}')";
            }
            else
            {
                // using case expressions.............

                string env_idFind = operConIdAcumulador.EnvIdfind != null
                    ? "CONCAT('acc', CONVERT(varchar(12), " + operConIdAcumulador.EnvIdId + "), '.', CONVERT(varchar(40), " +
                      a + "." + operConIdAcumulador.EnvIdCol + "))"
                    : "NULL";

                // Each redirect expression is 'acc' plus the other accumulator's id plus that
                // operation column's value; when its find id is unset, the SQL literal NULL is
                // used instead.
                string dec_idFind = operConIdAcumulador.DecIdfind != null
                    ? "CONCAT('acc', CONVERT(varchar(12), " + operConIdAcumulador.DecIdId + "), '.', CONVERT(varchar(40), " +
                      a + "." + operConIdAcumulador.DecIdCol + "))"
                    : "NULL";

                // A WHEN branch is added only for each column that is set, so with neither column
                // the CASE has only its ELSE; a branch whose find id is unset returns NULL.
                idTerm = @"(CASE" +
                // transforming a Person into an Environment.Person when required
                (operConIdAcumulador.EnvironmentPersonIdColumn == null ? "" : @"
            WHEN 
                EXISTS (SELECT dummy='x', {a}.{tpp0}
                        FROM {PERSEN_ENVIRONMENT} WHERE {PERSEN_ENVIRONMENT}.{tpp1} > 0 AND {PERSEN_ENVIRONMENT}.{tpp2} = 1)
            THEN
                {env_id}                    ") +
                (operConIdAcumulador.DeclarationIdColumn == null ? "" : @"
            WHEN
                EXISTS (SELECT dummy='x', {a}.{DEC_TIPO}
                        FROM {SOS_DECLARATION} WHERE {DEC_TIPO} > 0 AND {DEC_TIPOGEN} = 1)
            THEN
                {dec_id}                    ") + @"
            ELSE
                idOp
            END)";

                // Replacement happens after the whole CASE text is assembled, so {a} is filled in
                // both WHEN branches at once.
                idTerm = idTerm
                    .Replace("{a}", a)
                    .Replace("{env_id}", env_idFind)
                    .Replace("{dec_id}", dec_idFind);
            }

            // An operation that does not meet the filter criteria gets no accumulator key (NULL).
            if (filterCriteria != "")
                idTerm = "(CASE WHEN 1 = 1" + filterCriteria + "THEN " + idTerm + " END)";

            // SQL for a period boundary, formatted with style 112 and shifted by {sufijo} days
            // from the base date: the current date for DD, the first of the month for MM, the
            // first of January for the yearly case, and {freeze} for WW. After substitution
            // '{per}' is a literal, so only one WHEN can match for a given call.
            var queryPeriodo = @"
convert(varchar(8),
    DATEADD(day, {sufijo}, (CASE 
        WHEN '{per}' = 'DD' THEN
            GETDATE()
        WHEN '{per}' = 'MM' THEN
            DATEADD(day, 0 - DAY(GETDATE()) + 1, GETDATE())
        WHEN '{per}' = 'WW' THEN {freeze}
        ELSE --'AA'
            DATEADD(month, 0 - MONTH(GETDATE()) + 1, DATEADD(day, 0 - DAY(GETDATE()) + 1, GETDATE()))
    END)),
    112)";

            // note that we cannot use named parameters here! A week runs from its first day, as
            // ComputeRangeStartAndEndOfPeriod puts it (its range with offset 1 starts there), to today.
            return idTerm
                .Replace("{acuId}", acum.AclId.ToString())
                .Replace("{idAcumulable}", idAcumulable)
                .Replace("{fechaDesde}", queryPeriodo.Replace("{sufijo}", (offset - 1).ToString()).Replace("{freeze}", $"'{ComputeRangeStartAndEndOfPeriod(today, "WW", 1).Item1:yyyyMMdd}'"))
                .Replace("{fechaHasta}", queryPeriodo.Replace("{sufijo}", offset.ToString()).Replace("{freeze}", "GETDATE()"))
                .Replace("{per}", periodKind);
        }

        /// <summary>
        /// Acts as the type resolver handed to GetOrInitializeSqlExpressionVariables; it knows only
        /// the accumulator-value and evaluable-value columns and throws ArgumentOutOfRangeException
        /// for any other name.
        /// </summary>
        protected static DataType GetAcumulatorColumnDataType(string columnName)
        {
            // we broke this into cases to disable warnings about constant known at compile time
            if (columnName == acumuladorValorColumn)
                // ReSharper disable once HeuristicUnreachableCode
                return acumuladorValorDataType;

            if (columnName == evaluableValorColumn)
                // ReSharper disable once HeuristicUnreachableCode
                return evaluableValorDataType;

            throw new ArgumentOutOfRangeException(nameof(columnName));
        }

        /// <summary>
        /// Returns the period's first day shifted by offset-1 days and today shifted by offset
        /// days. Example: MM with offset 1 on the 17th gives the 1st through the 18th, while offset
        /// 0 gives the last day of the previous month through the 17th.
        /// </summary>
        protected static (DateTime, DateTime) ComputeRangeStartAndEndOfPeriod(DateTime today, string periodKind, int offset)
        {
            DateTime freezeStart;
            switch (periodKind)
            {
                case "DD":
                    freezeStart = DateTime.Today;
                    break;
                case "MM":
                    // First day of the month of the given date.
                    freezeStart = new DateTime(today.Year, today.Month, 1);
                    break;
                case "WW":
                    // The setting decides where the week starts: on Sunday when true, otherwise on
                    // the Friday before the last Saturday.
                    bool weekSplittedInSaturdayAndSunday = Settings.GetSettingValue<bool>(SosSettingNames.FinDeSemanaP, 1);
                    // Rebuilding the date from its year, month and day drops any time of day, so
                    // the week start falls at midnight.
                    DateTime sundayOfCurrentWeek = new DateTime(today.Year, today.Month, today.Day);
                    // Example with the setting false: on a Wednesday the loop reaches Saturday,
                    // and the step back gives Friday. On a Friday the loop walks six days back to
                    // Saturday, so the week starts on the Friday seven days earlier. With the
                    // setting true, a Sunday stays unchanged because the loop does not run.
                    if (weekSplittedInSaturdayAndSunday)
                    {
                        // go backwards all the way to the last Sunday
                        while (sundayOfCurrentWeek.DayOfWeek != DayOfWeek.Sunday)
                            sundayOfCurrentWeek = sundayOfCurrentWeek.AddDays(-1);
                    }
                    else
                    {
                        // go backwards all the way to the last Saturday
                        while (sundayOfCurrentWeek.DayOfWeek != DayOfWeek.Saturday)
                            sundayOfCurrentWeek = sundayOfCurrentWeek.AddDays(-1);
                        // One day back from the last Saturday; if today is Saturday this gives
                        // yesterday.
                        sundayOfCurrentWeek = sundayOfCurrentWeek.AddDays(-1);
                    }
                    freezeStart = sundayOfCurrentWeek;
                    break;
                // Any period kind not matched above falls here, not only "AA", and starts on the
                // first of January.
                default: // "AA"
                    freezeStart = new DateTime(today.Year, 1, 1);
                    break;
            }
            // The start moves one day less than the end, so offset 1 keeps the period's own first
            // day and extends the end to tomorrow.
            DateTime rangeStart = freezeStart.AddDays(offset - 1);
            DateTime rangeEnd = today.AddDays(offset);

            return (rangeStart, rangeEnd);
        }

        /// <summary>
        /// For accumulator controls, this adds the comparison and the accumulator call to
        /// operation.WhereClause and returns the comparison predicate; any other control goes to
        /// the base path.
        /// </summary>
        protected Predicate ProcessAcumulatorRulePredicate(int tenantId, long personId, DatabaseObject operation, RulePredicate rulePredicate, Segment segment)
        {
            var definition = GetRulePredicateDefinition(tenantId, rulePredicate, segment);

            if (definition.PredicateControl.Control == (int)ControlKind.Acumulador)
            {
                var acu = GetAcumulatorConfiguration(tenantId, definition.PredicateControl.CtcId);

                Predicate containerPredicate = null;
                var rmcKind = GetRuleMetricComputationKindById(tenantId, rulePredicate.RmcId);

                var today = DateTime.Today;
                // The period kind and offset are the same ones passed to BuildAcumulatorIdTerm
                // below, so the date variables and the SQL key describe one period.
                var (rangeStart, rangeEnd) = ComputeRangeStartAndEndOfPeriod(today, acu.AclPeriodo, rulePredicate.RpeOffset);

                // computing query variables as expected by the acc* SP's...
                var computedVariables = new Dictionary<string, OperationVariableExpression>
                    {
                        {acuIdTerm, operation.BuildOperationVariableExpression(BuildAcumulatorIdTerm(acu, operation, today, acu.AclPeriodo, definition.RpeOffsettype, rulePredicate.RpeOffset))},
                        {personaIdColumn, operation.BuildOperationVariableExpression(personId)},
                        {acuFechaDesdeColumn, operation.BuildOperationVariableExpression(rangeStart.ToString("yyyyMMdd"))},
                        {acuFechaHastaColumn, operation.BuildOperationVariableExpression(rangeEnd.ToString("yyyyMMdd"))},
                    };

                // The result is indexed by the same keys as computedVariables, and its string
                // values are substituted as text, so it must be built before acuCalculo.
                var variables = GetOrInitializeMetadataVariables(operation, computedVariables);

                // AclCalculo must be non-null; its two placeholders become references to the key
                // and person variables.
                var acuCalculo = acu.AclCalculo.Replace("{VAR:acum_id}", variables[acuIdTerm]).Replace("{VAR:perid}", variables[personaIdColumn]);

                // These two entries are added only after acuCalculo is built, so they reach the
                // SQL expression variables but not the calculation text. The accumulable id joins
                // five parameters and uses '-' for each NULL; for example, Lista 'A' with the
                // other four NULL gives 'A----'.
                computedVariables.Add(idAcumulableColumn, operation.BuildOperationVariableExpression(
                    $"ISNULL(/*sos.alerts*/@Lista,'-')+ISNULL(/*sos.alerts*/@Medio,'-')+ISNULL(/*sos.alerts*/@Sentido,'-')+ISNULL(/*sos.alerts*/@Caja,'-')+ISNULL(/*sos.alerts*/@Medio2 ,'-')",
                    DataType.String));
                computedVariables.Add(metadataColumn, operation.BuildOperationVariableExpression(metadataColumn, DataType.Integer));

                // The data types come from GetAcumulatorColumnDataType, so only the two
                // accumulator columns can be looked up in this dictionary below.
                var sqlExpressionVariables = GetOrInitializeSqlExpressionVariables(computedVariables, operation, GetAcumulatorColumnDataType);

                // building final predicate
                if (rmcKind == RuleMetricComputationBehavior.SUM)
                {
                    // for sum rules, when count is 0 we don't create the container line, so consider the NULL case...
                    containerPredicate = new Predicate(
                        sqlExpressionVariables[acumuladorValorColumn],
                        $"{RuleMetricMetadata.OperatorGreater}={rulePredicate.RpeOperador}=",
                        sqlExpressionVariables[evaluableValorColumn],
                        clause: $"{rulePredicate.RpeConector}(",
                        after: ")");
                }
                else
                {
                    // Unlike the SUM case, the operator text carries the computation kind between
                    // the greater-than marker and the rule operator, separated by '='.
                    containerPredicate = new Predicate(
                        sqlExpressionVariables[acumuladorValorColumn],
                        $"{RuleMetricMetadata.OperatorGreater}={rmcKind}={rulePredicate.RpeOperador}=",
                        sqlExpressionVariables[evaluableValorColumn],
                        clause: $"{rulePredicate.RpeConector}(",
                        after: ")");
                }

                // This function traces the matching operations through dbo.acuTrace as a separate
                // predicate; every other function compares against dbo.accValue directly.
                if (acu.FncId == AcumuladorFunctions.AceredaCalculoAlerta)
                {
                    // The arguments go to CreateAccSqlExpressionVariable in this order.
                    // nameof(idAcumulableColumn) yields the literal text "idAcumulableColumn", and
                    // single quotes in the calculation are doubled so it can sit inside a SQL
                    // string literal.
                    var columns = new object[]
                    {
                            idAcumulableColumn,
                            "ReportedFields.BatchID",
                            "ReportedFields.ReceivedDate",
                            "ReportedFields.Value / 100.0",
                            fechaAcumulableColumn,
                            (int)ComplianceEntityTypes.Transaction,
                            nameof(idAcumulableColumn),
                            acu.AclWhPartidaDoble ? 1 : 0,
                            acuCalculo.Replace("'", "''")
                    };

                    // This stays empty unless the batch case below fills it.
                    var optionalExpressions = new Dictionary<int, SqlExpressionVariable>(1);

                    // This starts as the accumulable column name and becomes the inner-select
                    // variable reference in the batch case.
                    var predicateVariableExpression = idAcumulableColumn;

                    // All three must hold: the data object is the transaction one, the operation
                    // is TransaccionAlertaOperationMetadata, and its batch column equals the
                    // accumulable column.
                    if ((operation.DataObject.DatId == SuspiciousOperationModule.Transaction_dat_id) &&
                        operation is SuspiciousOperationModule.TransaccionAlertaOperationMetadata tran &&
                        predicateVariableExpression == tran.TraBatchIdColumn)
                    {
                        // Walks every segment predicate through rule, formula, metric models and
                        // column definitions, looking for a Rsapjwb control whose variable is
                        // "BatchID"; a null anywhere along that chain throws.
                        bool hasBatchSegment = segment.Predicates
                            .SelectMany(sp => sp.RulePredicate.Rule.RuleMetricFormula.RuleMetric.RuleMetricModels)
                            .SelectMany(rm => rm.RuleMetricColumnDefinitions)
                            .Any(rmc => rmc.RulePredicateDefinition.PredicateControl.Control == (int)ControlKind.Rsapjwb &&
                                        rmc.Variable == "BatchID");
                        if (hasBatchSegment)
                        {
                            // buscar índice en rulePredicateDefinitions para asignar parámetros antes de sustituir
                            var rulePredicateDefinitions = GetRulePredicateDefinitions(segment); // intencionalmente no filtradas por estado

                            // The key is the negated index of the first Rsapjwb definition. Index
                            // 2 gives -2 and index 0 gives 0; when none is found, FindIndex
                            // returns -1 and the key becomes 1.
                            var innerSelectKey = -rulePredicateDefinitions.FindIndex(d => d.PredicateControl.Control == (int)ControlKind.Rsapjwb);

                            // The doubled braces produce literal {VAR:...} placeholders filled
                            // from the dictionary. The select takes the first row of the unnested
                            // values, ordered descending on the first column only for
                            // SOS_TRANSACCION_ALERTA. The field is the control's visible-value
                            // column when the control has a value, and otherwise wb plus the
                            // accumulable column.
                            var innerSelect = new SqlExpressionVariable(
                                $@"(SELECT TOP 1 {{VAR:{fieldNameColumn}}} FROM ({{VAR:{sqlTermColumn}}}) AS wb {(tran.OpdTable == "SOS_TRANSACCION_ALERTA" ? "ORDER BY 1 DESC" : "")})",
                                new Dictionary<string, string>
                                {
                                    { fieldNameColumn, definition.PredicateControl.Value.HasText() ? $"{definition.PredicateControl.Value}.[{visibleValueColumn}]" : $"wb.{predicateVariableExpression}" },
                                    {
                                        sqlTermColumn,
                                        new SqlExpressionVariable(tran.UnnestWithParameterizableValuesSql,
                                            GetConstantParameterValues(rmcKind, "wb", tran.OpdTable, // IMPORTANT: it seems that we don't want the value to be parameterized...
                                                new List<string> { predicateVariableExpression },
                                                rpeCalculation: 0,
                                                valueObject: new Dictionary<string, (decimal? value, string visibleValue)>(), // no es usado
                                                avoidParameterization: false,
                                                always: true,
                                                versionTable: null,
                                                isComparingWithVariable: true)).ToString()
                                    },
                                },
                                design: DesignTimeParameter.KeepStatic); // important!!

                            // Stored under the computed key so that CreateAccSqlExpressionVariable
                            // receives it with the other arguments.
                            optionalExpressions[innerSelectKey] = innerSelect;

                            predicateVariableExpression = variables[innerSelectKey.ToString()];

                            // This replaces the earlier predicate with one that has no connector
                            // clause or closing parenthesis.
                            containerPredicate = new Predicate(
                                sqlExpressionVariables[acumuladorValorColumn],
                                $"{RuleMetricMetadata.OperatorGreater}={rmcKind}={rulePredicate.RpeOperador}=",
                                sqlExpressionVariables[evaluableValorColumn]);
                        }
                    }
                    // This is built only after optionalExpressions is final, so the inner select,
                    // when present, is part of the call.
                    SqlExpressionVariable acuTraceExpressionVariable = CreateAccSqlExpressionVariable("dbo.acuTrace", columns, variables, sqlExpressionVariables, optionalExpressions);
                    // Two predicates are added in order: the comparison, attached to the
                    // accumulable or inner-select expression, and then the trace call on its own.
                    operation.WhereClause.AddPredicate(rulePredicate.RpeConector.Trim(), predicateVariableExpression, containerPredicate);
                    operation.WhereClause.AddPredicate(new Predicate(acuTraceExpressionVariable));
                }
                else
                {
                    // The text "1, 0.0" is inserted verbatim as two arguments, and nameof yields
                    // the literal "acumuladorIdColumn".
                    var columns = new object[]
                    {
                            idAcumulableColumn,
                            "1, 0.0",
                            fechaAcumulableColumn,
                            nameof(acumuladorIdColumn),
                            acu.AclWhPartidaDoble ? 1 : 0,
                            acuCalculo.Replace("'", "''")
                    };

                    SqlExpressionVariable accValueExpressionVariable = CreateAccSqlExpressionVariable("dbo.accValue", columns, variables, sqlExpressionVariables);
                    // For accumulators the predicate term is null, the comparison is the left
                    // side, and the dbo.accValue call is the right side.
                    operation.WhereClause.AddPredicate(
                        rulePredicate.RpeConector.Trim(),
                        // en el caso de acumuladores el segundo término de lo que debería ser un predicado sólo puede ser [no definido]
                        null,
                        // lado izquierdo de la comparacion
                        containerPredicate,

                        // lado derecho de la comparación
                        new Predicate(accValueExpressionVariable));
                }
                

                // The returned object is the same comparison predicate that was added to the WHERE
                // clause; in the batch case it is the replacement built there.
                return containerPredicate;
            }

            // if is not an acumulator we continue with the regular path...
            return base.ProcessRulePredicate(tenantId, rulePredicate, segment, operation);
        }
    }
}
