namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;
    /// <summary>
    /// Default settings.
    /// </summary>
    [InternalUse]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", 
        Justification="This is a static helper class containing defaults. No real coupling.")]
    public static class DefaultSettings
    {
        /// <summary>
        /// 100 04/05/2006 Default list size for each component's filter lists 100.  Replaced the filter lists by flags 04/05/2006
        /// </summary>
        /// <remarks>
        /// No longer in use. Defined only for compatibility to TIA trace libs.
        /// </remarks>
        [Obsolete("No longer in use. Defined only for compatibility to TIA trace libs.", false)]
        public const int DefaultTraceFilterListSize = 100;

        /// <summary>
        /// Default trace filter level.
        /// </summary>
        public const int DefaultTraceFilterLevel = 3;

        /// <summary>
        /// 1024 Default size of internal trace message buffer.
        /// </summary>
        public const int DefaultTraceMessageBufferSize = 1024;

        /// <summary>
        /// 1048576 10/06/2005 Maximum size of trace message buffers.  Increased from 64K to 1024K 10/06/2005
        /// </summary>
        public const int MaxTraceMessageBufferSize = 1024 * 1024;

        /// <summary>
        /// 10485760 10/06/2005 Maximum size of trace message buffer pool.  Increased from 640K to 10240K 10/06/2005
        /// </summary>
        public const int MaxTraceMessageBufferPoolSize = 10 * 1024 * 1024;

        /// <summary>
        /// 20
        /// </summary>
        public const int DefaultPoolSize = 20;

        /// <summary>
        /// Defines max number of parameters is alloed in tracing.
        /// </summary>
        public const int MaxNumberOfArguments = 8;

        /// <summary>
        /// Defines the file line that is returned when the file line could not be evaluated.
        /// </summary>
        public const int NoFileLinePossible = 0;

        /// <summary>
        /// Defines the file name that is returned when the file name could not be evaluated.
        /// Possible locations for this case are if the class is not compiled in debug mode.
        /// </summary>
        public const string NoFileNamePossible = @"no file name";

        /// <summary>
        /// Returned when the module path could not be evaluated, in the same way as the file name
        /// above.
        /// </summary>
        public const string NoModulePathPossible = @"no module path";
    }
}
