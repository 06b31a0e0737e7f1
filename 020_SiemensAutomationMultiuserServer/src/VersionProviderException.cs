/*
 * Exception base type for version read and write errors, with the four standard exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// Base of the errors in reading or writing a database's version.
    /// </summary>
    [Serializable]
    public class VersionProviderException : Exception
    {
        public VersionProviderException()
        {
        }

        public VersionProviderException(string message)
            : base(message)
        {
        }

        public VersionProviderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores the exception from serialized data, which keeps it serializable across domain
        /// or process boundaries.
        /// </summary>
        protected VersionProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
