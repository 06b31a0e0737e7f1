using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Thrown when a diff command could not be correctly deserialized.
    /// </summary>
    [Serializable]
    [PublicUse]
    public class InvalidDeltaStreamException : ProjectDeltaException
    {
        /// <summary>
        /// Creates a new instance of <see cref="InvalidDeltaStreamException"/>
        /// </summary>
        /// <param name="message">The message describing the error which lead to the situation.</param>
        /// <param name="innerException">The inner exception.</param>
        public InvalidDeltaStreamException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="InvalidDeltaStreamException"/>
        /// </summary>
        /// <param name="message">The exception message</param>
        public InvalidDeltaStreamException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="InvalidDeltaStreamException"/>
        /// </summary>
        public InvalidDeltaStreamException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidDeltaStreamException"/> class during
        /// deserialization.
        /// </summary>
        /// <param name="serializationInfo">The serialization info.</param>
        /// <param name="streamingContext">The streaming context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected InvalidDeltaStreamException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext) { }
    }
}
