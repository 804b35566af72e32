/*
 * Defines the banking operation entity and its amount detail. SosBankingOperacion extends
 * SosOperacion with nullable ids for catalogs, accounts, routes and places, and free-text bank,
 * CBU, cheque, beneficiary and device fields. It also has optional Capital, Interes and Iva
 * amounts. OperationDate is an unmapped alias of the base FechaOperacion, so it adds no column.
 * SosBankingOperacionDetalle shares the operation's string id and holds the tenant-scoped amount.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Banking
{
    public class SosBankingOperacion : SosOperacion
    {
        public long? PersonTypeId { get; set; }

        public long? CuentaDestinoId { get; set; }
        public long? CanalOperacionId { get; set; }
        public long? ModalidadPagoId { get; set; }
        public long? OrigenFondosId { get; set; }
        public long? MotivoOperacionId { get; set; }
        public long? OficialCuentaUserId { get; set; }
        public long? TipoRutaId { get; set; }
        public string CodigoRuta { get; set; }
        public string BancoCorresponsal { get; set; }
        public string BancoDestino { get; set; }
        public string BancoGirado { get; set; }
        public string NroCheque { get; set; }
        public long? PaisOrigenId { get; set; }
        public long? ProvinciaOrigenId { get; set; }
        public long? PaisDestinoId { get; set; }
        public long? ProvinciaDestinoId { get; set; }
        public long? TipoCbuOrigenId { get; set; }
        public string CbuOrigen { get; set; }
        public long? TipoCbuDestinoId { get; set; }
        public string CbuDestino { get; set; }
        public long? BeneficiarioTipoIdentificacionId { get; set; }
        public string BeneficiarioIdentificacion { get; set; }
        /// <summary>
        /// A nullable byte. Null is stored when no beneficiary person type is given.
        /// </summary>
        public byte? BeneficiarioPersonType { get; set; }
        public string BeneficiarioDenominacion { get; set; }
        public string Dispositivo { get; set; }
        public string DispositivoIP { get; set; }
        public long? ProductoTarjetaId { get; set; }
        public long? ProductoPrestamoId { get; set; }
        public decimal? Capital { get; set; }
        public decimal? Interes { get; set; }
        public decimal? Iva { get; set; }
        public string Comentarios { get; set; }

        /// <summary>
        /// EF ignores this property. Reads and writes go to FechaOperacion, and the module's mapper
        /// takes Fecha from here.
        /// </summary>
        [NotMapped]
        public DateTime OperationDate { get => FechaOperacion; set => FechaOperacion = value; }
    }

    /// <summary>
    /// The detail of a banking operation (same Id): its amount.
    /// </summary>
    public class SosBankingOperacionDetalle : Entity<string>, IMustHaveTenant
    {
        /// <summary>
        /// Through IMustHaveTenant, ABP's tenant filter restricts queries to the current tenant's
        /// details.
        /// </summary>
        public int TenantId { get; set; }

        /// <summary>
        /// Null when the detail carries no amount.
        /// </summary>
        public decimal? Monto { get; set; }
    }
}
