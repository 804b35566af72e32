/*
 * Holds one card product of a tenant as a flat record for the generic data layer. It carries the
 * card number and type, an optional account, the company and optional branch, a name, an optional
 * limit, and its issue, expiry and last-movement dates.
 */
using System;
using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.SosModule.Banking
{
    public class SosProductoTarjetaDataModel : DataModel
    {
        public long Id { get; set; }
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
