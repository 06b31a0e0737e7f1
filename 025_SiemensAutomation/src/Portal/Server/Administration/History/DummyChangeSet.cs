/*
 * Placeholder change set that carries only a revision number and reports no changes.
 */
using System.Collections.Generic;
using System.Linq;

using Siemens.Automation.Multiuser.Administration;

namespace Siemens.Automation.Portal.Server.Administration.History
{
    public class DummyChangeSet : IChangeSet
    {
        public int Revision { get; }

        public IEnumerable<IChange> Changes
        {
            // A new empty sequence is returned on each read, and no server call is made.
            get { return Enumerable.Empty<IChange>(); }
        }

        public DummyChangeSet(int revision)
        {
            Revision = revision;
        }
    }
}
