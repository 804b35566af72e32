/*
 * Carries one operation's values as a DataModel: identity and expansion data, amounts in the
 * operation's currency and in local currency, the company and an optional branch, origin and
 * destination details, business-rule flags and creation audit fields. Nullable properties may be
 * left unset; the others hold their type's default value when not assigned.
 */
using System;

using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.SosModule.Psp
{
    public class SosPspOperacionDataModel : DataModel
    {
        // Obtenido de las columnas principales de la operación
        public string Id { get; set; }
        public int TenantId { get; set; }
        public bool EsManual { get; set; }
        public int Expansion { get; set; }
        public string ExpansionFromId { get; set; }
        public string ExpansionConfig { get; set; }
        public string AcumulatorInfo { get; set; }
        public string AlertConfigurations { get; set; }

        // Columnas del módulo SOS Core que fueron transformadas 
        public string OperacionNro { get; set; }
        public long OperacionTipoId { get; set; }
        /// <summary>
        /// A DateTime that is never assigned keeps DateTime.MinValue rather than null.
        /// </summary>
        public DateTime FechaOperacion { get; set; }
        public DateTime FechaInformacion { get; set; }
        public long PersonId { get; set; }
        public long? CuentaId { get; set; }
        public long? ProductoId { get; set; }
        public long? ModalidadPagoId { get; set; }
        public long? CanalOperacionId { get; set; }
        public long? ActividadPersonaId { get; set; }

        public long MonedaOperacionId { get; set; }
        public decimal MontoMonedaOperacion { get; set; }
        public decimal MontoMonedaLocal { get; set; }
        public double? Coeficiente { get; set; }

        /// <summary>
        /// The company id is a non-nullable int, so an unset value reads as 0, while the branch id
        /// can be null.
        /// </summary>
        public int EmpresaTransaccionId { get; set; }
        public int? SucursalTransaccionId { get; set; }

        // Columnas adicionales del módulo SOS Core
        public string TarjetaNro { get; set; }
        public long? PaisOrigenId { get; set; }
        public long? PaisDestinoId { get; set; }
        public string IdTributariaOrigen { get; set; }
        public string IdTributariaDestino { get; set; }
        public string CbuOrigen { get; set; }
        public string CbuDestino { get; set; }
        public long? TipoCbuOrigenId { get; set; }
        public long? TipoCbuDestinoId { get; set; }

        // Columnas adicionales que puede recibir el sistema
        public string BusinessRulesIdentfier { get; set; }
        public bool SkipBusinessRules0 { get; set; }
        public bool BusinessRules0 { get; set; }
        public bool BusinessRules1 { get; set; }

        // Columnas adicionales que suministra el sistema
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// CreationTime is non-nullable, but CreatorUserId can stay null.
        /// </summary>
        public long? CreatorUserId { get; set; }

    } // Fin class
}
