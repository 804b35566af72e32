using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Alyc
{
    public class SosAlycOperacion : SosOperacion
    {
    }
}
