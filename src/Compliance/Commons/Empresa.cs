/*
 * Models a tenant's company keyed by int and bound to one tenant; Name and Description both return
 * Nombre and are not stored as columns.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// A company of the tenant.
    /// </summary>
    public class Empresa : Entity, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string Nombre { get; set; }

        public bool IsDeleted { get; set; }

        public bool IEmpresaCanProcessRuleConfigurations { get; set; }

        [NotMapped]
        public string Name => Nombre;

        [NotMapped]
        public string Description => Nombre;
    }
}
