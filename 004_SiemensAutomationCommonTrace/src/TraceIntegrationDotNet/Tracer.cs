namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using System.Text;
    using Siemens.Automation.CommonTrace.Global;

    /// <summary>
    /// This class implements the interface ITrace with the integration of Microsoft .Net tools and Siemens.
    /// </summary>
    internal class Tracer : ITrace, ITraceObserver, ITraceExceptionHandlerCustomization
    {
        #region Member variables

        private IComponentTrace m_ComponentTracer;

        private String m_ClassName;
        private String m_AssemblyInfo;

        /// <summary>
        /// These static events are shared by every Tracer instance, so a handler subscribed through
        /// any one tracer receives the messages of all tracers at that level.
        /// </summary>
        private static event TraceEventHandler m_ErrorMessageObserver;
        private static event TraceEventHandler m_WarningMessageObserver;
        private static event TraceEventHandler m_InformationMessageObserver;
        private static event TraceEventHandler m_DebugMessageObserver;
        private static event TraceEventHandler m_ApplicationInfoMessageObserver;

        /// <summary>
        /// Lock object for error protocoller observer.
        /// </summary>
        private object m_ErrorMessageObserverLock = new Object();
        /// <summary>
        /// Lock object for warning protocoller observer.
        /// </summary>
        private object m_WarningMessageObserverLock = new Object();
        /// <summary>
        /// Lock object for information protocoller observer.
        /// </summary>
        private object m_InformationMessageObserverLock = new Object();
        /// <summary>
        /// Lock object for debug protocoller observer.
        /// </summary>
        private object m_DebugMessageObserverLock = new Object();
        /// <summary>
        /// Lock object for application info protocoller observer.
        /// </summary>
        private object m_ApplicationInfoMessageObserverLock = new Object();
	
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor Tracer for usage in <see cref="ComponentTrace"/> class.
        /// </summary>
        /// <param name="hierarchyName">The hierarchy path name of the class in which trace functions are needed.</param>
        /// <param name="componentTracer">
        /// The component tracer which manages the central trace facilities.</param>
        internal Tracer(HierarchyName hierarchyName, IComponentTrace componentTracer) : this()
        {
            // The class name and assembly information come from the hierarchy name. They can later
            // be replaced through ITraceExceptionHandlerCustomization, which ignores null or empty
            // values.
            m_ClassName = hierarchyName.ClassName;
            m_AssemblyInfo = hierarchyName.AssemblyInformation;

            // Every filter check and the central trace output go through this component tracer, so
            // it must be non-null for any tracing call to work.
            m_ComponentTracer = componentTracer;
        }

        /// <summary>
        /// Private default constructor.
        /// </summary>
        private Tracer()
        {
        }

        #endregion


        #region Tracing methods

        #region Relating TraceLevel.Error

        /// <summary>
        /// Indicates whether trace events with <see cref="TraceLevel.Error"/> are allowed by the trace filter level.
        /// </summary>
        bool ITrace.IsErrorAllowed
        {
            get
            {
                // The level is passed as its int value. The component tracer decides against its
                // own filter level whether this level is let through.
                return m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Error);
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Error"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="message">Description of the event being traced.</param>
        void ITrace.Error(string sourceMethod, string message)
        {
            // The filter is checked before any argument array is built, so a suppressed message
            // costs neither the allocation nor the parameter checks.
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Error))
            {
                // An empty array is passed rather than null. A null array would be turned into a
                // one-element array and produce a "null ref" parameter. The trace time is always 0
                // from these public overloads.
                PerformTracing(sourceMethod, TraceLevel.Error, 0, message, new object[] {});
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Error"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        void ITrace.Error(
            string sourceMethod, 
            string format, 
            object arg1)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Error))
            {
                PerformTracing(sourceMethod, TraceLevel.Error, 0, format, 
                    new object[] {arg1});
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Error"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        /// <param name="arg2">The second object to format.</param>
        void ITrace.Error(
            string sourceMethod,
            string format,
            object arg1,
            object arg2)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Error))
            {
                PerformTracing(sourceMethod, TraceLevel.Error, 0, format,
                    new object[] { arg1, arg2 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Error"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        /// <param name="arg2">The second object to format.</param>
        /// <param name="arg3">The third object to format.</param>
        void ITrace.Error(
            string sourceMethod,
            string format,
            object arg1,
            object arg2,
            object arg3)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Error))
            {
                PerformTracing(sourceMethod, TraceLevel.Error, 0, format,
                    new object[] { arg1, arg2, arg3 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Error"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="args">An array of objects to format. Can be empty but not null.</param>
        void ITrace.Error(
            string sourceMethod,
            string format,
            params object[] args)
        {
            // A caller can still pass null as args explicitly. CheckParameters then replaces it
            // with a single "null ref" parameter.
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Error))
            {
                PerformTracing(sourceMethod, TraceLevel.Error, 0, format,
                               args);
            }
        }

        #endregion


        #region Relating TraceLevel.Warning

        /// <summary>
        /// Indicates whether trace events with <see cref="TraceLevel.Warning"/> are allowed by the trace filter level.
        /// </summary>
        bool ITrace.IsWarningAllowed
        {
            get
            {
                return m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Warning);
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Warning"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="message">Description of the event being traced.</param>
        void ITrace.Warning(string sourceMethod, string message)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Warning))
            {
                PerformTracing(sourceMethod, TraceLevel.Warning, 0, message, new object[] {});
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Warning"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        void ITrace.Warning(
            string sourceMethod,
            string format,
            object arg1)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Warning))
            {
                PerformTracing(sourceMethod, TraceLevel.Warning, 0, format, 
                    new object[] { arg1 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Warning"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        /// <param name="arg2">The second object to format.</param>
        void ITrace.Warning(
            string sourceMethod,
            string format,
            object arg1,
            object arg2)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Warning))
            {
                PerformTracing(sourceMethod, TraceLevel.Warning, 0, format,
                    new object[] { arg1, arg2 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Warning"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        /// <param name="arg2">The second object to format.</param>
        /// <param name="arg3">The third object to format.</param>
        void ITrace.Warning(
            string sourceMethod,
            string format,
            object arg1,
            object arg2,
            object arg3)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Warning))
            {
                PerformTracing(sourceMethod, TraceLevel.Warning, 0, format,
                    new object[] { arg1, arg2, arg3 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Warning"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="args">An array of objects to format. Can be empty but not null.</param>
        void ITrace.Warning(
            string sourceMethod,
            string format,
            params object[] args)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Warning))
            {
                PerformTracing(sourceMethod, TraceLevel.Warning, 0, format,
                               args);
            }
        }

        #endregion


        #region Relating TraceLevel.Info

        /// <summary>
        /// Indicates whether trace events with <see cref="TraceLevel.Info"/> are allowed by the trace filter level.
        /// </summary>
        bool ITrace.IsInfoAllowed
        {
            get
            {
                return m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Info);
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Info"/> trace level.
        /// </summary>
        /// <param name="sourceMethode">Name of the originating method which sends this trace message.</param>
        /// <param name="message">Description of the event being traced.</param>
        void ITrace.Info(string sourceMethode, string message)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Info))
            {
                PerformTracing(sourceMethode, TraceLevel.Info, 0, message, new object[] {});
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Info"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        void ITrace.Info(
            string sourceMethod,
            string format,
            object arg1)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Info))
            {
                PerformTracing(sourceMethod, TraceLevel.Info, 0, format,
                    new object[] { arg1 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Info"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        /// <param name="arg2">The second object to format.</param>
        void ITrace.Info(
            string sourceMethod,
            string format,
            object arg1,
            object arg2)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Info))
            {
                PerformTracing(sourceMethod, TraceLevel.Info, 0, format,
                    new object[] { arg1, arg2 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Info"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        /// <param name="arg2">The second object to format.</param>
        /// <param name="arg3">The third object to format.</param>
        void ITrace.Info(
            string sourceMethod,
            string format,
            object arg1,
            object arg2,
            object arg3)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Info))
            {
                PerformTracing(sourceMethod, TraceLevel.Info, 0, format,
                    new object[] { arg1, arg2, arg3 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Info"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="args">An array of objects to format. Can be empty but not null.</param>
        void ITrace.Info(
            string sourceMethod,
            string format,
            params object[] args)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Info))
            {
                PerformTracing(sourceMethod, TraceLevel.Info, 0, format, args);
            }
        }

        #endregion


        #region Relating TraceLevel.Debug


        /// <summary>
        /// Indicates whether trace events with <see cref="TraceLevel.Debug"/> are allowed by the trace filter level.
        /// </summary>
        bool ITrace.IsDebugAllowed
        {
            get
            {
                return m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Debug);
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Debug"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="message">Description of the event being traced.</param>
        void ITrace.Debug(string sourceMethod, string message)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Debug))
            {
                PerformTracing(sourceMethod, TraceLevel.Debug, 0, message, new object[] { });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Debug"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        void ITrace.Debug(
            string sourceMethod,
            string format,
            object arg1)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Debug))
            {
                PerformTracing(sourceMethod, TraceLevel.Debug, 0, format,
                    new object[] { arg1 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Debug"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        /// <param name="arg2">The second object to format.</param>
        void ITrace.Debug(
            string sourceMethod,
            string format,
            object arg1,
            object arg2)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Debug))
            {
                PerformTracing(sourceMethod, TraceLevel.Debug, 0, format,
                    new object[] { arg1, arg2 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Debug"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="arg1">The first object to format.</param>
        /// <param name="arg2">The second object to format.</param>
        /// <param name="arg3">The third object to format.</param>
        void ITrace.Debug(
            string sourceMethod,
            string format,
            object arg1,
            object arg2,
            object arg3)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Debug))
            {
                PerformTracing(sourceMethod, TraceLevel.Debug, 0, format,
                    new object[] { arg1, arg2, arg3 });
            }
        }

        /// <summary>
        /// Traces the given message with the <see cref="TraceLevel.Debug"/> trace level.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string.</param>
        /// <param name="args">An array of objects to format. Can be empty but not null.</param>
        void ITrace.Debug(
            string sourceMethod,
            string format,
            params object[] args)
        {
            if (m_ComponentTracer.IsTraceAllowed((int)TraceLevel.Debug))
            {
                PerformTracing(sourceMethod, TraceLevel.Debug, 0, format, args);
            }
        }

        #endregion

        #endregion

        #region Trace observing methods

        /// <summary>
        /// Trace event sent if an error trace occured.
        /// </summary>
        event TraceEventHandler ITraceObserver.ErrorMessageSent
        {
            add 
            {
                // Null handlers are ignored for both add and remove.
                if (value != null)
                {
                    lock (m_ErrorMessageObserverLock)
                    {
                        // A handler that is already in the invocation list is not added again, so
                        // subscribing the same delegate twice still calls it only once per
                        // message.
                        if (m_ErrorMessageObserver == null ||
                            Array.IndexOf(m_ErrorMessageObserver.GetInvocationList(), value) < 0)
                        {
                            m_ErrorMessageObserver += value;
                        }
                    }
                }
            }
            remove 
            {
                if (value != null)
                {
                    lock (m_ErrorMessageObserverLock)
                    {
                        // Removing a handler that was never added leaves the event unchanged.
                        m_ErrorMessageObserver -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Trace event sent if a warning trace occured.
        /// </summary>
        event TraceEventHandler ITraceObserver.WarningMessageSent
        {
            add
            {
                if (value != null)
                {
                    lock (m_WarningMessageObserverLock)
                    {
                        if (m_WarningMessageObserver == null ||
                             Array.IndexOf(m_WarningMessageObserver.GetInvocationList(), value) < 0)
                        {
                            m_WarningMessageObserver += value;
                        }
                    }
                }
            }
            remove
            {
                if (value != null)
                {
                    lock (m_WarningMessageObserverLock)
                    {
                        m_WarningMessageObserver -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Trace event sent if an information trace occured.
        /// </summary>
        event TraceEventHandler ITraceObserver.InformationMessageSent
        {
            add
            {
                if (value != null)
                {
                    lock (m_InformationMessageObserverLock)
                    {
                        if (m_InformationMessageObserver == null ||
                             Array.IndexOf(m_InformationMessageObserver.GetInvocationList(), value) < 0)
                        {
                            m_InformationMessageObserver += value;
                        }
                    }
                }
            }
            remove
            {
                if (value != null)
                {
                    lock (m_InformationMessageObserverLock)
                    {
                        m_InformationMessageObserver -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Trace event sent if a debug trace occured.
        /// </summary>
        event TraceEventHandler ITraceObserver.DebugMessageSent
        {
            add
            {
                if (value != null)
                {
                    lock (m_DebugMessageObserverLock)
                    {
                        if (m_DebugMessageObserver == null ||
                             Array.IndexOf(m_DebugMessageObserver.GetInvocationList(), value) < 0)
                        {
                            m_DebugMessageObserver += value;
                        }
                    }
                }
            }
            remove
            {
                if (value != null)
                {
                    lock (m_DebugMessageObserverLock)
                    {
                        m_DebugMessageObserver -= value;
                    }
                }
            }
        }

        #endregion

        #region Traceexception handler customisation

        /// <summary>
        /// Customization of assembly information of <see cref="TraceException" /> messages.
        /// </summary>
        String ITraceExceptionHandlerCustomization.AssemblyInfo
        {
            get
            {
                return m_AssemblyInfo;
            }
            set
            {
                // Null or empty values are ignored and the previous assembly information is kept.
                if (value != null && value.Length > 0)
                {
                    m_AssemblyInfo = value;
                }
            }
        }

        /// <summary>
        /// Customization of class name of <see cref="TraceException" /> messages.
        /// </summary>
        String ITraceExceptionHandlerCustomization.ClassName
        {
            get
            {
                return m_ClassName;
            }
            set
            {
                // Null or empty values are ignored and the previous class name is kept.
                if (value != null && value.Length > 0)
                {
                    m_ClassName = value;
                }
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Checks formats string and replaces null entry parameters with "null ref" - string and empty parameters with "empty" - string.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="format">Format string which should be checked.</param>
        /// <param name="args">Parameters which should be checked.</param>
        private void CheckParameters(
            ref string sourceMethod,
            ref string format,
            ref object[] args)
        {
            // check "predefined" string parameters
            // sourceMethod
            if (sourceMethod == null || sourceMethod.Length == 0)
            {
                // A missing source method is replaced so the central trace and observers always
                // get a non-empty name.
                sourceMethod = "no source method";
            }

            if (args == null)
            {
                // A null args array becomes one null entry, which the loop below turns into "null
                // ref". With no format this yields "Standard trace message with 1 parameter(s).
                // Parameter1 = {0}, ".
                args = new object[1];
            }

            int numberOfParameters = args.Length;
            // At most 8 parameters are passed on and any extra arguments are dropped. For example,
            // 10 arguments become a new array holding only the first 8.
            if (args.Length > 8)
            {
                numberOfParameters = 8;

                object[] tempParam = new object[8];
                for (int i = 0; i < numberOfParameters; i++)
                {
                    tempParam[i] = args[i];
                }
                args = tempParam;
            }

            // Iterate arguments and check entries. Replace "null" recod and entries with empty strings.
            for (int i = 0; i < numberOfParameters; i++)
            {
                if (args[i] == null)
                {
                    try
                    {
                        // args may really be a more derived array type, such as a string[] passed
                        // as object[]. Storing a string into an incompatible element type throws
                        // ArrayTypeMismatchException.
                        args[i] = "null ref";
                    }
                    catch (ArrayTypeMismatchException)
                    {
                        // In that case the values are copied into a real object[] so the
                        // replacement string can be stored. The caller's array is left untouched.
                        object[] temp = new object[args.Length];
                        args.CopyTo(temp, 0);
                        temp[i] = "null ref";
                        args = temp;
                    }
                }
                else
                {
                    // Values whose ToString() returns null or empty are shown as "empty". Note
                    // that a mismatched array copied above is still checked from its next element
                    // on.
                    if (string.IsNullOrEmpty(args[i].ToString()))
                    {
                        args[i] = "empty";
                    }
                }
            }

            // Set message if no parameter!
            bool messageNull = (format == null || format.Length == 0);

            if (messageNull)
            {
                // The generated format lists one placeholder per parameter. For two parameters:
                // "Standard trace message with 2 parameter(s). Parameter1 = {0}, Parameter2 = {1},
                // ".
                StringBuilder defMsg = new StringBuilder("Standard trace message with ");
                defMsg.Append(args.Length);
                defMsg.Append(" parameter(s). ");

                for (int i = 0; i < args.Length; i++)
                {
                    // The doubled braces produce literal "{0}", "{1}" placeholders in the
                    // resulting format string, which are filled in later when the message is
                    // formatted.
                    defMsg.Append(string.Format(
                        GlobalConstants.DefaultFormatProvider, 
                        "Parameter{0} = {{{1}}}, ", (i + 1), i));
                }
                
                format = defMsg.ToString();
            }
        }

        /// <summary>
        /// Performs trace entries to integrated .Net tools or in Siemens trace file.
        /// </summary>
        /// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
        /// <param name="traceLevel">The trace level to trace.</param>
        /// <param name="traceTime">The additional tracing item to be traced!</param>
        /// <param name="format">The format string.</param>
        /// <param name="args">An array of objects to format. Can be empty but not null.</param>
        private void PerformTracing(
            string sourceMethod,
            TraceLevel traceLevel,
            long traceTime,
            string format, 
            params object[] args)
        {
            // Parameters are cleaned once, before both the central trace and the observers, so
            // every receiver sees the same source method, format and arguments.
            this.CheckParameters(ref sourceMethod, ref format, ref args);

            m_ComponentTracer.PerformTracing(m_ClassName, sourceMethod, (int)traceLevel, 
                traceTime, format, args);

            // Observers are notified after the central trace output. Handlers run synchronously on
            // the tracing thread while the level's lock is held, so a slow handler delays every
            // tracer tracing at that level.
            switch (traceLevel)
            {
                case TraceLevel.Error:
                    lock (m_ErrorMessageObserverLock)
                    {
                        if (Tracer.m_ErrorMessageObserver != null)
                        {
                            // The event args carry the cleaned format and arguments, not a
                            // formatted message string.
                            Tracer.m_ErrorMessageObserver(
                                this,
                                new TraceEventArgs(
                                    m_ClassName,
                                    m_ComponentTracer.AssemblyName,
                                    sourceMethod,
                                    m_ComponentTracer.ComponentName,
                                    (int)traceLevel,
                                    format,
                                    args));
                        }
                    }
                    break;
                case TraceLevel.Warning:
                    lock (m_WarningMessageObserverLock)
                    {
                        if (Tracer.m_WarningMessageObserver != null)
                        {
                            Tracer.m_WarningMessageObserver(
                                this,
                                new TraceEventArgs(
                                    m_ClassName,
                                    m_ComponentTracer.AssemblyName,
                                    sourceMethod,
                                    m_ComponentTracer.ComponentName,
                                    (int)traceLevel,
                                    format,
                                    args));
                        }
                    }
                    break;
                case TraceLevel.Info:
                    lock (m_InformationMessageObserverLock)
                    {
                        if (Tracer.m_InformationMessageObserver != null)
                        {
                            Tracer.m_InformationMessageObserver(
                                this,
                                new TraceEventArgs(
                                    m_ClassName,
                                    m_ComponentTracer.AssemblyName,
                                    sourceMethod,
                                    m_ComponentTracer.ComponentName,
                                    (int)traceLevel,
                                    format,
                                    args));
                        }
                    }
                    break;
                case TraceLevel.Debug:
                    lock (m_DebugMessageObserverLock)
                    {
                        if (Tracer.m_DebugMessageObserver != null)
                        {
                            Tracer.m_DebugMessageObserver(
                                this,
                                new TraceEventArgs(
                                    m_ClassName,
                                    m_ComponentTracer.AssemblyName,
                                    sourceMethod,
                                    m_ComponentTracer.ComponentName,
                                    (int)traceLevel,
                                    format,
                                    args));
                        }
                    }
                    break;
                case TraceLevel.ApplicationInfo:
                    // This level has its own static event and lock, but nothing shown here ever
                    // calls the tracing path with ApplicationInfo.
                    lock (m_ApplicationInfoMessageObserverLock)
                    {
                        if (Tracer.m_ApplicationInfoMessageObserver != null)
                        {
                            Tracer.m_ApplicationInfoMessageObserver(
                                this,
                                new TraceEventArgs(
                                    m_ClassName,
                                    m_ComponentTracer.AssemblyName,
                                    sourceMethod,
                                    m_ComponentTracer.ComponentName,
                                    (int)traceLevel,
                                    format,
                                    args));
                        }
                    }
                    break;
            }
        }

        #endregion
    }
}
