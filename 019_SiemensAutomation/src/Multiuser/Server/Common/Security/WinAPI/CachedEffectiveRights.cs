/*
 * Decorator over another IEffectiveRights that memoizes each lookup result, hits and misses alike,
 * in a thread-safe dictionary. Keys are "name:" plus the identity name or "sid:" plus the SID
 * string, so the two lookups never share an entry. EvictCache clears this dictionary and then the
 * inner cache. Dispose only disposes the inner instance and leaves the dictionary as it is.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security.WinAPI
{
    /// <summary>
    /// Keeps the rights found per account until the cache is evicted.
    /// </summary>
    public class CachedEffectiveRights : IEffectiveRights
    {
        private readonly IEffectiveRights m_Inner;
        private readonly ConcurrentDictionary<string, Tuple<bool, FileSystemRights>> m_Cache = new ConcurrentDictionary<string, Tuple<bool, FileSystemRights>>();

        public CachedEffectiveRights(IEffectiveRights inner)
        {
            m_Inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        public DirectoryInfo GetDirectoryInfo() => m_Inner.GetDirectoryInfo();

        public void EvictCache()
        {
            m_Cache.Clear();
            m_Inner.EvictCache();
        }

        public bool TryGetByIdentity(WindowsIdentity identity, out FileSystemRights rights)
        {
            if (identity == null) { throw new ArgumentNullException(nameof(identity)); }
            // A miss is stored as (false, 0), so it is not retried until EvictCache. Under
            // contention GetOrAdd may run the factory more than once, but only one result is kept.
            var entry = m_Cache.GetOrAdd("name:" + identity.Name, _ => m_Inner.TryGetByIdentity(identity, out var r) ? Tuple.Create(true, r) : Tuple.Create(false, (FileSystemRights)0));
            rights = entry.Item2;
            return entry.Item1;
        }

        public bool TryGetBySid(SecurityIdentifier sid, out FileSystemRights rights)
        {
            if (sid == null) { throw new ArgumentNullException(nameof(sid)); }
            // Same caching as above; the "sid:" prefix keeps SID keys apart from name keys.
            var entry = m_Cache.GetOrAdd("sid:" + sid.Value, _ => m_Inner.TryGetBySid(sid, out var r) ? Tuple.Create(true, r) : Tuple.Create(false, (FileSystemRights)0));
            rights = entry.Item2;
            return entry.Item1;
        }

        public void Dispose()
        {
            m_Inner.Dispose();
        }
    }
}
