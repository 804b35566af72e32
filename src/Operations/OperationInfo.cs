/*
 * Holds one operation picked for deletion: its id, whether alerts point to it, and the accumulator
 * references read for it.
 */
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Operations
{
    public class OperationInfo
    {
        public string Id { get; set; }
        public bool InAlerts { get; set; }
        public SosAcumulatorRefCollection Acumulators { get; set; }
    } // Fin class
}
