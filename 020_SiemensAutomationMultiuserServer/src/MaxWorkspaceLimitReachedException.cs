/*
 * Declares an exception type that carries nothing beyond Exception. Its constructors chain to the
 * base ones, and the protected serialization constructor lets a [Serializable] instance round-trip
 * through a formatter.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    [Serializable]
    public class MaxWorkspaceLimitReachedException : Exception
    {
        public MaxWorkspaceLimitReachedException()
        {
        }

        public MaxWorkspaceLimitReachedException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Chains through the two-argument constructor with an empty, non-null message.
        /// </summary>
        public MaxWorkspaceLimitReachedException(Exception inner)
            : this(String.Empty, inner)
        {
        }

        public MaxWorkspaceLimitReachedException(String message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Any field added to this class must also be written in GetObjectData and read back here,
        /// or it is lost on deserialization.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected MaxWorkspaceLimitReachedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
