/*
 * Holds an object id, a revision and workspace ids, like a journal record but without a journal
 * position.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class LockRecordV14
    {
        public Guid ObjectId { get; set; }
        public int Revision { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1819", Justification = "Array is sufficient here.")]
        public int[] WorkspaceIds { get; set; }
    }
}
