/*
 * Holds lock state in memory as a dictionary from object Guid to LockValue, with lookups by
 * workspace and removal. None of its queries copy the dictionary; they enumerate it lazily. There
 * is no synchronization, so callers must serialize all access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Portal.Project.Server.Locking
{
    internal class LockRepository : ILockRepository
    {
        readonly Dictionary<Guid, LockValue> m_Dictionary;

        public LockRepository()
        {
            m_Dictionary = new Dictionary<Guid, LockValue>();
        }

        public void AddOrUpdate(Guid key, LockValue value)
        {
            // The indexer replaces any existing value for the key instead of throwing on a
            // duplicate.
            m_Dictionary[key] = value;
        }

        public IEnumerable<Guid> GetGuids(int workspaceId)
        {
            // The workspace id is narrowed to a byte. In an unchecked context, 256 becomes 0, so
            // an id above 255 matches a different workspace.
            return from pair in m_Dictionary
                   where pair.Value.Contains((byte)workspaceId)
                   select pair.Key;
        }

        public IEnumerable<Guid> GetAllGuids()
        {
            return from pair in m_Dictionary
                   select pair.Key;
        }

        public bool TryGetInfo(Guid key, out LockValue value)
        {
            return m_Dictionary.TryGetValue(key, out value);
        }

        public long ItemCount
        {
            get { return m_Dictionary.Count; }
        }

        public bool Remove(Guid key)
        {
            return m_Dictionary.Remove(key);
        }
    }
}
