/*
 * Defines the tenant's loan entity with a long id. Required fields are PrestamoNro, the type, both
 * dates, Monto, PlazoMeses, the person, account, channel and EmpresaTransId. Rates, totals,
 * balance, flags, branch and comments are optional. IMustHaveTenant makes ABP filter it by
 * TenantId.
 */
using System;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Banking
{
    /// <summary>
    /// A loan of the tenant.
    /// </summary>
    public class SosProductoPrestamo : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
        public string PrestamoNro { get; set; }
        public long PrestamoTipoId { get; set; }
        public DateTime FechaOtorgamiento { get; set; }
        public DateTime FechaFinalizacion { get; set; }
        public decimal Monto { get; set; }
        public int PlazoMeses { get; set; }
        /// <summary>
        /// Tna, Tea, Tem and Cft are nullable, so a loan may be stored without them.
        /// </summary>
        public decimal? Tna { get; set; }
        public decimal? Tea { get; set; }
        public decimal? Tem { get; set; }
        public decimal? Cft { get; set; }
        public decimal? Total { get; set; }
        public decimal? Saldo { get; set; }
        /// <summary>
        /// These nullable flags keep null apart from false.
        /// </summary>
        public bool? Arrepentimiento { get; set; }
        public bool? Precancelacion { get; set; }
        public bool? Activo { get; set; }
        public long PersonId { get; set; }
        public long CuentaId { get; set; }
        public long CanalOperacionId { get; set; }
        public int EmpresaTransId { get; set; }
        public int? SucursalTransId { get; set; }
        public string Comentarios { get; set; }
    }
}
