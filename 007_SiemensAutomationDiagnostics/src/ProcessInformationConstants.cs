namespace Siemens.Automation.Diagnostics
{
    #region Constant Values

    /// <summary>
    /// Constants used for information about the target process.
    /// </summary>
    public static class ProcessInformationConstants
    {
        /// <summary>
        /// Name of the module.
        /// </summary>
        public const string ModuleName = "ModuleName";

        /// <summary>
        /// Name of the assembly.
        /// </summary>
        public const string AssemblyName = "AssemblyName";

        /// <summary>
        /// Address of the module.
        /// </summary>
        public const string Address = "Address";

        /// <summary>
        /// Address of the assembly.
        /// </summary>
        public const string AssemblyAddress = "AssemblyAddress";

        /// <summary>
        /// States if assembly is a dynamic one.
        /// </summary>
        public const string IsDynamic = "IsDynamic";

        /// <summary>
        /// States if assembly is a PE file.
        /// </summary>
        public const string IsPEFile = "IsPEFile";

        /// <summary>
        /// Size of the assembly.
        /// </summary>
        public const string Size = "Size";

        // Thread info
        /// <summary>
        /// States if the target process is running in debugging mode. 
        /// </summary>
        public const string DebuggingMode = "DebuggingMode";

        /// <summary>
        /// OS Thread Id of the thread.
        /// </summary>
        public const string OSThreadId = "Id";

        /// <summary>
        /// States the mode of the garbage collector of the thread.
        /// </summary>
        public const string GCMode = "GCMode";

        /// <summary>
        /// States if the thread is the finalizer.
        /// </summary>
        public const string IsFinalizer = "IsFinalizer";

        /// <summary>
        /// States if the thread is still alive or has already finished. 
        /// </summary>
        public const string IsAlive = "IsAlive";

        /// <summary>
        /// Managed thread Id.
        /// </summary>
        public const string ManagedThreadId = "ManagedThreadId";

        /// <summary>
        /// Number of locks held by the thread.
        /// </summary>
        public const string LockCount = "LockCount";

        /// <summary>
        /// Address of the stack base.
        /// </summary>
        public const string StackBase = "StackBase";

        /// <summary>
        /// Address of the stack limit.
        /// </summary>
        public const string StackLimit = "StackLimit";

        /// <summary>
        /// Thread abort is requested.
        /// </summary>
        public const string IsAbortRequested = "IsAbortRequested";

        /// <summary>
        /// States if the thread is suspended by the gargabe collector.
        /// </summary>
        public const string IsGCSuspendPending = "IsGCSuspendPending";

        /// <summary>
        /// States if the thread is suspended by the debugger. 
        /// </summary>
        public const string IsDebugSuspended = "IsDebugSuspended";

        /// <summary>
        /// States if the thread is a background thread.
        /// </summary>
        public const string IsBackground = "IsBackground";

        /// <summary>
        /// States if the thread is unstarted.
        /// </summary>
        public const string IsUnstarted = "IsUnstarted";

        /// <summary>
        /// States if the thread is in single-threaded appartment state.
        /// </summary>
        public const string IsSTA = "IsSTA";

        /// <summary>
        /// States if the thread is in multi-threaded appartment state.
        /// </summary>
        public const string IsMTA = "IsMTA";

        /// <summary>
        /// Name of the appdomain.
        /// </summary>
        public const string AppDomainName = "AppDomainName";

        /// <summary>
        /// Id of the process.
        /// </summary>
        public const string ProcessId = "Process Id";
    }

    #endregion
}
