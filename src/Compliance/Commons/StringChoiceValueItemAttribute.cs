using System;
using System.Collections.Generic;
using System.Linq;
using Abp;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// The choices a string member takes: each value with its display name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class StringChoiceValueItemAttribute : Attribute
    {
        public StringChoiceValueItemAttribute(params string[] values)
        {
            Choices = values.Select(v => new NameValue(v, v)).ToList();
        }

        public List<NameValue> Choices { get; }
    }
}
