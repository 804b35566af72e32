using System;
using System.Linq;

namespace Peltafen.Compliance.Utils
{
    public static class CloneExtensions
    {
        /// <summary>
        /// Copies every readable property of source to the writable property of the same name of a
        /// new T, where the value fits the target's type (a nullable and its underlying type fit).
        /// </summary>
        public static T ShallowCloneTo<T>(this object source) where T : new()
        {
            var target = new T();
            var sourceProperties = source.GetType().GetProperties().Where(p => p.CanRead).ToDictionary(p => p.Name);
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                if (!sourceProperties.TryGetValue(property.Name, out var sourceProperty))
                {
                    continue;
                }
                var value = sourceProperty.GetValue(source);
                var targetType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (value == null || targetType.IsInstanceOfType(value))
                {
                    property.SetValue(target, value);
                }
            }
            return target;
        }
    }
}
