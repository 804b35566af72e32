using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A person's operation count for one month, by catalog, case, channel (with), product (through)
    /// and modality; or what one operation added to an accumulator, as an SE of a type.
    /// </summary>
    public class SosSubAcumulator : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public long PersonBehaviorId { get; set; }

        public string CatalogId { get; set; }

        public string CaseCatalogId { get; set; }

        public string WhithCatalogId { get; set; }

        public string ThroughCatalogId { get; set; }

        public bool Modality { get; set; }

        /// <summary>
        /// Whether it counts in the monthly statistics.
        /// </summary>
        public bool CalcStatistic { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public long ItemCount { get; set; }

        /// <summary>
        /// For what one operation added to an accumulator: the operation, the accumulator, the SE
        /// type and the amount.
        /// </summary>
        public string OperationId { get; set; }

        public string AcumulatorId { get; set; }

        public SosSeType SeType { get; set; }

        public decimal Amount { get; set; }
    }

    /// <summary>
    /// A calculation accumulators can use, keyed by its SQL text.
    /// </summary>
    public class SosAcumulatorCalculo : Entity<string>
    {
        public string Nombre { get; set; }
    }
}
