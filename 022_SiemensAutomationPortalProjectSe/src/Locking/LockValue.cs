/*
 * Set of workspace ids packed into one 64-bit mask, together with a revision number; id n occupies
 * bit n-1. Add and Remove report whether the set changed, CanLock tells whether a workspace may
 * take the lock, and the implicit conversion exposes the raw mask. Because this is a struct,
 * changes made through a copy leave the original untouched.
 */
using System.Collections;
using System.Collections.Generic;

namespace Siemens.Automation.Portal.Project.Server.Locking
{
    internal struct LockValue
    {
        private long m_Bitmask;
        private int m_Revision;

        public int Revision
        {
            get { return m_Revision; }
            set { m_Revision = value; }
        }

        public LockValue(int revision, IEnumerable<int> ids)
            :this(revision, Encode(ids))
        {
        }

        private LockValue(int revision, long bitmask)
        {
            m_Revision = revision;
            m_Bitmask = bitmask;
        }

        public bool Contains(int workspaceId)
        {
            var mask = GetMask(workspaceId);
            return (m_Bitmask & mask) != 0;
        }

        public bool Add(int workspaceId)
        {
            var mask = GetMask(workspaceId);
            if (Contains(workspaceId))
            {
                return false;
            }

            m_Bitmask |= mask;
            return true;
        }

        public bool Remove(int workspaceId)
        {
            var mask = GetMask(workspaceId);
            if (!Contains(workspaceId))
            {
                return false;
            }

            m_Bitmask &= ~mask;
            return true;
        }

        private static long GetMask(int workspaceId)
        {
            // Id 1 maps to bit 0 and id 64 to bit 63. C# masks long shift counts to six bits, so
            // ids outside 1..64 wrap onto those bits.
            return 1L << workspaceId-1;
        }

        public IEnumerable<int> GetIds()
        {
            for (var i = 0; i < 64; i++)
            {
                if (this.Contains(i))
                {
                    yield return i;
                }
            }
        }

        public static long Encode(IEnumerable<int> workspaceIds)
        {
            long result = 0;
            foreach (var id in workspaceIds)
            {
                var mask = GetMask(id);
                result |= mask;
            }
            return result;
        }

        public bool CanLock(int workspaceId)
        {
            var mask = GetMask(workspaceId);
            var result = (m_Bitmask | mask);
            // True when the mask is empty or holds only this id. For id 3 the mask is 4, so a
            // stored 4 gives true and 5 gives false.
            return result == mask;
        }

        public static implicit operator long (LockValue value)
        {
            return value.m_Bitmask;
        }
    }
}
