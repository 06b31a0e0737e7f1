using System;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    /// <summary>
    /// Starts the project server of a project and returns once it has acknowledged its start.
    /// </summary>
    internal interface ISubprocessFactory
    {
        ISubprocess CreateAndWait(string projectName, Action<Subprocess> exitCallbak);
    }
}
