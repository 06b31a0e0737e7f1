using System;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    /// <summary>
    /// One running project server process.
    /// </summary>
    internal interface ISubprocess : IDisposable
    {
        bool HasExited { get; }

        int Port { get; }

        string ProjectName { get; }

        /// <summary>
        /// Tells the process to stop, without waiting.
        /// </summary>
        void Stop();

        /// <summary>
        /// Waits for the process to end; kills it and returns false when it does not end in time.
        /// </summary>
        bool WaitForStop();
    }
}
