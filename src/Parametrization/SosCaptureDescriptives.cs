using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// The tenant's lists (descriptives) a trade ticket (boleto) refers to.
    /// </summary>
    public class ApproxLocation : Descriptive
    {
    }

    public class BicAddressType : Descriptive
    {
    }

    public class DespachoConcepto : Descriptive
    {
    }

    public class LiquidacionConcepto : Descriptive
    {
    }

    public class DespachoEgreso : Descriptive
    {
    }

    public class OrigenFondos : Descriptive
    {
    }
}
