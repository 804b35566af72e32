/*
 * Holds one Alyc operation as a flat record for the generic data layer. It covers identity and
 * tenant, expansion settings, accumulator and alert settings, the operation's dates, person and
 * account, amounts in the operation and local currency, where it was transacted, and business rule
 * flags.
 */
using System;
using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.SosModule.Alyc
{
    public class SosAlycOperacionDataModel : DataModel
    {
        /// <summary>
        /// The key is a string, unlike the long ids of the related lookup rows.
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
        /// <summary>
        /// Non-nullable ids such as OperacionTipoId, PersonId, CuentaId, MonedaOperacionId and
        /// EmpresaTransaccionId default to 0 when not set, while the nullable ones stay null.
        /// </summary>
        public long OperacionTipoId { get; set; }
        public DateTime FechaOperacion { get; set; }
        public DateTime FechaInformacion { get; set; }
        public DateTime FechaConcertacion { get; set; }
        public DateTime FechaLiquidacion { get; set; }
        public long? BoletoId { get; set; }
        public long PersonId { get; set; }
        public long CuentaId { get; set; }
        public long? ProductoId { get; set; }
        public long? OrigenFondosId { get; set; }
        public long? ModalidadPagoId { get; set; }
        public long? OficialCuentaUserId { get; set; }
        public long MonedaOperacionId { get; set; }
        /// <summary>
        /// Both amounts are decimal, while Coeficiente below is a nullable double.
        /// </summary>
        public decimal MontoMonedaOperacion { get; set; }
        public decimal MontoMonedaLocal { get; set; }
        public double? Coeficiente { get; set; }
        public int EmpresaTransaccionId { get; set; }
        public int? SucursalTransaccionId { get; set; }
        public long? PaisTransaccionId { get; set; }
        public string CodigoSwift { get; set; }
        public string BancoCorresponsal { get; set; }
        public string BancoGirado { get; set; }
        public string Cotizacion { get; set; }
        public string BeneficiarioIdentification { get; set; }
        public long? BeneficiarioIdentificationTypeId { get; set; }
        public string BusinessRulesIdentfier { get; set; }
        public bool SkipBusinessRules0 { get; set; }
        public bool BusinessRules0 { get; set; }
        public bool BusinessRules1 { get; set; }
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }
    }
}
