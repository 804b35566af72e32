using System.Collections.Generic;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.Rules
{
    /// <summary>
    /// A condition of a rule: its definition (RpdId), metric computation (RmcId), operator, value,
    /// connector (AND / OR) and, for accumulators, the offset in days of the period.
    /// </summary>
    public class RulePredicate
    {
        public long Id { get; set; }

        public long RpdId { get; set; }

        public long RmcId { get; set; }

        public string RpeOperador { get; set; }

        public string RpeValor { get; set; }

        public string RpeConector { get; set; }

        public int RpeOffset { get; set; }

        public Rule Rule { get; set; }
    }

    public class Rule
    {
        public RuleMetricFormula RuleMetricFormula { get; set; }
    }

    public class RuleMetricFormula
    {
        public RuleMetric RuleMetric { get; set; }
    }

    public class RuleMetric
    {
        public List<RuleMetricModel> RuleMetricModels { get; set; }
    }

    public class RuleMetricModel
    {
        public List<RuleMetricColumnDefinition> RuleMetricColumnDefinitions { get; set; }
    }

    /// <summary>
    /// A variable of a rule metric and the predicate definition that reads it.
    /// </summary>
    public class RuleMetricColumnDefinition
    {
        public string Variable { get; set; }

        public RulePredicateDefinition RulePredicateDefinition { get; set; }
    }

    /// <summary>
    /// What a rule predicate tests: its control; only active ones are in use.
    /// </summary>
    public class RulePredicateDefinition
    {
        public long Id { get; set; }

        public bool IsActive { get; set; }

        public string RpeOffsettype { get; set; }

        public PredicateControl PredicateControl { get; set; }
    }

    /// <summary>
    /// The control of a predicate definition (a ControlKind): for an accumulator, CtcId is its
    /// configuration; otherwise Value is the operation column tested (or the table of the visible
    /// value).
    /// </summary>
    public class PredicateControl
    {
        public int Control { get; set; }

        public long CtcId { get; set; }

        public string Value { get; set; }
    }

    public enum ControlKind
    {
        Acumulador = 1,
        Rsapjwb = 2
    }

    /// <summary>
    /// How a rule metric is computed, a tenant's.
    /// </summary>
    public class RuleMetricComputation : Entity<long>
    {
        public RuleMetricComputationBehavior Behavior { get; set; }
    }

    public enum RuleMetricComputationBehavior
    {
        SUM,
        COUNT,
        MAX
    }

    public static class RuleMetricMetadata
    {
        public const string OperatorGreater = ">";
    }

    /// <summary>
    /// The accumulator functions (SosAcumulatorConfiguration.FncId).
    /// </summary>
    public static class AcumuladorFunctions
    {
        /// <summary>
        /// The accumulator computed from the alert traces.
        /// </summary>
        public const long AceredaCalculoAlerta = 2;
    }
}
