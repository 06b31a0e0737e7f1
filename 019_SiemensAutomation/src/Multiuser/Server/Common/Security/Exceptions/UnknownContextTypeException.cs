/*
 * Exception for a user type that has no directory context. It carries no state of its own, so each
 * constructor only passes a message, an inner exception or serialized data on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.Common.Security.Exceptions
{
    /// <summary>
    /// A user type for which no directory context exists.
    /// </summary>
    [Serializable]
    public class UnknownContextTypeException : Exception
    {
        public UnknownContextTypeException()
        {
        }

        public UnknownContextTypeException(string message)
            : base(message)
        {
        }

        public UnknownContextTypeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by runtime serialization to rebuild the exception from its stored data, which the
        /// [Serializable] attribute calls for.
        /// </summary>
        protected UnknownContextTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
