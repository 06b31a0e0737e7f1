/*
 * Pairs a ViewClosed event with an OnViewClosed method for view shutdown.
 */
using System;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel
{
    public interface INotifyViewClosed
    {
        event EventHandler ViewClosed;

        void OnViewClosed();
    }
}
