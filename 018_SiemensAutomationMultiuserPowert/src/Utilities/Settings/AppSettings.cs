/*
 * Stores per-user settings as one Dictionary<string, object> that BinaryFormatter writes to an
 * isolated storage file. Each call reads the whole file again. Save and Remove change the
 * dictionary and rewrite the whole file, and Load returns null for an absent key. Stored values
 * must be serializable by BinaryFormatter.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Settings
{
    /// <summary>
    /// Settings of the current user, persisted in the isolated storage file PowerTool.txt.
    /// </summary>
    internal class AppSettings : IAppSettings
    {
        private const string m_FileName = "PowerTool.txt";

        public void Save(string sourceKey, object source)
        {
            // Reads the current settings first, so a Save keeps every other key that is already
            // stored.
            var allData =  GetSettingsList();
            // A key that already exists is overwritten, so the last Save for a key wins.
            if (allData.Keys.Contains(sourceKey))
            {
                allData[sourceKey] = source;
            }
            else
            {
                allData.Add(sourceKey, source);
            }
            
            // The same scope and evidence types appear in all three methods. They must match for
            // every method to reach the same file.
            using (var isoStore = IsolatedStorageFile.GetStore(
                IsolatedStorageScope.User
                | IsolatedStorageScope.Domain
                | IsolatedStorageScope.Assembly, typeof(System.Security.Policy.Url), typeof(System.Security.Policy.Url)))
            {
                // FileMode.Create truncates the file, so shorter data leaves no old bytes behind.
                using (var stream = new IsolatedStorageFileStream(m_FileName, System.IO.FileMode.Create, isoStore))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, allData);
                }
            }
        }

        public object Load(string targetKey)
        {
            var allData = GetSettingsList();
            // Returns null for a missing key. A key stored with the value null gives the same
            // result.
            return allData.Keys.Contains(targetKey) ? allData[targetKey] : null;
        }

        public void Remove(string sourceKey)
        {
            var allData = GetSettingsList();
            // The file is rewritten only when the key existed. Removing an absent key changes
            // nothing.
            if (allData.Keys.Contains(sourceKey))
            {
                allData.Remove(sourceKey);

                using (var isoStore = IsolatedStorageFile.GetStore(
                    IsolatedStorageScope.User
                    | IsolatedStorageScope.Domain
                    | IsolatedStorageScope.Assembly, typeof(System.Security.Policy.Url), typeof(System.Security.Policy.Url)))
                {
                    using (var stream = new IsolatedStorageFileStream(m_FileName, System.IO.FileMode.Create, isoStore))
                    {
                        var formatter = new BinaryFormatter();
                        formatter.Serialize(stream, allData);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Settings Repository
        /// </summary>
        /// <returns>Dictionary of type String,Object</returns>
        private static Dictionary<string, object> GetSettingsList()
        {
            using (var isoStore = IsolatedStorageFile.GetStore(
                IsolatedStorageScope.User
                | IsolatedStorageScope.Domain
                | IsolatedStorageScope.Assembly, typeof(System.Security.Policy.Url), typeof(System.Security.Policy.Url)))
            {
                // OpenOrCreate makes an empty file on first use. The length check below then
                // yields an empty dictionary instead of deserializing nothing.
                using (var stream = new IsolatedStorageFileStream(m_FileName, System.IO.FileMode.OpenOrCreate, isoStore))
                {
                    var data = new Dictionary<string, object>();
                    if (stream.Length > 0)
                    {
                        var formatter = new BinaryFormatter();
                        // The cast assumes the file holds the dictionary that Save or Remove
                        // wrote.
                        data = (Dictionary<string, object>)formatter.Deserialize(stream);
                    }
                    return data;
                }
            }
        }
    }
}
