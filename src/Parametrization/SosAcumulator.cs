using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// An accumulated value of a person. Its id is the accumulator key: 'acc' + configuration id
    /// + '.' + accumulable id + '.' + from date + '.' + to date (yyyyMMdd) + '.' + period kind,
    /// e.g. acc12.9876.20240101.20240131.MM.
    /// </summary>
    public class SosAcumulator : FullAuditedEntity<string>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public long PersonId { get; set; }

        public long? PersonBehaviorId { get; set; }

        public string Clave { get; set; }

        public DateTime Fecha { get; set; }

        public string CatalogId { get; set; }

        public string OperationTypeCatalogId { get; set; }

        public SosValueType ValueType { get; set; }

        /// <summary>
        /// How many operations were accumulated.
        /// </summary>
        public long ItemCount { get; set; }

        /// <summary>
        /// The accumulated amount, as text with invariant (en-US) formatting.
        /// </summary>
        public string Amount { get; set; }

        public long? SosConfigId { get; set; }

        [ForeignKey(nameof(SosConfigId))]
        public SosAcumulatorConfiguration SosConfig { get; set; }
    }
}
