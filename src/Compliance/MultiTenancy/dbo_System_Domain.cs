namespace Peltafen.Compliance.MultiTenancy
{
    /// <summary>
    /// The system's domain in configuration: Name is the entry holding the tenancy name of the
    /// tenant the agent's jobs work for.
    /// </summary>
    public static class dbo_System_Domain
    {
        public const string Name = "System_Domain:Name";
    }
}
