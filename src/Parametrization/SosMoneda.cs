using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A currency of the tenant (a descriptive); MonedaLocalId is the local currency it converts to.
    /// </summary>
    public class SosMoneda : Descriptive
    {
        public long MonedaLocalId { get; set; }

        public string Guid { get; set; }

        /// <summary>
        /// The currency's code number.
        /// </summary>
        public int MonedaId { get; set; }

        public string Ratio { get; set; }
    }
}
