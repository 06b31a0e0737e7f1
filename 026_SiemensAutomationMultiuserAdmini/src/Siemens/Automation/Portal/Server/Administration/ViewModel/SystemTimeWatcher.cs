/*
 * Relays Windows system time changes as its own TimeChanged event. On each
 * SystemEvents.TimeChanged it first clears TimeZoneInfo's cached data, so listeners that convert
 * to local time afterwards use the current zone settings. The event is raised only when there are
 * subscribers.
 */
#region Used namespaces

using System;

using Microsoft.Win32;

using Siemens.Automation.Multiuser.Administration.UI.ViewModel;

#endregion Used namespaces

namespace Siemens.Automation.Portal.Server.Administration.ViewModel
{
    public class SystemTimeWatcher : ISystemTimeWatcher
    {
        #region ISystemTimeWatcher

        public event EventHandler TimeChanged;

        #endregion ISystemTimeWatcher

        #region Constructors

        public SystemTimeWatcher()
        {
            SystemEvents.TimeChanged += (s, e) =>
                                        {
                                            TimeZoneInfo.ClearCachedData();
                                            TimeChanged?.Invoke(this, EventArgs.Empty);
                                        };
        }

        #endregion Constructors
    }
}
