/*
 * An exception type that reports an operation limit being reached, optionally carrying the limit
 * as a count.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload
{
    [Serializable]
    public class OperationLimitReachedException : Exception
    {
        /// <summary>
        /// Set only by the int constructor, so instances built by any other constructor report 0.
        /// </summary>
        public int MaxOperationCount
        {
            get;
            private set;
        }

        public OperationLimitReachedException()
        {
        }

        /// <summary>
        /// Passes no message to the base class, so Message keeps the default text from Exception.
        /// </summary>
        public OperationLimitReachedException(int maxOperationCount)
        {
            MaxOperationCount = maxOperationCount;
        }

        public OperationLimitReachedException(string message) : base(message)
        {
        }

        public OperationLimitReachedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OperationLimitReachedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
