using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.EntityFrameworkCore;
using System.Text.Json.Serialization;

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

        /// <summary>
        /// The interface list (IntFaceKey) the row is an item (IntFaceIsItemType) of, with its value.
        /// </summary>
        public string IntFaceKey { get; set; }

        public bool? IntFaceIsItemType { get; set; }

        public string IntFaceValue { get; set; }

        public string BussinesValue { get; set; }


        /// <summary>
        /// The options of a catalog table of the current tenant (codigo: the catalog's version).
        /// </summary>
        public static async Task<IEnumerable<ElementOptions>> GetCatálogoDescripciones(string codigo, TablasCatálodo tabla) =>
            (await ComplianceUnitOfWorkExtensions.CurrentDbContext().Empresas.OrderBy(e => e.Nombre).ToListAsync())
                .Select(e => new ElementOptions { Key = e.Id.ToString(), Value = e.Nombre });
    }
}
