using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    /// <summary>
    /// The exception that is thrown when the assertion goes wrong. 
    /// </summary>
    [Serializable]
    [InternalUse]
    public class AssertionException : Exception
    {
        /// <summary>
        /// Constructor with no parameters
        /// </summary>
        public AssertionException() : base()
        {
        }

        /// <overloads>
        /// Initializes a new instance of the AssertionException class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the AssertionException class with a specified error message.
        /// </summary>
        /// <param name="message">An error message that described the current error.</param>
        public AssertionException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AssertionException class with a specified two messages.
        /// </summary>
        /// <param name="message">An error message that described the current error.</param>
        /// <param name="detailedMessage">An error message that described the current error in detail.</param>
        public AssertionException(string message, string detailedMessage)
            :base(message + Environment.NewLine + detailedMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AssertionException class with a specified error message and a reference to the inner AssertionException
        ///  that is the cause of this exception.
        /// </summary>
        /// <param name="message">An error message that described the current error.</param>
        /// <param name="innerException">An instance of Exception representing an inner exception.</param>
        public AssertionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AssertionException class with the serialized data.
        /// </summary>
        ///<param name="serializationInfo">The object that holds the serialized object data. </param>
        ///<param name="streamingContext">The contextual information about the source or destination.</param>
        protected AssertionException(SerializationInfo serializationInfo,
            StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    /// <summary>
    /// The exception that is thrown when the installation goes wrong. 
    /// </summary>
    [Serializable]
    [InternalUse]
    public class InstallationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the InstallationException class.
        /// </summary>
        public InstallationException() : base()
        {
        }

        /// <overloads>
        /// Initializes a new instance of the InstallationException class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the InstallationException class with a specified error message.
        /// </summary>
        /// <param name="message">An error message that described the current error.</param>
        public InstallationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstallationException class with a specified error message and a reference to the inner Exception
        ///  that is the cause of this exception.
        /// </summary>
        /// <param name="message">An error message that described the current error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public InstallationException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the InstallationException class with the serialized data.
        /// </summary>
        ///<param name="serializationInfo">The object that holds the serialized object data. </param>
        ///<param name="streamingContext">The contextual information about the source or destination.</param>
        protected InstallationException(SerializationInfo serializationInfo,
            StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

}
