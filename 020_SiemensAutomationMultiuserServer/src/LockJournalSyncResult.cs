/*
 * Carries one page of a journal sync: whether the start position was still covered, the records,
 * the position to resume from, and whether more follow.
 */
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class LockJournalSyncResult
    {
        public bool Succeed { get; set; }
        [SuppressMessage("Microsoft.Performance", "CA1819", Justification = "Array is sufficient here.")]
        public LockJournalRecordV14[] LockJournalInfos { get; set; }
        public long LastSyncPosition { get; set; }
        public bool HasMore { get; set; }
    }
}
