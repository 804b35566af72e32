/*
 * Stores an authorized alert under a string key, with its violated rule, operation hierarchy and
 * operation as EF Core owned types rather than separate entities. The required markers along that
 * chain tie each alert's rule code and alert type to the id of the operation that raised it.
 */
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.Alerts.Operational
{
    /// <summary>
    /// An authorized alert: the rule and the operation behind it; Clob holds how it was authorized.
    /// </summary>
    public class Alert : Entity<string>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        [Required]
        public ViolatedRuleInfo ViolatedRuleInfo { get; set; }

        public string Clob { get; set; }
    }

    /// <summary>
    /// Owned types here are not collections, so EF Core maps their columns into the Alert table by
    /// default.
    /// </summary>
    [Owned]
    public class ViolatedRuleInfo
    {
        public string RuleCode { get; set; }

        public string AlertType { get; set; }

        [Required]
        public OperationHierarchy OperationHierarchy { get; set; }
    }

    [Owned]
    public class OperationHierarchy
    {
        [Required]
        public AlertOperation Operation { get; set; }
    }

    [Owned]
    public class AlertOperation
    {
        public string Id { get; set; }
    }
}
