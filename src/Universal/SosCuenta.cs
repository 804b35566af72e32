/*
 * Stores a tenant's account, soft-deletable through ISoftDelete, with its balance, its limits and
 * its blocked and inactive states, each with a reason, user and time. The NotMapped properties at
 * the end are aliases that read and write other properties, so they add no columns.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// An account of the tenant; Supressed is set while it is blocked or inactive.
    /// </summary>
    public class SosCuenta : Entity<long>, IMustHaveTenant, ISoftDelete
    {
        public int TenantId { get; set; }

        public bool IsDeleted { get; set; }

        public string Numero { get; set; }

        public DateTime? Apertura { get; set; }

        public decimal? Saldo { get; set; }

        public string Clasificacion { get; set; }

        public string Suppression { get; set; }

        public string TipoCuenta { get; set; }

        public long? Correspondencia { get; set; }

        public decimal? LimitePago { get; set; }

        public decimal? Limite { get; set; }

        public bool? Inactiva { get; set; }

        public string InactivaReason { get; set; }

        public string InactivaUser { get; set; }

        public DateTime? InactivaTimestamp { get; set; }

        public bool? Bloqueada { get; set; }

        public string BloqueadaReason { get; set; }

        public string BloqueadaUser { get; set; }

        public DateTime? BloqueadaTimestamp { get; set; }

        public bool Supressed { get; set; }

        /// <summary>
        /// The account's company; SosOperacionListView joins on it for CuentaEmpresaName, and
        /// LocalFilters tests it against the requested company ids.
        /// </summary>
        public int EmpresaId { get; set; }

        /// <summary>
        /// Setting Name changes Numero, which operation list rows show as CuentaName.
        /// </summary>
        [NotMapped]
        public string Name { get => Numero; set => Numero = value; }

        [NotMapped]
        public DateTime? ContratoFechaInicio { get => Apertura; set => Apertura = value; }

        [NotMapped]
        public string Supression { get => Suppression; set => Suppression = value; }

        [NotMapped]
        public decimal? LimiteCredito { get => Limite; set => Limite = value; }
    }
}
