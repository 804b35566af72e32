using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A threshold of the tenant: a concept, its value and its small, suspicious and high values.
    /// </summary>
    public class SosUmbral : FullAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string Concep { get; set; }

        public string ConcepCode { get; set; }

        public string ConcepValue { get; set; }

        /// <summary>
        /// ConcepValue, under the name the value provider reads.
        /// </summary>
        [NotMapped]
        public string Valor => ConcepValue;

        public decimal ValorChico { get; set; }

        public decimal ValorSospechoso { get; set; }

        public decimal ValorAlto { get; set; }

        public bool IsActive { get; set; }
    }
}
