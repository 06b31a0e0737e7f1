using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.Common.Alerts
{
    /// <summary>
    /// The alerts a server shows its clients (e.g. "DiskFull"), by key, until acknowledged.
    /// </summary>
    public interface IAlertService
    {
        /// <summary>
        /// Keeps the alerts in this folder, so they outlive a restart of the server.
        /// </summary>
        void SetAlertsFolder(string folder);

        void AddOrUpdate(string key, string message);

        IDictionary<string, string> Get();

        /// <summary>
        /// Acknowledges an alert; false if there is no alert with this key.
        /// </summary>
        bool Remove(string key);
    }
}
