/*
 * Placeholder history entry, used for a revision number for which no history record came back. It
 * holds only the owning history and the revision number, and its change set is a DummyChangeSet
 * for that revision. Retain and release do nothing, notes are always empty and cannot be added,
 * and the comment reads as a failed check-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Portal.Server.Administration.History;

namespace Siemens.Automation.Multiuser.Administration.History
{
    public class DummyHistoryEntry : IHistoryEntry
    {
        public DummyHistoryEntry(IProjectHistory projectHistory, int revision)
        {
            ProjectHistory = projectHistory;
            Revision = revision;
        }

        public IProjectHistory ProjectHistory
        {
            get;
            private set;
        }

        public int Revision
        {
            get;
            private set;
        }

        public IChangeSet GetChangeSet()
        {
            return new DummyChangeSet(Revision);
        }

        public DateTime DateTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Does nothing: there is no stored revision state to retain or release.
        /// </summary>
        public void RetainRevision()
        {
        }

        public void ReleaseRevision()
        {
        }

        public Availability Availability
        {
            get;
            private set;
        }

        public void AddNote(string text)
        {
            // Consistent with CanAddNote returning false, every call throws
            // InvalidOperationException.
            throw new InvalidOperationException();
        }

        public IEnumerable<INote> GetNotes()
        {
            return Enumerable.Empty<INote>();
        }

        public bool CanAddNote
        {
            get
            {
                return false;
            }
        }

        public string ComputerName { get { return ""; } }
        public string UserName { get { return ""; } }
        public string Comment { get { return "Failed Check-in"; } }
        public string ProjectVersion { get; private set; }
    }
}
