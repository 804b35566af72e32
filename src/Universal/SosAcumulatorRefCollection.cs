using System.Collections.Generic;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// What an operation added to accumulators.
    /// </summary>
    public class SosAcumulatorRefCollection : List<SosSubAcumulator>
    {
    }
}
