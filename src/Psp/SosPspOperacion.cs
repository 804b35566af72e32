using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Psp
{
    public class SosPspOperacion : SosOperacion
    {
    }
}
