namespace Peltafen.Compliance.SosModule.Capture
{
    /// <summary>
    /// What a capture brings in; it names the capture's jobs and folders.
    /// </summary>
    public enum SosCaptureEntityKinds
    {
        Operation
    }
}
