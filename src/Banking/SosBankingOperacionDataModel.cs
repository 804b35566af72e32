/*
 * Holds one banking operation as a mutable record that inherits from DataModel and carries only
 * auto-properties, with no logic of its own. Outside code sets and reads every value, and no
 * property checks or derives another, so consistency between fields, such as the two amounts or
 * the origin and destination pairs, is not enforced here.
 */
using System;
using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.SosModule.Banking
{
    public class SosBankingOperacionDataModel : DataModel
    {
        /// <summary>
        /// A string key, unlike the long Id of SosProductoPrestamoDataModel, so keys of the two
        /// models cannot be compared as numbers.
        /// </summary>
        public string Id { get; set; }
        public int TenantId { get; set; }
        public bool EsManual { get; set; }
        public int Expansion { get; set; }
        /// <summary>
        /// ExpansionFromId has the same string type as Id.
        /// </summary>
        public string ExpansionFromId { get; set; }
        /// <summary>
        /// These stay raw strings; the model parses nothing, so their format is set entirely by
        /// whoever writes them.
        /// </summary>
        public string ExpansionConfig { get; set; }
        public string AcumulatorInfo { get; set; }
        public string AlertConfigurations { get; set; }
        public string OperacionNro { get; set; }
        public long OperacionTipoId { get; set; }
        /// <summary>
        /// Non-nullable dates default to DateTime.MinValue when left unset.
        /// </summary>
        public DateTime FechaOperacion { get; set; }
        public DateTime FechaInformacion { get; set; }
        public long PersonId { get; set; }
        /// <summary>
        /// Nullable ids keep "not set" (null) apart from 0, while non-nullable ones such as
        /// PersonId read as 0 when unset.
        /// </summary>
        public long? CuentaId { get; set; }
        public long? CuentaDestinoId { get; set; }
        public long? ProductoId { get; set; }
        public long? CanalOperacionId { get; set; }
        public long? ModalidadPagoId { get; set; }
        public long? OrigenFondosId { get; set; }
        public long? MotivoOperacionId { get; set; }
        public long? OficialCuentaUserId { get; set; }
        public long MonedaOperacionId { get; set; }
        /// <summary>
        /// Amounts are decimal but Coeficiente is double, and C# has no implicit conversion between
        /// them, so arithmetic mixing them needs an explicit cast.
        /// </summary>
        public decimal MontoMonedaOperacion { get; set; }
        public decimal MontoMonedaLocal { get; set; }
        public double Coeficiente { get; set; }
        public int EmpresaTransaccionId { get; set; }
        public int? SucursalTransaccionId { get; set; }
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
        /// byte? holds 0 to 255, or null.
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
        public string BusinessRulesIdentfier { get; set; }
        /// <summary>
        /// These flags default to false when unset.
        /// </summary>
        public bool SkipBusinessRules0 { get; set; }
        public bool BusinessRules0 { get; set; }
        public bool BusinessRules1 { get; set; }
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }
    }
}
