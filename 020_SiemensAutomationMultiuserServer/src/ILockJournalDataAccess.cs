/*
 * Reads and appends lock-journal records by position and lists the object Guids that are newer
 * than a revision. Flatten takes a full record set and returns min/max position info.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface ILockJournalDataAccess
    {
        IEnumerable<LockJournalRecordV14> GetAll();

        IEnumerable<LockJournalRecordV14> GetFrom(long position, int numberOfRowsToRead);

        IEnumerable<Guid> GetNewerThan(int revision);

        long Append(LockJournalRecordV14[] lockDataArray);

        LockJournalMinMaxPositionInfo Flatten(IEnumerable<LockJournalRecordV14> allLockData);
    }
}
