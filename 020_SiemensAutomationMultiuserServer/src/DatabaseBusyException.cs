/*
 * Declares an exception type that adds no fields or behavior to Exception. It offers the usual
 * constructor set, and a protected serialization constructor lets instances marked [Serializable]
 * be rebuilt by formatters.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    [Serializable]
    public class DatabaseBusyException : Exception
    {
        public DatabaseBusyException()
        {
        }

        public DatabaseBusyException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// String.Empty, not null, is passed as the message, so only the inner exception carries
        /// detail.
        /// </summary>
        public DatabaseBusyException(Exception inner)
            : this(String.Empty, inner)
        {
        }

        public DatabaseBusyException(String message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Restores only base Exception state, since the class holds no fields of its own.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected DatabaseBusyException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
