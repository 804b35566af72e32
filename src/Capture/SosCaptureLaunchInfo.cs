namespace Peltafen.Compliance.SosModule.Capture
{
    /// <summary>
    /// Arguments of the ABP jobs that launch a capture configuration's job.
    /// </summary>
    public class SosCaptureLaunchInfo
    {
        public long CaptureConfigIdentifierId { get; set; }

        public string SosPostBackUrlPostProcessed { get; set; }

        public string SosPostBackUrlFileCopy { get; set; }

        public bool UseSosWorkProcessControl { get; set; }
    }
}
