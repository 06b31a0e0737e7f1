namespace Siemens.Automation.CommonTrace.Global
{
    using System;
    using System.Runtime.Serialization;
    using Siemens.Automation.ComponentContracts;

    //--------------------------------------------------------------------------------

    /// <summary>
    /// The exception for exceptions regarding an incomplete installation procedure.
    /// </summary>
    [Serializable]
    [InternalUse]
    public class InstallationException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationException"/> class.
        /// </summary>
        public InstallationException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationException"/> class with a specified error message and the value of the parameter
        /// that causes the current exception.
        /// </summary>
        /// <param name="message">The message to be presented to the user.</param>
        public InstallationException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationException"/> class with a specified error message and a reference to the inner
        /// exception that causes the current exception.
        /// </summary>
        /// <param name="message">The message to be presented to the user.</param>
        /// <param name="innerException">The inner exception that causes the current one.</param>
        public InstallationException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationException"/> class with serialized data.
        /// </summary>
        /// <param name="serializationInfo">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="streamingContext">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected InstallationException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }

        #endregion Constructors
    }
}
