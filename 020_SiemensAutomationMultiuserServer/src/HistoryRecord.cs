/*
 * Data holder for one history entry: revision, workspace id, custom data text and the Guids
 * involved, exposed as a plain array.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class HistoryRecord
    {
        public int Revision { get; set; }

        public int WorkspaceId { get; set; }

        public string CustomData { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1819", Justification = "Array is sufficient here.")]
        public Guid[] Guids { get; set; }
    }
}
