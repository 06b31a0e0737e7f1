namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using System.Diagnostics.CodeAnalysis;
using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// This interface describes an ITraceManager to create ITrace instances.
    /// </summary>
    /// <example>
    /// <para>This example shows how to use ITraceManager to create ITrace objects and how to trace information about
    /// your tool.</para>
    /// <code>
    ///
    /// using System;
    /// using System.IO;
    /// using System.Text;
    /// using System.Diagnostics;
    /// using System.Collections;
    /// using System.Reflection;
    /// using System.Globalization;
    /// using Siemens.Automation.CommonTrace.TraceIntegrationDotNet;
    ///
    /// [assembly: SubsystemType(new Type[] {typeof(ProjectManager.MySubSystem)})]
    ///
    /// namespace ProjectManager
    /// {
    ///    private class MySubSystem : BaseSubSystem 
    ///    {
    ///        // implementation ...
    ///        private static ITrace s_Trace;     
    ///        s_Trace = TraceManager.CreateTracer(componentName);
    ///        s_Trace = TraceManager.CreateTracer<MySubSystem>(componentName);
    ///        s_Trace.Debug("*", "This trace clause should be placed in each method (should print something) ...");   
    ///    }
    ///
    ///}
    ///
    /// </code>
    /// </example>
    [Obsolete("Siemens.Automation.CommonTrace.IntegrationDotNet should not be used anymore. " +
        "Instead, Event Tracing for Windows (ETW) should be used where appropriate.For more info see https://wiki.example/HowTo_Use_Tracing.")]
    [PublicUse]
    public interface ITraceManager
    {
        #region Methods
        /// <summary>
        /// The parameter name is spelled "componenteName". Renaming it breaks callers that pass it
        /// by name.
        /// </summary>
        ITrace CreateTracer(string componenteName);
        /// <summary>
        /// T is the class that owns the tracer.
        /// </summary>
        ITrace CreateTracer<T>(string componenteName);
        #endregion Methods
    }
}
