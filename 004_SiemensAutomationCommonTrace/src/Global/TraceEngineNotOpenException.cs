namespace Siemens.Automation.CommonTrace.Global
{
    using System;
    using System.Runtime.Serialization;
    using Siemens.Automation.ComponentContracts;

    //--------------------------------------------------------------------------------

    /// <summary>
    /// The exception for exceptions regarding a trace engine that is not open.
    /// </summary>
    [Serializable]
    [InternalUse]
    public class TraceEngineNotOpenException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceEngineNotOpenException"/> class.
        /// </summary>
        public TraceEngineNotOpenException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceEngineNotOpenException"/> class with a specified error message and the value of the parameter
        /// that causes the current exception.
        /// </summary>
        /// <param name="message">The message to be presented to the user.</param>
        public TraceEngineNotOpenException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceEngineNotOpenException"/> class with a specified error message and a reference to the inner
        /// exception that causes the current exception.
        /// </summary>
        /// <param name="message">The message to be presented to the user.</param>
        /// <param name="innerException">The inner exception that causes the current one.</param>
        public TraceEngineNotOpenException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceEngineNotOpenException"/> class with serialized data.
        /// </summary>
        /// <param name="serializationInfo">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="streamingContext">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected TraceEngineNotOpenException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }

        #endregion Constructors
    }
}
