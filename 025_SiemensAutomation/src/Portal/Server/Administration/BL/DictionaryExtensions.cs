/*
 * Lookup helpers for IDictionary. GetOrAdd runs a factory only when the key is missing and stores
 * the result. GetOrDefault returns a fallback value and never stores it. The overload whose
 * factory takes no arguments wraps that factory in a lambda that ignores the key and calls the
 * key-aware overload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Siemens.Automation.Portal.Server.Administration.BL
{
    public static class DictionaryExtensions
    {
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "No need to check argument for null in extensions methods")]
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> factory)
        {
            return dictionary.GetOrAdd(key, _ => factory());
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "No need to check argument for null in extensions methods")]
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            TValue value;
            // A hit returns the stored value even when it is null, so a cached null is never
            // recomputed.
            if (dictionary.TryGetValue(key, out value))
            {
                return value;
            }

            // If factory throws, nothing is added. Its result, null included, is stored under key
            // before it is returned.
            value = factory(key);
            dictionary.Add(key, value);

            return value;
        }

		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue @default)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException(nameof(dictionary));
			}

			// A missing key leaves the dictionary unchanged. For example, an empty map with
			// default 5 returns 5 and still has zero entries.
			if (dictionary.ContainsKey(key))
			{
				return dictionary[key];
			}

			return @default;
		}
	}
}
