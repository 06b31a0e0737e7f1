/*
 * Exception for a user name that matches no account. It adds no fields, so each constructor
 * forwards a message, an inner exception or serialized data to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.Common.Security.Exceptions
{
    /// <summary>
    /// A user name that no account matches.
    /// </summary>
    [Serializable]
    public class UnknownUserException : Exception
    {
        public UnknownUserException()
        {
        }

        public UnknownUserException(string message)
            : base(message)
        {
        }

        public UnknownUserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by runtime serialization to rebuild the exception when it is deserialized.
        /// </summary>
        protected UnknownUserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
