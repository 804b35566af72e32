namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// The kind of value an accumulator holds.
    /// </summary>
    public enum SosValueType
    {
        Cred,
        Debt,
        Out,
        Off
    }
}
