/*
 * Reads the key strings that classes declare through attributes: the TypeKey attribute for
 * serializable objects and handlers, and the DeltaHandlerPattern attributes for handler path
 * patterns. Serializer writes the key returned here ahead of each object's properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    internal static class TypeKeyAndPatternAttributeExtension
    {
        /// <exception cref="InvalidOperationException">Type <typeparamref name="T"/> has undefined key.</exception>
        public static string GetTypeKey<T>()
            where T : ISerializableObject
        {
            // The constraint only limits callers; the lookup is the same reflection on typeof(T).
            return GetTypeKey(typeof(T));
        }

        /// <exception cref="InvalidOperationException">Type <typeparamref name="T"/> has undefined key.</exception>
        public static string GetHandlerTypeKey<T>()
            where T : IItemDeltaHandler
        {
            return GetTypeKey(typeof(T));
        }

        /// <exception cref="InvalidOperationException">Type <paramref name="type"/> has undefined key.</exception>
        public static string GetTypeKey(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            // TypeKeyAttribute is declared with Inherited = false, so a subclass without its own
            // attribute fails here even when its base class has one.
            var attr = Attribute.GetCustomAttribute(type, typeof(TypeKeyAttribute));
            if (attr == null)
            {
                throw new InvalidOperationException($"Type {type.FullName} do not declare [TypeKey(\"somekey\") custom attribute.");
            }

            return ((TypeKeyAttribute)attr).TypeKey;
        }

        /// <exception cref="InvalidOperationException">Type of <paramref name="fingerprint"/> has undefined key.</exception>
        public static string TypeKey(this ISerializableObject fingerprint)
        {
            if (fingerprint == null)
            {
                throw new ArgumentNullException(nameof(fingerprint));
            }

            // Uses the runtime type, so a derived instance reports the key of its own class.
            return GetTypeKey(fingerprint.GetType());
        }

        public static IEnumerable<string> GetHandlerPatterns(Type type)
        {
            // Every pattern attribute on the type is collected into a list; a type with none
            // yields an empty list rather than an exception.
            return Attribute.GetCustomAttributes(type, typeof(DeltaHandlerPatternAttribute)).Select(attribute => ((DeltaHandlerPatternAttribute)attribute).Pattern).ToList();
        }
    }
}
