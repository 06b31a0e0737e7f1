using System;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Watcher for the server system time.
    /// </summary>
    public interface ISystemTimeWatcher
    {
        /// <summary>
        /// If system time changes, this event gets invoked.
        /// </summary>
        event EventHandler TimeChanged;
    }
}
