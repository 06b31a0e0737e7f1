/*
 * Adds a get-or-add helper to any IDictionary. An existing value is returned unchanged; otherwise
 * the factory runs once and its result is stored under the key.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.Common.Utilities
{
   public static class DictionaryExtensions
   {
      public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> factory)
      {
         return GetOrAdd(dictionary, key, _ => { return factory(); });
      }

      public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> factory)
      {
         if (factory == null)
         {
            throw new ArgumentNullException(nameof(factory));
         }

         TValue value;
         if (dictionary.TryGetValue(key, out value))
         {
            return value;
         }

         // The factory runs only on a miss. If it throws, nothing is added. Add can throw if the
         // factory itself inserted the same key.
         value = factory(key);
         dictionary.Add(key, value);
         return value;
      }
   }
}
