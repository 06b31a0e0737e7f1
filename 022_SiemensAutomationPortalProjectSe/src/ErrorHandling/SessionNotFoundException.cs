using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Project.Server.ErrorHandling
{
    /// <summary>
    /// No transfer session (upload, download, database export or import) runs under the given id,
    /// e.g. because it has expired.
    /// </summary>
    [Serializable]
    public class SessionNotFoundException : InvalidOperationException
    {
        public SessionNotFoundException()
        {
        }

        public SessionNotFoundException(string message)
            : base(message)
        {
        }

        public SessionNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SessionNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
