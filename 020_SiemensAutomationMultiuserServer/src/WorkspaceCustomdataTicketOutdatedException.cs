/*
 * Exception type that can carry the integer id of a workspace, which only the int constructor
 * sets; the other constructors follow the standard Exception pattern for message, inner exception
 * and serialization.
 */
using System;


namespace Siemens.Automation.Multiuser.Server.DataAccess {
    public class WorkspaceCustomdataTicketOutdatedException : Exception {

        /// <summary>
        /// Stays 0 unless the int constructor is used, because no other constructor assigns it.
        /// </summary>
        public int WorkspaceId { get; private set; }

        public WorkspaceCustomdataTicketOutdatedException() {
        }

        public WorkspaceCustomdataTicketOutdatedException(string message) : base(message) {
        }

        /// <summary>
        /// Passes no message to the base, so Message holds the default text supplied by Exception.
        /// </summary>
        public WorkspaceCustomdataTicketOutdatedException(int workspaceId) {
            this.WorkspaceId = workspaceId;
        }

        public WorkspaceCustomdataTicketOutdatedException(Exception inner) : this(string.Empty, inner) {
        }

        public WorkspaceCustomdataTicketOutdatedException(string message, Exception inner) : base(message, inner) {
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected WorkspaceCustomdataTicketOutdatedException(
          System.Runtime.Serialization.SerializationInfo serializationInfo,
          System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext) {
        }
    }
}
