/*
 * Defines an unsealed exception type with no extra state, whose constructors pass the message and
 * inner exception straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class RevisionRecordNotFoundException : Exception
    {
        public RevisionRecordNotFoundException()
        {
        }

        public RevisionRecordNotFoundException(string message) : base(message)
        {
        }

        public RevisionRecordNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected so derived exceptions can chain to it when they are deserialized.
        /// </summary>
        protected RevisionRecordNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
