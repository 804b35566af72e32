using System;
using System.Globalization;

namespace Peltafen.Compliance
{
    public static class DevelopmentHelper
    {
        /// <summary>
        /// The value as a T (invariant culture); null gives T's default.
        /// </summary>
        public static T ConvertTo<T>(object value) => value == null ? default : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
}
