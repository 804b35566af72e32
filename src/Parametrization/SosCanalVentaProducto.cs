using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A product as a sales channel names it.
    /// </summary>
    public class SosCanalVentaProducto : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public long? ProductoId { get; set; }

        public string Nombre { get; set; }
    }
}
