using Abp.Domain.Entities;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// The current value of a sequence of the platform, by its key.
    /// </summary>
    public class ComplianceFrameworkSequenceItem : Entity<long>
    {
        public string SequenceKey { get; set; }

        public string SequenceValue { get; set; }
    }
}
