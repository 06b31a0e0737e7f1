using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Project.Server
{
    /// <summary>
    /// A failure after which the project server cannot go on as it should; it is handed to the
    /// crash report.
    /// </summary>
    [Serializable]
    public class TerminationException : Exception
    {
        public TerminationException()
        {
        }

        public TerminationException(string message)
            : base(message)
        {
        }

        public TerminationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TerminationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
