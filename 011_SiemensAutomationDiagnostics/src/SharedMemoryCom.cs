using System;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// Names and sizes used for the shared memory communication with the service.
	/// </summary>
	public static class SharedMemoryCom
	{
		/// <summary>
		/// Name of the shared memory.
		/// </summary>
		public const string SharedMemoryName = "Global\\Siemens.Automation.Diagnostics.2006.Service.Memory";
		/// <summary>
		/// Name of the mutex guarding the shared memory.
		/// </summary>
		public const string SharedMutexName = "Global\\Siemens.Automation.Diagnostics.2006.Service.Mutex";
		/// <summary>
		/// Name of the event signalling that data is ready.
		/// </summary>
		public const string SharedEventDataReadyName = "Global\\Siemens.Automation.Diagnostics.2006.Service.Event.Start";
		/// <summary>
		/// Name of the event signalling that a command has been executed.
		/// </summary>
		public const string SharedEventCmdExecutedName = "Global\\Siemens.Automation.Diagnostics.Service.2006.Event.End";
		/// <summary>
		/// Size of the shared memory in bytes.
		/// </summary>
		public const int SharedMemoryComSize = 4096;
	}
}
