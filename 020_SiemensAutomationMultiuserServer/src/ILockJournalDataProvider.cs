/*
 * Counterpart of ILockJournalDataAccess, except that Append and Flatten return nothing. It also
 * adds TrySyncLockInfos, which reports a sync result from a journal position.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface ILockJournalDataProvider
    {
        IEnumerable<LockJournalRecordV14> GetAll();

        void Append(LockJournalRecordV14[] lockDataArray);

        LockJournalSyncResult TrySyncLockInfos(long fromJournalPosition);

        IEnumerable<Guid> GetNewerThan(int revision);

        void Flatten(IEnumerable<LockJournalRecordV14> allLockData);
    }
}
