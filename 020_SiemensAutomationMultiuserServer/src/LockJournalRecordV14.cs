/*
 * Holds one lock journal entry: its journal position, the locked object's id, its revision and the
 * workspace ids, which storage packs into one blob.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class LockJournalRecordV14
    {
        public long Position { get; set; }
        public Guid ObjectId { get; set; }
        public int Revision { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1819", Justification = "Array is sufficient here.")]
        public int[] WorkspaceIds { get; set; }
    }
}
