/*
 * Caches one value per key together with an expiry time, which is creation time plus the timeout.
 * GetOrAdd returns the stored value until its expiry has passed, then rebuilds it with the
 * factory. The clock is injected so callers control what "now" means.
 */
using System;
using System.Collections.Concurrent;

namespace Siemens.Automation.Multiuser.Server.Common.Utilities
{
   /// <summary>
   /// Invalidates the cache entries after a timeout.
   /// </summary>
   public class TimeoutAwareDictionary<K, V>
   {
      private readonly TimeSpan m_Timeout;
      private readonly Func<DateTime> m_GetCurrentTime;
      private readonly ConcurrentDictionary<K, Tuple<DateTime, V>> m_Cache = new ConcurrentDictionary<K, Tuple<DateTime, V>>();

      public TimeoutAwareDictionary(TimeSpan timeout, Func<DateTime> getCurrentTime)
      {
         m_Timeout = timeout;
         m_GetCurrentTime = getCurrentTime;
      }

      public V GetOrAdd(K key, Func<K, V> valueFactory)
      {
         // One clock read per call serves both the expiry test and the new expiry time.
         DateTime now = m_GetCurrentTime();

         Tuple<DateTime, V> cacheEntry;
         // An entry stays valid while expiry >= now. With a 10 s timeout and creation at t=0, a
         // call at t=10 still hits; a call at t=11 rebuilds.
         if (!m_Cache.TryGetValue(key, out cacheEntry) || IsTimedOut(cacheEntry, now))
         {
            // ConcurrentDictionary may run these delegates on several threads at once. The update
            // delegate replaces whatever is stored, even an entry another thread has just
            // refreshed.
            cacheEntry = m_Cache.AddOrUpdate(key,
                                             k => CreateCacheEntry(k, now.Add(m_Timeout), valueFactory),
                                             (k, oldValue) =>
                                                CreateCacheEntry(k, now.Add(m_Timeout), valueFactory));
         }

         return cacheEntry.Item2;
      }

      #region Private Auxiliary Methods

      public void Clear()
      {
         m_Cache.Clear();
      }

      // uses time passed instead of calling m_GetCurrentTime again
      private static bool IsTimedOut(Tuple<DateTime, V> cacheEntry, DateTime now)
      {
         return cacheEntry.Item1 < now;
      }

      private static Tuple<DateTime, V> CreateCacheEntry(K key, DateTime dateTime, Func<K, V> valueFactory)
      {
         return new Tuple<DateTime, V>(dateTime, valueFactory(key));
      }

      #endregion
   }
}
