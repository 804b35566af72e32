using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Banking
{
    /// <summary>
    /// A banking operation (smallest version, for the capture; its business's issue owns it).
    /// </summary>
    public class SosBankingOperacion : Entity<string>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string OperacionNro { get; set; }

        public decimal MontoMonedaOperacion { get; set; }

        public string AcumulatorInfo { get; set; }

        public string AlertConfigurations { get; set; }
    }
}
