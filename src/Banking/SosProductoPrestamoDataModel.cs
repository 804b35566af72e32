/*
 * Holds one loan product as a mutable record derived from DataModel, with auto-properties only, so
 * dates, term and amounts are never checked against each other here.
 */
using System;
using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.SosModule.Banking
{
    public class SosProductoPrestamoDataModel : DataModel
    {
        public long Id { get; set; }
        public int TenantId { get; set; }
        public string PrestamoNro { get; set; }
        public long PrestamoTipoId { get; set; }
        public DateTime FechaOtorgamiento { get; set; }
        public DateTime FechaFinalizacion { get; set; }
        public decimal Monto { get; set; }
        public int PlazoMeses { get; set; }
        /// <summary>
        /// Rates and balances are nullable decimals, so null means absent rather than zero.
        /// </summary>
        public decimal? Tna { get; set; }
        public decimal? Tea { get; set; }
        public decimal? Tem { get; set; }
        public decimal? Cft { get; set; }
        public decimal? Total { get; set; }
        public decimal? Saldo { get; set; }
        /// <summary>
        /// Each bool? has three states: true, false, or null when unset.
        /// </summary>
        public bool? Arrepentimiento { get; set; }
        public bool? Precancelacion { get; set; }
        public bool? Activo { get; set; }

        public long PersonId { get; set; }
        /// <summary>
        /// Non-nullable here, unlike in SosBankingOperacionDataModel, so an unset value reads as 0.
        /// </summary>
        public long CuentaId { get; set; }
        public long CanalOperacionId { get; set; }
        public int EmpresaTransId { get; set; }
        public int? SucursalTransId { get; set; }
        public string Comentarios { get; set; }
    }
}
