using System.Collections.Generic;
using Peltafen.Compliance.Data.Rules;

namespace Peltafen.Compliance.Data.Segments
{
    /// <summary>
    /// A segment of the rules: its rule predicates.
    /// </summary>
    public class Segment
    {
        public List<SegmentPredicate> Predicates { get; set; }
    }

    public class SegmentPredicate
    {
        public RulePredicate RulePredicate { get; set; }
    }
}
