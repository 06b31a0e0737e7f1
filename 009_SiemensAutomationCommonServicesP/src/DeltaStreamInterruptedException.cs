using System;
using System.Runtime.Serialization;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Thrown when the delta stream was terminated without a closing <see cref="Siemens.Automation.CommonServices.ProjectDelta.CloseDiffCommand"/>.
    /// </summary>
    [PublicUse]
    public class DeltaStreamInterruptedException : ProjectDeltaException
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DeltaStreamInterruptedException"/> exception type.
        /// </summary>
        public DeltaStreamInterruptedException()
        {
        }
        /// <summary>
        /// Creates a new instance of the <see cref="DeltaStreamInterruptedException"/> exception type.
        /// </summary>
        /// <param name="message">The exception message</param>
        public DeltaStreamInterruptedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DeltaStreamInterruptedException"/> exception type.
        /// </summary>
        public DeltaStreamInterruptedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="info">The info</param>
        /// <param name="context">The context</param>
        protected DeltaStreamInterruptedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
