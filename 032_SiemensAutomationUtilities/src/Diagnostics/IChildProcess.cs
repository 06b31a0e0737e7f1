using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Utilities.Diagnostics
{
    /// <summary>
    /// A running child process that can be asked to cancel.
    /// </summary>
    [PublicUse]
    public interface IChildProcess
    {
        /// <summary>
        /// Asks the process to stop: it is sent the line "Cancel" on its standard input.
        /// </summary>
        void Cancel();
    }
}
