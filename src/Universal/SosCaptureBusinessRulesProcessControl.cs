using System.Collections.Generic;
using Peltafen.Compliance.Data.Capture;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// One operation of a capture going through the business rules: the import configuration it
    /// came with (Ic) and its id (Bri).
    /// </summary>
    public class SosCaptureBusinessRulesProcessControl
    {
        public ImportConfiguration Ic { get; set; }

        public string Bri { get; set; }

        public int TenantId { get; set; }

        public List<AcumulatorToProcess> AcumulatorsToProcess { get; set; } = new List<AcumulatorToProcess>();

        /// <summary>
        /// An accumulator the operation adds to.
        /// </summary>
        public class AcumulatorToProcess
        {
            public string AcumulatorId { get; set; }

            public string OperationId { get; set; }
        }
    }
}
