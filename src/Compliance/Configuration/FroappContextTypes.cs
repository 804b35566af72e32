namespace Peltafen.Compliance.Configuration
{
    /// <summary>
    /// What a capture configuration captures.
    /// </summary>
    public enum FroappContextTypes
    {
        Operation = 1
    }
}
