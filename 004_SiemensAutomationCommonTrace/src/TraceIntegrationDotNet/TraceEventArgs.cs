namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using Siemens.Automation.ComponentContracts;
    using Global;

    /// <summary>
    ///  EventArgs providing information of the trace event to be forwarded.
    /// </summary>
    [InternalUseAttribute]
    public class TraceEventArgs : EventArgs
    {
        private string m_ClassName;
        private string m_AssemblyInfo;
        private string m_MethodName;
        private string m_TraceCategory;
        private string m_FormatString;
        private object[] m_Args;
        private int m_TraceLevel;

        /// <summary>
        /// Gets the name of the tracer to which the message belongs.
        /// </summary>
        /// <value>The name of the class.</value>
        public string ClassName
        {
            get { return this.m_ClassName; }
        }

        /// <summary>
        /// Gets the assembly information the message belongs to.
        /// </summary>
        /// <value>The assembly information.</value>
        public string AssemblyInfo
        {
            get { return this.m_AssemblyInfo; }
        }

        /// <summary>
        /// Gets the name of the method ahead of which the tracing was invoked.
        /// </summary>
        /// <value>The name of the method.</value>
        public string MethodName
        {
            get { return this.m_MethodName; }
        }

        /// <summary>
        /// Gets the String representing the category the trace message.
        /// </summary>
        /// <value>The trace category.</value>
        public string TraceCategory
        {
            get { return this.m_TraceCategory; }
        }

        /// <summary>
        /// Gets the format string of the trace message.
        /// </summary>
        /// <value>The format string.</value>
        public string FormatString
        {
            get { return this.m_FormatString; }
        }

        /// <summary>
        /// Gets the integer number representing the fine grained trace level of the trace message.
        /// </summary>
        /// <value>The trace level.</value>
        public int TraceLevel
        {
            get { return this.m_TraceLevel; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="className">The name of the class.</param>
        /// <param name="assemblyInfo">The assembly information.</param>
        /// <param name="methodName">The name of the method.</param>
        /// <param name="traceCategory">The trace category.</param>
        /// <param name="format">The format string.</param>
        /// <param name="args">The arguments.</param>
        public TraceEventArgs(string className, string assemblyInfo, string methodName, string traceCategory, string format, params object[] args)
        {
            // The trace level is not set by this constructor, so it keeps the default of zero.
            this.m_ClassName = className;
            this.m_AssemblyInfo = assemblyInfo;
            this.m_MethodName = methodName;
            this.m_TraceCategory = traceCategory;
            this.m_FormatString = format;
            // The array is stored as given, so any later change the caller makes to it shows up in
            // this instance; only GetArgs hands out a copy.
            this.m_Args = args;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="className">The name of the class.</param>
        /// <param name="assemblyInfo">The assembly information.</param>
        /// <param name="methodName">The name of the method.</param>
        /// <param name="traceCategory">The trace category.</param>
        /// <param name="traceLevel">The trace level.</param>
        /// <param name="format">The format string.</param>
        /// <param name="args">The arguments.</param>
        public TraceEventArgs(string className, string assemblyInfo, string methodName, string traceCategory, int traceLevel, string format, params object[] args)
        {
            this.m_ClassName = className;
            this.m_AssemblyInfo = assemblyInfo;
            this.m_MethodName = methodName;
            this.m_TraceCategory = traceCategory;
            this.m_FormatString = format;
            this.m_Args = args;
            this.m_TraceLevel = traceLevel;
        }

        /// <summary>
        /// Overrides <see cref="M:System.Object.ToString()"/> method.
        /// </summary>
        /// <returns>String containing the tracer name, assembly named tracer belongs to, method name the trace is invoked within, trace category and formatted trace message.</returns>
        public override string ToString()
        {
            // The category value has no closing quote or separator, so the formatted message
            // follows it directly; string.Format throws if the format string is null or refers to
            // more arguments than exist.
            return "tracer name: '" + this.m_ClassName + "'; "
                    + "assembly information: '" + this.m_AssemblyInfo + "'; "
                    + "method name: '" + this.m_MethodName + "'; "
                    + "trace category: '" + this.m_TraceCategory
                    + string.Format(GlobalConstants.DefaultFormatProvider, this.m_FormatString, this.m_Args);
        }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <returns>Returns a copy of the arguments.</returns>
        public object[] GetArgs()
        {
            // A null argument array gives null, not an empty array.
            object[] copyOfArgs = null;
            if (this.m_Args != null)
            {
                copyOfArgs = new object[this.m_Args.Length];
                // Only a shallow copy is made, so the argument objects are still shared with this
                // instance.
                this.m_Args.CopyTo(copyOfArgs, 0);
            }

            return copyOfArgs;
        }
    }
}
