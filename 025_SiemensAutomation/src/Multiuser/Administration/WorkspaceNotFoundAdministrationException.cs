/*
 * Gives AdministrationException a subtype with no data of its own; all four constructors hand
 * their arguments to the base class unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Administration
{
    [Serializable]
    public class WorkspaceNotFoundAdministrationException : AdministrationException
    {
        public WorkspaceNotFoundAdministrationException() { }
        public WorkspaceNotFoundAdministrationException(string message) : base(message) { }
        public WorkspaceNotFoundAdministrationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Being protected, this constructor lets both the serialization machinery and derived
        /// exception types chain to it.
        /// </summary>
        protected WorkspaceNotFoundAdministrationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
