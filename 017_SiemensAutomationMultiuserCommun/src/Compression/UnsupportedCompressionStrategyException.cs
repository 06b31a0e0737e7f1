/*
 * Exception for a compression strategy that is not supported; it offers the standard constructors
 * and can carry the list of supported strategies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Communication.Common.Compression
{
    public sealed class UnsupportedCompressionStrategyException : Exception
    {
        /// <summary>
        /// No constructor takes this list, so it stays null unless it is set after construction.
        /// </summary>
        public IReadOnlyList<string> SupportedCompressionStrategies { get; set; }

        public UnsupportedCompressionStrategyException()
        {
        }

        public UnsupportedCompressionStrategyException(string message)
            : base(message)
        {
        }

        public UnsupportedCompressionStrategyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        private UnsupportedCompressionStrategyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
