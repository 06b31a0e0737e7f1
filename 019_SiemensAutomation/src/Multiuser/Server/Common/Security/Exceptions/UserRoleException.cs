/*
 * Exception for a role change the user's current role forbids. It adds no state, and its
 * constructors only forward a message, an inner exception or serialized data to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.Common.Security.Exceptions
{
    /// <summary>
    /// A role change the user's current role does not allow.
    /// </summary>
    [Serializable]
    public class UserRoleException : Exception
    {
        public UserRoleException()
        {
        }

        public UserRoleException(string message)
            : base(message)
        {
        }

        public UserRoleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by runtime serialization to rebuild the exception when it is deserialized.
        /// </summary>
        protected UserRoleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
