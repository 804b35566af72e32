using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A product of the tenant (a descriptive).
    /// </summary>
    public class SosProducto : Descriptive
    {
        /// <summary>
        /// Whether it is offered on capture grids.
        /// </summary>
        public bool EsCaptura { get; set; }

        public bool IsEnabled { get; set; } = true;
    }
}
