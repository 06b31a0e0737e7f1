/*
 * Exception for database transaction errors, with the four standard constructors, including the
 * protected one used to rebuild it from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class DatabaseTransactionalException : Exception
    {
        public DatabaseTransactionalException()
        {
        }

        public DatabaseTransactionalException(string message)
            : base(message)
        {
        }

        public DatabaseTransactionalException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Only base exception fields are restored, since the class adds no state of its own.
        /// </summary>
        protected DatabaseTransactionalException(SerializationInfo serializationInfo,
            StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
