/*
 * An operation with Psp payment fields: payment mode, channel, activity, card, origin and
 * destination countries, tax ids, CBUs and CBU types. As a SosOperacion it works with
 * SosOperacionListView.From, but that projection reads none of these extra fields.
 */
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Psp
{
    public class SosPspOperacion : SosOperacion
    {
        public long? ModalidadPagoId { get; set; }
        public long? CanalOperacionId { get; set; }
        public long? ActividadPersonaId { get; set; }
        public string TarjetaNro { get; set; }
        public long? PaisOrigenId { get; set; }
        public long? PaisDestinoId { get; set; }
        public string IdTributariaOrigen { get; set; }
        public string IdTributariaDestino { get; set; }
        public string CbuOrigen { get; set; }
        public string CbuDestino { get; set; }
        public long? TipoCbuOrigenId { get; set; }
        public long? TipoCbuDestinoId { get; set; }
    }
}
