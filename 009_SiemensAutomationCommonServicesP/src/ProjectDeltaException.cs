/*
 * Common base of the delta's exceptions, such as the access, path-too-long and version errors.
 * IOExceptionHandler also returns it for any I/O error code it does not single out.
 */
using System;
using System.Runtime.Serialization;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Base of the exceptions the project delta throws.
    /// </summary>
    [Serializable]
    [PublicUse]
    public class ProjectDeltaException : Exception
    {
        public ProjectDeltaException()
        {
        }

        public ProjectDeltaException(string message) : base(message)
        {
        }

        public ProjectDeltaException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets this [Serializable] exception be rebuilt by runtime serialization; serializable
        /// subclasses chain to it.
        /// </summary>
        protected ProjectDeltaException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
