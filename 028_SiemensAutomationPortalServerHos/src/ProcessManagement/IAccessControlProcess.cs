using System;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    /// <summary>
    /// The running access-control server process.
    /// </summary>
    internal interface IAccessControlProcess : IDisposable
    {
        bool HasExited { get; }

        int Port { get; }

        void Stop();

        bool WaitForStop();
    }
}
