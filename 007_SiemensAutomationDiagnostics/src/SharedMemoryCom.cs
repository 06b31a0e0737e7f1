using System;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Information about the current computer system.
    /// </summary>
    internal struct SYSTEM_INFO
    {
        /// <summary>
        /// The field order and sizes follow the native SYSTEM_INFO layout; reordering them breaks
        /// marshaling.
        /// </summary>
        internal short wProcessorArchitecture;
        internal short wReserved;
        internal int dwPageSize;
        internal IntPtr lpMinimumApplicationAddress;
        internal IntPtr lpMaximumApplicationAddress;
        /// <summary>
        /// The native field is pointer-sized.
        /// </summary>
        internal IntPtr dwActiveProcessorMask;
        internal int dwNumberOfProcessors;
        internal int dwProcessorType;
        internal int dwAllocationGranularity;
        internal short wProcessorLevel;
        internal short wProcessorRevision;
    }

    #region Shared Memory Communication

    /// <summary>
    /// This class holds all relevant data for shared memory communication.
    /// <para>
    /// *<i>Note: At the moment no thread id is put into these names. This may be done to be
    /// able to establish a communication with more than thread.</i>*
    /// </para>
    /// </summary>
    public static class SharedMemoryCom
    {
        #region Shared Memory Name

        /// <summary>
        /// Name of the shared memory for communication. It contains control information
        /// as well as symbol file information.
        /// </summary>
        public const string SharedMemoryName = "Global\\Siemens.Automation.Diagnostics.2006.Service.Memory";

        #endregion

        #region Shared Mutex

        /// <summary>
        /// Name of a mutex shared with the diagnostics service.
        /// </summary>
        public const string SharedMutexName = "Global\\Siemens.Automation.Diagnostics.2006.Service.Mutex";

        #endregion

        #region Shared Event

        /// <summary>
        /// Name of an event which is signaled by the caller to publish the new written data.
        /// </summary>
        public const string SharedEventDataReadyName = "Global\\Siemens.Automation.Diagnostics.2006.Service.Event.Start";
        /// <summary>
        /// Name of an event which is signaled by the diagnostics service to inform the caller
        /// that the command has been executed.
        /// </summary>
        public const string SharedEventCmdExecutedName = "Global\\Siemens.Automation.Diagnostics.Service.2006.Event.End";

        #endregion

        #region Shared Memory Size
        /// <summary>
        /// Size of the share memory for command / responses.
        /// </summary>
        public const int SharedMemoryComSize = 4096;
        #endregion Shared Memory Size
    }
    #endregion Shared Memory Communication
}
