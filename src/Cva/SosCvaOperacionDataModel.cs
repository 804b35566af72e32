/*
 * Carries one captured CVA operation. It holds the operation's identity and tenant, expansion and
 * accumulator data, type, dates, person, amounts and currency. It also holds the transacting
 * company and branch, identification and province fields, vehicle details, comments, business-rule
 * flags and creation audit. It has no validation or behaviour of its own. Upsert in
 * SosCvaOperacionCaptureOnlyDataServices fills a blank Id and passes EmpresaTransaccionId and
 * SucursalTransaccionId to the business process.
 */
using System;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;
using static Peltafen.Compliance.SosModule.Operations.SosOperacion;

namespace Peltafen.Compliance.SosModule.Cva
{
    public class SosCvaOperacionDataModel : DataModel
    {
        /// <summary>
        /// Id is a string, so it can hold the 32-character Guid that Upsert generates when the id
        /// arrives blank.
        /// </summary>
        public string Id { get; set; }
        public int TenantId { get; set; }
        public bool EsManual { get; set; }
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
        /// <summary>
        /// Nullable ids mark optional references. Non-nullable ones such as PersonId and
        /// MonedaOperacionId default to 0 when unset, not to null.
        /// </summary>
        public long? CuentaId { get; set; }
        public long? ProductoId { get; set; }
        public long? OrigenFondosId { get; set; }
        public long ModalidadPagoId { get; set; }
        public long? CanalOperacionId { get; set; }
        public long MonedaOperacionId { get; set; }
        /// <summary>
        /// Both amounts are decimal while Coeficiente is double, so code that combines them needs
        /// an explicit conversion.
        /// </summary>
        public decimal MontoMonedaOperacion { get; set; }
        public decimal MontoMonedaLocal { get; set; }
        public double Coeficiente { get; set; }
        public int EmpresaTransaccionId { get; set; }
        /// <summary>
        /// SucursalTransaccionId may be null and is passed unchanged to the business process.
        /// </summary>
        public int? SucursalTransaccionId { get; set; }
        public long? IdentificacionConcesionarioId { get; set; }
        public long? ProvinciaConcesionarioId { get; set; }
        public long? VehiculoTipoId { get; set; }
        public string VehiculoModelo { get; set; }
        public string VehiculoVersion { get; set; }

        public string Comentarios { get; set; }

        public string BusinessRulesIdentfier { get; set; }
        public bool SkipBusinessRules0 { get; set; }
        public bool BusinessRules0 { get; set; }
        public bool BusinessRules1 { get; set; }

        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }
    }
}
