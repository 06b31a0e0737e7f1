using System;
using System.Collections.Generic;

namespace Siemens.Automation.Portal.Project.Server.Locking
{
    /// <summary>
    /// The lock table: per object its holders and revision.
    /// </summary>
    internal interface ILockRepository
    {
        void AddOrUpdate(Guid key, LockValue value);

        IEnumerable<Guid> GetGuids(int workspaceId);

        IEnumerable<Guid> GetAllGuids();

        bool TryGetInfo(Guid key, out LockValue value);

        long ItemCount { get; }

        bool Remove(Guid key);
    }
}
