using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// What one operation added to an accumulator, as an SE of a type.
    /// </summary>
    public class SosSubAcumulator : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string OperationId { get; set; }

        public string AcumulatorId { get; set; }

        public SosSeType SeType { get; set; }

        public long ItemCount { get; set; }

        public decimal Amount { get; set; }
    }
}
