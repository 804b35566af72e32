/*
 * Defines the tenant's card entity. It has a number, a type, an optional account, the company and
 * branch, a name, and an optional limit and dates. EmpresaTransId and SucursalTransId are unmapped
 * aliases that read and write EmpresaId and SucursalId. The card can therefore be used under the
 * same names that SosProductoPrestamo stores as columns.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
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

        /// <summary>
        /// The card grid's names of the company and the branch.
        /// </summary>
        [NotMapped]
        public int EmpresaTransId { get => EmpresaId; set => EmpresaId = value; }
        /// <summary>
        /// Unmapped like EmpresaTransId. It reads and writes the nullable SucursalId.
        /// </summary>
        [NotMapped]
        public int? SucursalTransId { get => SucursalId; set => SucursalId = value; }
        public string Nombre { get; set; }
        public decimal? Limite { get; set; }
        public DateTime? FechaEmision { get; set; }
        public DateTime? FechaVencimiento { get; set; }
        public DateTime? FechaUltimoMovimiento { get; set; }
    }
}
