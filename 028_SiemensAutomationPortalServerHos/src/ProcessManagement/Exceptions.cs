/*
 * Defines two serializable exception types for process management: one carries a name and a
 * running-project limit besides the message, the other only the standard message and inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    [Serializable()]
    public class MaxRunnigProjectsLimitReachedException : Exception
    {
        /// <summary>
        /// No constructor sets this or MaxRunningProjectNumber, so they stay null and zero unless
        /// assigned after construction.
        /// </summary>
        public String Name { get; set; }

        public int MaxRunningProjectNumber { get; set; }

        public MaxRunnigProjectsLimitReachedException() : base() { }

        public MaxRunnigProjectsLimitReachedException(string message) : base(message) { }

        public MaxRunnigProjectsLimitReachedException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Used when deserializing; it hands info and context straight to Exception.
        /// </summary>
        protected MaxRunnigProjectsLimitReachedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class ProcessDisabledException : Exception
    {
        public ProcessDisabledException() : base() { }

        public ProcessDisabledException(string message) : base(message) { }

        public ProcessDisabledException(string message, Exception innerException) : base(message, innerException) { }

        protected ProcessDisabledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
