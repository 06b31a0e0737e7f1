/*
 * Sealed subclass of VersionProviderException that adds no state and forwards each constructor to
 * its base.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public sealed class VersionNotFoundException : VersionProviderException
    {
        public VersionNotFoundException()
        {
        }

        public VersionNotFoundException(string message)
            : base(message)
        {
        }

        public VersionNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Private because a sealed class has no derived types that would need it; deserialization
        /// can still reach it.
        /// </summary>
        private VersionNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
