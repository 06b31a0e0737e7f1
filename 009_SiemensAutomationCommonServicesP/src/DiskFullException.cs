/*
 * Defines an internal, serializable exception for insufficient disk space that derives from
 * ProjectDeltaException and passes each constructor's arguments to the matching base constructor.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Thrown when there is insufficient disk space available.
    /// </summary>
    /// <seealso cref="Siemens.Automation.CommonServices.ProjectDelta.DeltaFileAccessException"/>
    [Serializable]
    internal class DiskFullException : ProjectDeltaException
    {
        public DiskFullException(){}
        public DiskFullException(string message) : base(message) { }
        public DiskFullException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// The runtime calls this constructor when it deserializes an instance, which the
        /// Serializable attribute allows.
        /// </summary>
        protected DiskFullException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext) { }
    }
}
