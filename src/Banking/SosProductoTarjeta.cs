using System;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Banking
{
    /// <summary>
    /// A card of the tenant.
    /// </summary>
    public class SosProductoTarjeta : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
        public string TarjetaNro { get; set; }
        public long TarjetaTipoId { get; set; }
        public long? CuentaId { get; set; }
        public int EmpresaId { get; set; }
        public int? SucursalId { get; set; }
        public string Nombre { get; set; }
        public decimal? Limite { get; set; }
        public DateTime? FechaEmision { get; set; }
        public DateTime? FechaVencimiento { get; set; }
        public DateTime? FechaUltimoMovimiento { get; set; }
    }
}
