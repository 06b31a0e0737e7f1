using System;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// The workspace Record
    /// History: 14.0, added PreviousRevision
    /// History: 15.0, added CustomdataChangeTicket
    /// </summary>
    public class WorkspaceRecordV15 : WorkspaceRecordV14
    {
        /// <summary>
        /// Compared on custom data updates; a workspace's custom data changes only when the caller
        /// presents the current ticket.
        /// </summary>
        public Guid CustomdataChangeTicket { get; set; }
    }

}
