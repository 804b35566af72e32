/*
 * Carries one captured concesionarios operation into the data services, which copy it onto the
 * stored operation record.
 */
using System;

using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    public class SosConcesionariosOperacionDataModel : DataModel
    {
        public string Id { get; set; }
        public int TenantId { get; set; }

        public bool EsManual { get; set; }

        /// <summary>
        /// The expansion fields are copied unchanged onto the stored record.
        /// </summary>
        public int Expansion { get; set; }
        public string ExpansionFromId { get; set; }
        public string ExpansionConfig { get; set; }

        public string AcumulatorInfo { get; set; }

        public string AlertConfigurations { get; set; }

        public string OperacionNro { get; set; }
        public long OperacionTipoId { get; set; }
        public DateTime FechaOperacion { get; set; }
        public DateTime FechaInformacion { get; set; }
        public long PersonId { get; set; }
        public long? CuentaId { get; set; }
        public long? ProductoId { get; set; }
        /// <summary>
        /// The currency id, operation and local amounts and the coefficient are copied to the
        /// stored record as they are.
        /// </summary>
        public long MonedaOperacionId { get; set; }

        public decimal MontoMonedaOperacion { get; set; }
        public decimal MontoMonedaLocal { get; set; }
        public double Coeficiente { get; set; }

        /// <summary>
        /// The company is always set, while branch, counterpart, account and product may be null.
        /// </summary>
        public int EmpresaTransaccionId { get; set; }
        public int? SucursalTransaccionId { get; set; }

        public long? PersonIntervinienteId { get; set; }

        public string Dominio { get; set; }

        /// <summary>
        /// Nullable invoice and payment fields are optional capture columns.
        /// </summary>
        public DateTime? FechaFactura { get; set; }
        public string NumeroFactura { get; set; }
        public string NumeroRecibo { get; set; }
        public decimal? MontoFactura { get; set; }
        public decimal? MontoCheque { get; set; }
        public decimal? MontoDeposito { get; set; }
        public decimal? MontoEfectivo { get; set; }
        public decimal? MontoFinanciado { get; set; }
        public decimal? MontoTomaUsado { get; set; }
        public decimal? MontoTransferencia { get; set; }

        public string Comentarios { get; set; }

        /// <summary>
        /// Upsert stores its own BuildBRI result as the identifier, not this property. The three
        /// rule flags are copied.
        /// </summary>
        public string BusinessRulesIdentfier { get; set; }
        public bool SkipBusinessRules0 { get; set; }
        public bool BusinessRules0 { get; set; }
        public bool BusinessRules1 { get; set; }

        /// <summary>
        /// Kept as the record's creation data, while modification time is stamped at save.
        /// </summary>
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }
    }
}
