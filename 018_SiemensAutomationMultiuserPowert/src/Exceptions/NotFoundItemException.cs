/*
 * Exception for a missing item: a thin BaseException subclass whose constructors all pass their
 * arguments straight through. It adds no fixed message, so callers compose the text themselves.
 */
using System;
using System.Runtime.Serialization;
using Siemens.Automation.Multiuser.Powertools.Resources;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class NotFoundItemException : BaseException
    {
        internal NotFoundItemException()
        {
        }

        internal NotFoundItemException(string message)
            : base(message)
        {
        }

        internal NotFoundItemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected NotFoundItemException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Only this overload and the next set ErrorCode; the others leave it at the enum default,
        /// which is what handlers reading the code will see.
        /// </summary>
        internal NotFoundItemException(string message, ErrorCode errorCode)
            : base(message, errorCode)
        {
        }

        internal NotFoundItemException(string message, Exception innerException, ErrorCode errorCode)
            : base(message, innerException, errorCode)
        {
        }
    }
}
