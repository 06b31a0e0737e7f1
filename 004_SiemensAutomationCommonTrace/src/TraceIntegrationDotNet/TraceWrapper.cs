namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using Siemens.Automation.CommonTrace.Global;

    /// <summary>
    /// Wrapper that adapts the ITrace interface to the ILogger interface. 
    /// </summary>
    internal class TraceWrapper : ILogger
    {
        /// <summary>
        /// This is never null in a wrapper, because Create hands out a logger mockup instead when
        /// no tracer is given.
        /// </summary>
        private ITrace m_OuterTracer = null;

        /// <summary>
        /// Prevent the default constructor from using.
        /// </summary>
        private TraceWrapper()
        {
            m_OuterTracer = null;
        }

        /// <summary>
        /// Prevent the default constructor from being used by using the public default constructor.
        /// </summary>
        private TraceWrapper(ITrace outerTracer) : this()
        {
            this.m_OuterTracer = outerTracer;
        }

        /// <summary>
        /// Creates new trace wrapper or logger mockup if no trace object was given.
        /// The logger mockup in this implementation wraps the null object pattern since
        /// it doesn't trace.
        /// </summary>
        /// <param name="outerTracer">Tracer which should be wrapped in interface <see cref="ILogger"/>. May be null</param>
        /// <returns>ILogger interface which can be used as mockup or wrapper.</returns>
        public static ILogger Create(ITrace outerTracer)
        {
            ILogger lo = null;

            if(outerTracer == null)
            {
                // With a null tracer the caller gets a silent logger, so callers never need to
                // check for null.
                lo = LoggerMockup.Create();
            }
            else
            {
                lo = new TraceWrapper(outerTracer);
            }

            return lo;
        }

        #region ILogger Members

        /// <summary>
        /// This method emits a error message.
        /// </summary>
        /// <remarks>This definition is sufficient to include full trace information in a secured manner into ARTS-XXX-logs!!
        /// </remarks>
        /// <param name="eventID">Event ID to be showed as of ARTS-Logproject.</param>
        /// <remarks>Default is <see cref="EventID.Default"/></remarks>
        /// <param name="category">This value should be increased by <see cref="Category.Max"/> to acknowledge security.<br/>
        /// Category to be showed as of ARTS-Logproject!</param>
        /// <remarks>Default is <see cref="Category.IL_INTERNAL"/></remarks>
        /// <param name="traceCategory">Trace category used for internal purposes like filtering categories.<br/> 
        /// A default category is not usable since it must be split into domain context. Right sided domains are not public known as of
        /// application architecture inside Siemens AG.<br/>
        /// There is no public right left middle domain context (like "Training") yet. If there should be one the format of "traceCategory"
        /// is recommended to be Domain-Training-Name, for example: "AT-Training-SimpleSWEngine". For further detailed explanation breakout name in four subsections.
        /// </param>
        /// <remarks>This category is used to pre-filter informations for the users around.</remarks>
        /// <param name="sourceMethod">Name of the source method which finally emits the error.</param>
        /// <param name="formatMessage">Describing text of error emitted. Following string is formatted: <br/>
        /// string.Format([additional format string], [v1], ..., [v8])</param>
        /// <param name="args">Array of 8 values which are used for formating string.</param>
        public void EmitError(int eventID, short category, 
            string traceCategory, string sourceMethod, 
            string formatMessage, params object[] args)
        {
            // The event ID, category and trace category are not passed on. Only the source method,
            // format and arguments reach the tracer, whose own filter decides what is written.
            m_OuterTracer.Error(sourceMethod, formatMessage, args);
        }


        /// <summary>
        /// This method emits a warning message.
        /// </summary>
        /// <remarks>This definition is sufficient to include full trace information in a secured manner into ARTS-XXX-logs!!
        /// </remarks>
        /// <param name="eventID">Event ID to be showed as of ARTS-Logproject.</param>
        /// <remarks>Default is <see cref="EventID.Default"/></remarks>
        /// <param name="category">This value should be increased by <see cref="Category.Max"/> to acknowledge security.<br/>
        /// Category to be showed as of ARTS-Logproject!</param>
        /// <remarks>Default is <see cref="Category.IL_INTERNAL"/></remarks>
        /// <param name="traceCategory">Trace category used for internal purposes like filtering categories.<br/> 
        /// A default category is not usable since it must be split into domain context. Right sided domains are not public known as of
        /// application architecture inside Siemens AG.<br/>
        /// There is no public right left middle domain context (like "Training") yet. If there should be one the format of "traceCategory"
        /// is recommended to be Domain-Training-Name, for example: "AT-Training-SimpleSWEngine". For further detailed explanation breakout name in four subsections.
        /// </param>
        /// <remarks>This category is used to pre-filter informations for the users around.</remarks>
        /// <param name="sourceMethod">Name of the source method which finally emits the warning.</param>
        /// <param name="formatMessage">Describing text of warning emitted. Following string is formatted: <br/>
        /// string.Format([additional format string], [v1], ..., [v8])</param>
        /// <param name="args">Array of 8 values which are used for formating string.</param>
        public void EmitWarning(int eventID, short category, 
            string traceCategory, string sourceMethod, 
            string formatMessage, params object[] args)
        {
            m_OuterTracer.Warning(sourceMethod, formatMessage, args);
        }


        /// <summary>
        /// This method emits an information entry.
        /// </summary>
        /// <remarks>This definition is sufficient to include full trace information in a secured manner into ARTS-XXX-logs!!
        /// </remarks>
        /// <param name="eventID">Event ID to be showed as of ARTS-Logproject.</param>
        /// <remarks>Default is <see cref="EventID.Default"/></remarks>
        /// <param name="category">This value should be increased by <see cref="Category.Max"/> to acknowledge security.<br/>
        /// Category to be showed as of ARTS-Logproject!</param>
        /// <remarks>Default is <see cref="Category.IL_INTERNAL"/></remarks>
        /// <param name="traceCategory">Trace category used for internal purposes like filtering categories.<br/> 
        /// A default category is not usable since it must be split into domain context. Right sided domains are not public known as of
        /// application architecture inside Siemens AG.<br/>
        /// There is no public right left middle domain context (like "Training") yet. If there should be one the format of "traceCategory"
        /// is recommended to be Domain-Training-Name, for example: "AT-Training-SimpleSWEngine". For further detailed explanation breakout name in four subsections.
        /// </param>
        /// <remarks>This category is used to pre-filter informations for the users around.</remarks>
        /// <param name="sourceMethod">Name of the source method which finally emits the info output.</param>
        /// <param name="formatMessage">Describing text of info emitted. Following string is formatted: <br/>
        /// string.Format([additional format string], [v1], ..., [v8])</param>
        /// <param name="args">Array of 8 values which are used for formating string.</param>
        public void EmitInformation(int eventID, short category, 
            string traceCategory, string sourceMethod, 
            string formatMessage, params object[] args)
        {
            m_OuterTracer.Info(sourceMethod, formatMessage, args);
        }


        /// <summary>
        /// This method emits a error message.
        /// </summary>
        /// <remarks>This definition is NOT sufficient to include full trace information in a secured manner into ARTS-XXX-logs!!
        /// In particular the Category.Max is not added. So the traced information is not stored to the event log of windows. 
        /// <para>So please use this version but use wisely or better don't use it in productive code!</para></remarks>
        /// <param name="traceCategory">Trace category used for internal purposes like filtering categories.<br/> 
        /// A default category is not usable since it must be split into domain context. Right sided domains are not public known as of
        /// application architecture inside Siemens AG.<br/>
        /// There is no public right left middle domain context (like "Training") yet. If there should be one the format of "traceCategory"
        /// is recommended to be Domain-Training-Name, for example: "AT-Training-SimpleSWEngine". For further detailed explanation breakout name in four subsections.
        /// </param>
        /// <remarks>This category is used to pre-filter informations for the users around.</remarks>
        /// <param name="sourceMethod">Name of the source method which finally emits the error.</param>
        /// <param name="formatMessage">Describing text of error emitted. Following string is formatted: <br/>
        /// string.Format([additional format string], [v1], ..., [v8])</param>
        /// <param name="args">Array of 8 values which are used for formating string.</param>
        public void EmitError(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            // This overload forwards to the same tracer call as the one with event ID and
            // category, so both produce identical trace output.
            m_OuterTracer.Error(sourceMethod, formatMessage, args);
        }


        /// <summary>
        /// This method emits a warning message.
        /// </summary>
        /// <remarks>This definition is NOT sufficient to include full trace information in a secured manner into ARTS-XXX-logs!!
        /// In particular the Category.Max is not added. So the traced information is not stored to the event log of windows. 
        /// <para>So please use this version but use wisely or better don't use it in productive code!</para>
        /// </remarks>
        /// <param name="traceCategory">Trace category used for internal purposes like filtering categories.<br/> 
        /// A default category is not usable since it must be split into domain context. Right sided domains are not public known as of
        /// application architecture inside Siemens AG.<br/>
        /// There is no public right left middle domain context (like "Training") yet. If there should be one the format of "traceCategory"
        /// is recommended to be Domain-Training-Name, for example: "AT-Training-SimpleSWEngine". For further detailed explanation breakout name in four subsections.
        /// </param>
        /// <remarks>This category is used to pre-filter informations for the users around.</remarks>
        /// <param name="sourceMethod">Name of the source method which finally emits the warning.</param>
        /// <param name="formatMessage">Describing text of warning emitted. Following string is formatted: <br/>
        /// string.Format([additional format string], [v1], ..., [v8])</param>
        /// <param name="args">Array of 8 values which are used for formating string.</param>
        public void EmitWarning(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            m_OuterTracer.Warning(sourceMethod, formatMessage, args);
        }


        /// <summary>
        /// This method emits an information entry.
        /// </summary>
        /// <remarks>This definition is NOT sufficient to include full trace information in a secured manner into ARTS-XXX-logs!!
        /// In particular the Category.Max is not added. So the traced information is not stored to the event log of windows. 
        /// <para>So please use this version but use wisely or better don't use it in productive code!</para></remarks>
        /// <param name="traceCategory">Trace category used for internal purposes like filtering categories.<br/> 
        /// A default category is not usable since it must be split into domain context. Right sided domains are not public known as of
        /// application architecture inside Siemens AG.<br/>
        /// There is no public right left middle domain context (like "Training") yet. If there should be one the format of "traceCategory"
        /// is recommended to be Domain-Training-Name, for example: "AT-Training-SimpleSWEngine". For further detailed explanation breakout name in four subsections.
        /// </param>
        /// <remarks>This category is used to pre-filter informations for the users around.</remarks>
        /// <param name="sourceMethod">Name of the source method which finally emits the info output.</param>
        /// <param name="formatMessage">Describing text of info emitted. Following string is formatted: <br/>
        /// string.Format([additional format string], [v1], ..., [v8])</param>
        /// <param name="args">Array of 8 values which are used for formating string.</param>
        public void EmitInformation(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            // Unlike the other methods, this one formats the message here and only when Info is
            // allowed. A format/argument mismatch therefore throws FormatException here instead of
            // being handled in the tracer.
            if (m_OuterTracer.IsInfoAllowed)
            {
                string message = string.Format(formatMessage, args);
                // The already formatted text is passed as a plain message, so braces it contains
                // are not formatted a second time.
                m_OuterTracer.Info(sourceMethod, message);
            }
        }

        #endregion
    }
}
