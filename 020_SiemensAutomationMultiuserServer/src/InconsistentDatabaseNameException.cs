/*
 * Exception that carries a database name in a read-only property, alongside the usual wrapping and
 * serialization constructors.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class InconsistentDatabaseNameException : Exception
    {
        public string DatabaseName { get; }

        public InconsistentDatabaseNameException() { }

        /// <summary>
        /// The name is stored only in DatabaseName and is not passed to the base, so Message is the
        /// framework's default text; every other constructor leaves DatabaseName null.
        /// </summary>
        public InconsistentDatabaseNameException(string name)
        {
            DatabaseName = name;
        }

        public InconsistentDatabaseNameException(Exception inner)
            : this(string.Empty, inner) { }

        public InconsistentDatabaseNameException(string message, Exception inner)
            : base(message, inner) { }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected InconsistentDatabaseNameException(SerializationInfo serializationInfo,
            StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }
}
