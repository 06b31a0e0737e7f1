namespace Siemens.Automation.Diagnostics.Client.Utilities
{
    /// <summary>
    /// Starts a process with the given arguments.
    /// </summary>
    internal interface IProcessStarter
    {
        IProcess Start(string fileName, string arguments);
    }
}
