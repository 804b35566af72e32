using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Alyc
{
    /// <summary>
    /// A trade ticket (boleto) of the tenant; its operations refer to it (SosAlycOperacion.BoletoId).
    /// </summary>
    public class SosAlycBoleto : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
        public int EmpresaTransaccionId { get; set; }
        public long? ApproxLocationId { get; set; }
        public long? BicAddressTypeId { get; set; }
        public long? DespachoConceptoId { get; set; }
        public long? LiquidacionConceptoId { get; set; }
        public long? DespachoEgresoId { get; set; }
        public long? OficialCuentaUserId { get; set; }
        public long? OrigenFondosId { get; set; }
        public long? OperacionTipoId { get; set; }
    }
}
