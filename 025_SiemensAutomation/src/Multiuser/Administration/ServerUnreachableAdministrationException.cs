/*
 * Adds no members to AdministrationException; each constructor forwards to the matching base one,
 * so a catch block can tell this failure apart by its type alone.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Administration
{
    [Serializable]
    public class ServerUnreachableAdministrationException : AdministrationException
    {
        public ServerUnreachableAdministrationException() { }
        public ServerUnreachableAdministrationException(string message) : base(message) { }
        public ServerUnreachableAdministrationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Deserialization calls this constructor to rebuild the exception from stored data.
        /// </summary>
        protected ServerUnreachableAdministrationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
