/*
 * Extends SosOperacion with the Alyc operation's fields. FechaConcertacion and FechaLiquidacion
 * are required dates. Nullable ids refer to related records, and CodigoSwift, the bank names,
 * Cotizacion and the beneficiary identification are held as free text.
 */
using System;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Alyc
{
    public class SosAlycOperacion : SosOperacion
    {
        public DateTime FechaConcertacion { get; set; }
        public DateTime FechaLiquidacion { get; set; }
        public long? BoletoId { get; set; }
        public long? OrigenFondosId { get; set; }
        public long? ModalidadPagoId { get; set; }
        public long? OficialCuentaUserId { get; set; }
        public long? PaisTransaccionId { get; set; }
        public string CodigoSwift { get; set; }
        public string BancoCorresponsal { get; set; }
        public string BancoGirado { get; set; }
        /// <summary>
        /// Cotizacion is held as text, not as a number.
        /// </summary>
        public string Cotizacion { get; set; }
        public string BeneficiarioIdentification { get; set; }
        public long? BeneficiarioIdentificationTypeId { get; set; }
    }
}
