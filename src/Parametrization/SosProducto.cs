using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A product of the tenant (a descriptive).
    /// </summary>
    public class SosProducto : Descriptive
    {
    }
}
