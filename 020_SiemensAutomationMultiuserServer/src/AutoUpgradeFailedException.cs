/*
 * Exception for a failed automatic upgrade, built from the standard constructor set plus one that
 * wraps only a cause.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class AutoUpgradeFailedException : Exception
    {
        public AutoUpgradeFailedException()
        {
        }

        public AutoUpgradeFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Chains with an empty message rather than the default one, so Message is empty and the
        /// cause is kept in InnerException.
        /// </summary>
        public AutoUpgradeFailedException(Exception inner)
            : this(string.Empty, inner)
        {
        }

        public AutoUpgradeFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected AutoUpgradeFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
