using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// A tenant's lookup value; ModuleTypeKey names the list it belongs to (see GlobalDescriptives).
    /// </summary>
    public class Descriptive : Entity<long>, IMustHaveTenant, ISoftDelete
    {
        public int TenantId { get; set; }

        public string ModuleTypeKey { get; set; }

        public string Nombre { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Nombre, under the names some callers use.
        /// </summary>
        [NotMapped]
        public string Name { get => Nombre; set => Nombre = value; }

        [NotMapped]
        public string Description { get => Nombre; set => Nombre = value; }

        /// <summary>
        /// The ModuleTypeKey of the operation types.
        /// </summary>
        public const string DscDescriptiveGroupFrOpType = "FrOpType";

        [Required]
        public Functionality Functionality { get; set; } = new Functionality();

        /// <summary>
        /// The descriptive table (e.g. ACUMULADORCLIENTE) the value belongs to.
        /// </summary>
        public string Computer { get; set; }

        public string Parentkey { get; set; }

        /// <summary>
        /// The value's code, or its description when it has none.
        /// </summary>
        public string GetCodeOrDescription { get; set; }
    }
}
