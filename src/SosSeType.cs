namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// The kinds of SE an operation adds to accumulators.
    /// </summary>
    public enum SosSeType
    {
        SosOperationalAlertCreated
    }
}
