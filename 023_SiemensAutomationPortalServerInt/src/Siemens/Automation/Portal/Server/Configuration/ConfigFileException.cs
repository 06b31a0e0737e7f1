using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Server.Configuration
{
    /// <summary>
    /// The configuration file of the server could not be read.
    /// </summary>
    [Serializable]
    internal class ConfigFileException : Exception
    {
        public ConfigFileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ConfigFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
