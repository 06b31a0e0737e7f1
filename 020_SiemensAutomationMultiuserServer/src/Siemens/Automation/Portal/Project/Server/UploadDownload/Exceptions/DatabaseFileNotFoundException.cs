#define CODE_ANALYSIS
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Exceptions
{
    /// <summary>
    /// Should be thrown when database files does not exist
    /// </summary>
    [Serializable]
    [SuppressMessage("Siemens.Usage", "USA1023", Justification = "Deriving from IOE is fine.")]
    public class DatabaseFileNotFoundException : InvalidOperationException
    {
        #region CTORs

        /// <summary>
        /// Initializes a new instance of the DatabaseFileNotFoundException class.
        /// </summary>
        public DatabaseFileNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DatabaseFileNotFoundException class with a message.
        /// </summary>
        /// <param name="message"></param>
        public DatabaseFileNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DatabaseFileNotFoundException class with a message and an inner exception.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public DatabaseFileNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="serializationInfo"></param>
        /// <param name="streamingContext"></param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected DatabaseFileNotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        #endregion
    }
}
