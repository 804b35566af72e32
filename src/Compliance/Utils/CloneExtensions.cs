using System;
using System.Collections;
using System.Linq;

namespace Peltafen.Compliance.Utils
{
    public static class CloneExtensions
    {
        /// <summary>
        /// Copies every readable property of source to the writable property of the same name of a
        /// new T, where the value fits the target's type (a nullable and its underlying type fit);
        /// a related object goes into the target's own class the same way (a Person into a PersonDto2).
        /// </summary>
        public static T ShallowCloneTo<T>(this object source) where T : new()
        {
            return (T)ShallowCloneTo(source, typeof(T));
        }

        private static object ShallowCloneTo(object source, Type targetClass)
        {
            var target = Activator.CreateInstance(targetClass);
            var sourceProperties = source.GetType().GetProperties().Where(p => p.CanRead).ToDictionary(p => p.Name);
            foreach (var property in targetClass.GetProperties().Where(p => p.CanWrite))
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
                else if (targetType.IsClass && !typeof(IEnumerable).IsAssignableFrom(targetType) && targetType.GetConstructor(Type.EmptyTypes) != null)
                {
                    property.SetValue(target, ShallowCloneTo(value, targetType));
                }
            }
            return target;
        }
    }
}
