namespace Peltafen.Compliance.SosModule.Governance
{
    /// <summary>
    /// The states of an operation's processing.
    /// </summary>
    public enum EstadosDeProceso
    {
        None,
        Completed
    }
}
