using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Parameterization.Geo;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A currency of the tenant (a descriptive); MonedaLocalId is the local currency it converts to.
    /// </summary>
    public class SosMoneda : Descriptive
    {
        public long MonedaLocalId { get; set; }

        public string CodigoMoneda { get; set; }

        public string NombreMoneda { get; set; }

        public decimal CotizacionMoneda { get; set; }

        public bool IsActive { get; set; }

        public long? CountryId { get; set; }

        public Country Country { get; set; }

        public string Guid { get; set; }

        /// <summary>
        /// The currency's code number.
        /// </summary>
        public int MonedaId { get; set; }

        public string Ratio { get; set; }
    }
}
