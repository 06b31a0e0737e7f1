using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.Common.Lifetime
{
    /// <summary>
    /// A resource meant for one instance (a repository folder) is held by another one.
    /// </summary>
    [Serializable]
    public class MultipleInstancesException : Exception
    {
        public MultipleInstancesException()
        {
        }

        public MultipleInstancesException(string message)
            : base(message)
        {
        }

        public MultipleInstancesException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected MultipleInstancesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
