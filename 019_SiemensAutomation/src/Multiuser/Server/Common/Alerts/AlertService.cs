/*
 * Keeps server alerts in a dictionary guarded by one lock and mirrors them to files once a folder
 * is set. SetAlertsFolder loads the existing "*.alert" files into memory. AddOrUpdate and Remove
 * change the dictionary first and then write or delete the matching file through Persist. Persist
 * only logs file errors, so the in-memory state holds even when the disk does not follow. Get
 * hands out a copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;

namespace Siemens.Automation.Multiuser.Server.Common.Alerts
{
    /// <summary>
    /// Holds the alerts in memory and, once a folder is set, also as one file per alert
    /// ("&lt;key&gt;.alert" holding the message) in that folder.
    /// </summary>
    public class AlertService : IAlertService
    {
        private const string s_Extension = ".alert";

        private readonly ILog m_Log;
        private readonly Dictionary<string, string> m_Alerts = new Dictionary<string, string>();
        private readonly object m_Sync = new object();
        private string m_Folder;

        public AlertService(ILog log)
        {
            m_Log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public void SetAlertsFolder(string folder)
        {
            lock (m_Sync)
            {
                // The folder is stored even when it does not exist yet; Persist creates it on the
                // first write. Loading merges file entries over the in-memory ones. Alerts added
                // before this call are not written to the new folder.
                m_Folder = folder;
                if (folder == null || !Directory.Exists(folder))
                {
                    return;
                }
                foreach (var file in Directory.GetFiles(folder, "*" + s_Extension))
                {
                    try
                    {
                        // The key is taken from the file name, so a key that GetFile had to
                        // sanitise comes back changed: "a/b" is saved as "a_b.alert" and reloaded
                        // as "a_b".
                        m_Alerts[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
                    }
                    catch (IOException e)
                    {
                        m_Log.WarnFormat("Alert file [{0}] could not be read: {1}", file, e.Message);
                    }
                }
            }
        }

        public void AddOrUpdate(string key, string message)
        {
            if (key == null) { throw new ArgumentNullException(nameof(key)); }
            lock (m_Sync)
            {
                // A null message is kept as null in memory, but the file gets empty text, so after
                // a reload the message reads "" instead.
                m_Alerts[key] = message;
                m_Log.WarnFormat("Alert [{0}]: {1}", key, message);
                Persist(folder => File.WriteAllText(GetFile(folder, key), message ?? string.Empty));
            }
        }

        public IDictionary<string, string> Get()
        {
            lock (m_Sync)
            {
                // Returns a copy so callers can enumerate it without holding m_Sync while the
                // service keeps changing.
                return m_Alerts.ToDictionary(x => x.Key, x => x.Value);
            }
        }

        public bool Remove(string key)
        {
            if (key == null) { throw new ArgumentNullException(nameof(key)); }
            lock (m_Sync)
            {
                // An unknown key returns false without touching the folder.
                if (!m_Alerts.Remove(key))
                {
                    return false;
                }
                m_Log.InfoFormat("Alert [{0}] acknowledged.", key);
                Persist(folder => File.Delete(GetFile(folder, key)));
                return true;
            }
        }

        /// <summary>
        /// Both callers hold m_Sync while calling this. Without a folder it does nothing.
        /// CreateDirectory recreates a folder that was deleted. IO and access errors are only
        /// logged, so the dictionary change already made still stands.
        /// </summary>
        private void Persist(Action<string> write)
        {
            if (m_Folder == null)
            {
                return;
            }
            try
            {
                Directory.CreateDirectory(m_Folder);
                write(m_Folder);
            }
            catch (IOException e)
            {
                m_Log.WarnFormat("Alerts folder [{0}] could not be updated: {1}", m_Folder, e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                m_Log.WarnFormat("Alerts folder [{0}] could not be updated: {1}", m_Folder, e.Message);
            }
        }

        private static string GetFile(string folder, string key)
        {
            var invalid = Path.GetInvalidFileNameChars();
            // Each invalid file name character becomes '_'. Backslash is added explicitly because
            // some platforms allow it in file names. As a result "a/b" and "a\b" map to the same
            // file, a_b.alert.
            var name = new string(key.Select(c => invalid.Contains(c) || c == '\\' ? '_' : c).ToArray());
            return Path.Combine(folder, name + s_Extension);
        }
    }
}
