/*
 * An operation that adds one nullable field, OficialCuentaUserId.
 */
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Sgr
{
    public class SosSgrOperacion : SosOperacion
    {
        public long? OficialCuentaUserId { get; set; }
    }
}
