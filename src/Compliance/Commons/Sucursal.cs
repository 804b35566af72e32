namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// A branch of the tenant (a descriptive).
    /// </summary>
    public class Sucursal : Descriptive
    {
    }
}
