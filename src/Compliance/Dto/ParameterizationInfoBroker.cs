using System;
using System.Reflection;

namespace Peltafen.Compliance.Dto
{
    /// <summary>
    /// A parameterizable member (one carrying a StringChoiceValueItemAttribute) of a type.
    /// </summary>
    public class ParameterizationInfoBroker
    {
        public Type BaseClassType { get; set; }

        public MemberInfo MemberInfo { get; set; }
    }
}
