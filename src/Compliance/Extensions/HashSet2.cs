using System.Collections.Generic;

namespace Peltafen.Compliance.Extensions
{
    /// <summary>
    /// A set filled from a sequence, which it enumerates once.
    /// </summary>
    public class HashSet2<T> : HashSet<T>
    {
        public HashSet2(IEnumerable<T> items) : base(items)
        {
        }
    }
}
