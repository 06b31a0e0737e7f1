/*
 * Exception for a missing workspace that can carry the workspace's integer id, alongside the usual
 * message, inner-exception and serialization constructors.
 */
using System;


namespace Siemens.Automation.Multiuser.Server.DataAccess {
    public class WorkspaceNotFoundException : Exception {

        public int WorkspaceId { get; private set; }

        public WorkspaceNotFoundException() {
        }

        public WorkspaceNotFoundException(string message) : base(message) {
        }

        public WorkspaceNotFoundException(int workspaceId) {
            this.WorkspaceId = workspaceId;
        }

        /// <summary>
        /// Chains to the two-argument constructor with an empty message, so Message is empty rather
        /// than the default Exception text.
        /// </summary>
        public WorkspaceNotFoundException(Exception inner) : this(string.Empty, inner) {
        }

        public WorkspaceNotFoundException(string message, Exception inner) : base(message, inner) {
        }

        /// <summary>
        /// Called by the runtime during deserialization; the attribute demands
        /// serialization-formatter permission from callers.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected WorkspaceNotFoundException(
          System.Runtime.Serialization.SerializationInfo serializationInfo, 
          System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext) {
        }
    }
}
