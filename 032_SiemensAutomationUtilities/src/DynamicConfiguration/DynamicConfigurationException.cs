using System;
using System.Runtime.Serialization;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Utilities.DynamicConfiguration
{
    /// <summary>
    /// Thrown when the implementation of IDynamicConfiguration encounters a error condition.
    /// See also inner exception if available. Many exceptions thrown by the implementation of other interactions will 
    /// be encapsulated by this exception signalising a generic error inside the dynamic configuration subsystem.
    /// </summary>
    [Serializable]
    [PublicUse]
    public class DynamicConfigurationException : Exception
    {
        public DynamicConfigurationException() { }
        public DynamicConfigurationException(string message) : base(message) { }
        public DynamicConfigurationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Needed so a serialized instance of this [Serializable] exception can be rebuilt, for
        /// example when it crosses an AppDomain boundary.
        /// </summary>
        protected DynamicConfigurationException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }
}
