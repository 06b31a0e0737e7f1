namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// <para>The ITrace interface is used to trace any kind of diagnosis information. Since the interface is determined
    /// as PubliceUse all it's methods are designed using the "keep it simple" approach, so in case of doubt in which
    /// level to use an error output, use the "Error(sourceMethod, message)" (resp. the equivalent for the lower levels). </para>
    /// <para>Here are some hints which output levels to use in special cases:</para>
    /// <list type="bullet">
    /// <item>Error level should be reserved when you know exactly what caused an error (e.g. System runs out of memory).</item>
    /// <item>Warning level should be used when the origin of an error is unkown (e.g. called function returned a value which you
    /// shouldn't go back).</item>
    /// <item>Information should be outputed in a more detailed way (e.g. values of variables which are used for specific calculations).</item>
    /// <item>Debug level should be used if you're not really sure what function you're using in a given protocol/context.</item>
    /// </list>
    /// <para>If you have questions, please ask the architect.</para>
    /// <para>Usage samples for using the ITrace interface are given in the section <see cref="ITraceManager"/>.</para>
    /// </summary>
    /// <example>
    /// <para>This samples shows how trace functionality can be used by the client.</para>
    /// <code>
    /// 
    /// [assembly: SubsystemType(new Type[] {typeof(ProjectManager.MySubSystem)})] 
    /// 
    /// namespace ProjectManager
    /// {
    ///     using System;
    ///     using Siemens.Automation.CommonTrace.TraceIntegrationDotNet;
    /// 
    ///     // important: to use tracing feature including call stack
    ///     // you MUST declare the assembly
    ///     
    ///     private class MySubSystem : BaseSubSystem
    ///     {
    ///         // define a static or member object of interface ITrace
    ///         // if you are defining a static tracer, it is recommended
    /// 
    ///         private static ITrace s_Trace;
    ///     
    ///         // get an instance of ITrace for your class
    ///         // for this you can use the TraceManager's 
    ///         // method CreateTracer(componentName)
    ///         // you can also use the overloaded generic version of
    ///         // the ITraceManager.CreateTracer<T>(componentName)
    ///         
    ///         s_Trace = TraceManager.CreateTracer(componentName);
    ///         
    ///         // or
    ///         
    ///         s_Trace = TraceManager.CreateTracer<MySubSystem>(componentName);
    ///         
    ///         // use the tracer to trace something in your methods or constructors
    ///         // note that you do not need to give the full qualified method name,
    ///         // whenever you are using class inheritence (e.g. calling the base class 
    ///         // constructor etc.) it is sufficient to give a "*" to indicate that the current
    ///         // call will be within a construtor/destructor/method
    ///         
    ///         s_Trace.Debug("*", "This trace clause should be placed in each method (should print something) ...");
    ///         
    ///         // for additional information on how to use the ITrace interface
    ///         // please refer to the introducing code sample given above
    ///         // (in section: ITraceManager)
    ///     }
    /// }
    /// </code>
    /// </example>
    [Obsolete("Siemens.Automation.CommonTrace.IntegrationDotNet should not be used anymore. " +
        "Instead, Event Tracing for Windows (ETW) should be used where appropriate.For more info see https://wiki.example/HowTo_Use_Tracing.")]
    [PublicUse]
    public interface ITrace
    {
        #region Properties
        /// <summary>
        /// Callers can check these before building costly arguments.
        /// </summary>
        bool IsErrorAllowed
        {
            get;
        }

        bool IsWarningAllowed
        {
            get;
        }

        bool IsInfoAllowed
        {
            get;
        }

        bool IsDebugAllowed
        {
            get;
        }
        #endregion Properties

        #region Error
        /// <summary>
        /// sourceMethod names the calling method. "*" stands for the current method, as in the
        /// example above.
        /// </summary>
        void Error(string sourceMethod, string message);
        void Error(string sourceMethod, string format, object arg1);
        void Error(string sourceMethod, string format, object arg1, object arg2);
        void Error(string sourceMethod, string format, object arg1, object arg2, object arg3);
        /// <summary>
        /// The params overload also covers more than three arguments.
        /// DefaultSettings.MaxNumberOfArguments is 8.
        /// </summary>
        void Error(string sourceMethod, string format, params object[] args);
        #endregion Error

        #region Warning
        void Warning(string sourceMethod, string message);
        void Warning(string sourceMethod, string format, object arg1);
        void Warning(string sourceMethod, string format, object arg1, object arg2);
        void Warning(string sourceMethod, string format, object arg1, object arg2, object arg3);
        void Warning(string sourceMethod, string format, params object[] args);
        #endregion Warning

        #region Info
        void Info(string sourceMethod, string message);
        void Info(string sourceMethod, string format, object arg1);
        void Info(string sourceMethod, string format, object arg1, object arg2);
        void Info(string sourceMethod, string format, object arg1, object arg2, object arg3);
        void Info(string sourceMethod, string format, params object[] args);
        #endregion Info
        
        #region Debug
        void Debug(string sourceMethod, string message);
        void Debug(string sourceMethod, string format, object arg1);
        void Debug(string sourceMethod, string format, object arg1, object arg2);
        void Debug(string sourceMethod, string format, object arg1, object arg2, object arg3);
        void Debug(string sourceMethod, string format, params object[] args);
        #endregion  
    }
}
