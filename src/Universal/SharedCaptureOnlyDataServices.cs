using System;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// Captured persons, stored as the tenant's persons.
    /// </summary>
    public class PeopleCaptureOnlyDataServices : DataServices
    {
        protected override Type EntityType => typeof(Person);
    }

    /// <summary>
    /// Captured products.
    /// </summary>
    public class SosProductoCaptureOnlyDataServices : DataServices
    {
        protected override Type EntityType => typeof(SosProducto);
    }

    /// <summary>
    /// Captured operation types.
    /// </summary>
    public class SosTipoOperacionCaptureOnlyDataServices : DataServices
    {
        protected override Type EntityType => typeof(SosOperacionTipo);
    }

    /// <summary>
    /// Monitoring results.
    /// </summary>
    public class SosUniversalMonitoreoCaptureOnlyDataServices : DataServices
    {
        protected override Type EntityType => typeof(SosUniversalMonitoreo);
    }
}
