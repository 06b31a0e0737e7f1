/*
 * Exception for a change data queue that has not been prepared. The three public constructors pass
 * the message and inner exception to Exception unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Project.Server.History
{
    public sealed class ChangeDataQueueNotPreparedException : Exception
    {
        public ChangeDataQueueNotPreparedException()
        {            
        }

        public ChangeDataQueueNotPreparedException(string message)
            :base(message)
        {            
        }

        public ChangeDataQueueNotPreparedException(string message, Exception innerException)
            :base(message, innerException)
        {            
        }

        /// <summary>
        /// Lets the runtime rebuild the exception from serialized data.
        /// </summary>
        private ChangeDataQueueNotPreparedException(SerializationInfo info, StreamingContext context)
            :base(info, context)
        {            
        }
    }
}
