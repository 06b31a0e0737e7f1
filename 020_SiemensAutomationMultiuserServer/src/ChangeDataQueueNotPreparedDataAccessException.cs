/*
 * Defines an exception type that adds no fields or behavior of its own; every constructor just
 * forwards its arguments to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public sealed class ChangeDataQueueNotPreparedDataAccessException : Exception
    {
        public ChangeDataQueueNotPreparedDataAccessException()
        {
        }

        public ChangeDataQueueNotPreparedDataAccessException(string message) : base(message)
        {
        }

        public ChangeDataQueueNotPreparedDataAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Private because the class is sealed, so no subclass can chain to it; only serialization
        /// reaches it to rebuild the exception.
        /// </summary>
        private ChangeDataQueueNotPreparedDataAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
