using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Capture
{
    /// <summary>
    /// A capture profile, as the host's configuration lists them (section CaptureProfiles).
    /// </summary>
    public class CaptureProfileIdentifier
    {
        public string Identifier { get; set; }

        public string Key { get; set; }

        public List<string> BusinessRuleKeys { get; set; } = new List<string>();
    }
}
