using System;

namespace Siemens.Automation.Diagnostics.Client.Utilities
{
    /// <summary>
    /// A started process, as <see cref="IProcessStarter"/> hands it back.
    /// </summary>
    internal interface IProcess
    {
        int Id { get; }

        IntPtr Handle { get; }

        int ExitCode { get; }

        void Close();

        void WaitForExit();
    }
}
