using System;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Progress
{
    /// <summary>
    /// A progress animation on the console; it runs until it is disposed.
    /// </summary>
    internal interface IConsoleProgress : IDisposable
    {
    }
}
