/*
 * Loads and saves server settings through a .NET application configuration file whose appSettings
 * section holds one string per setting. Reading turns the appSettings entries into a dictionary,
 * serializes it to JSON and populates a ServerSettings object from that JSON. Writing runs the
 * same route backwards: it serializes the settings object, splits it into key-value pairs and adds
 * or updates each pair in the file. The file is opened afresh on every call through an
 * exe-configuration file map, so the path and the logger are the only state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using Ninject;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using System.IO;

namespace Siemens.Automation.Portal.Server.Configuration
{
    /// <summary>
    /// Represents the on-disk XML configuration file of the Server.
    /// </summary>
    /// <remarks>
    /// Defaults to the expected location of the configuration file in a server installation.
    /// </remarks>
    internal class ConfigFile
    {
        /// <summary>
        /// The default path is a file named after the executing assembly plus ".config", inside the
        /// default configuration folder.
        /// </summary>
        public ConfigFile() : this(GetDefaultFileName()) { }

        /// <summary>
        /// The logger to log messages to.
        /// </summary>
        [Inject, Optional]
        public ILog Log { get; set; } = NullLog.Instance;

        public ConfigFile(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// The full path to the configuration file.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Attempts to reads the configuration file.
        /// </summary>
        /// <param name="settings">The configuration that was parsed, or <c>null</c> if no configuration could be found.</param>
        /// <returns><c>true</c> if a configuration file could be read; <c>false</c> otherwise.</returns>
        public bool TryRead(out ServerSettings settings)
        {
            // Only ConfigFileException is turned into false. Read wraps failures inside its try
            // block in that type, so those failures give false with settings set to null.
            try
            {
                settings = Read();
                return true;
            }
            catch (ConfigFileException)
            {
                settings = null;
                return false;
            }
        }

        /// <summary>
        /// Reads the configuration file.
        /// </summary>
        public ServerSettings Read()
        {
            Log.DebugFormat("Config file: [{0}]", FileName);
            try
            {
                var serverSettings = new ServerSettings();
                // Each appSettings key becomes a JSON property name, so keys must match
                // ServerSettings member names. All values are strings at this point; for example,
                // key A with value "5" becomes {"A":"5"}, and JSON.NET then fills an int member A
                // with 5.
                string objectSerialized = JsonConvert.SerializeObject(GetConfiguration().AppSettings.Settings.Cast<KeyValueConfigurationElement>().ToDictionary(e => e.Key, e => e.Value));
                // With Populate, members that are absent from the file are set to their
                // [DefaultValue] attribute values instead of keeping the values the constructor
                // gave them.
                JsonConvert.PopulateObject(objectSerialized, serverSettings, new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Populate
                });
                Log.DebugFormat("Read config: {0}", objectSerialized);
                return serverSettings;
            }
            catch (Exception ex)
            {
                // The full exception goes only to the debug log, and the error log gets just the
                // file name. The original exception travels on as the inner exception.
                Log.DebugFormat("Exception while reading config file: {0}", ex);
                Log.ErrorFormat("Could not read config file '{0}'", FileName);
                throw new ConfigFileException("Could not read config file '" + FileName + "'", ex);

            }
        }


        public void Write(ServerSettings config)
        {
            Log.Info("Writing configuration file.");
            // When serializing, Populate also writes members that equal their default values, so
            // every member is written to the file, not only the changed ones.
            string jsonObjectString = JsonConvert.SerializeObject(config, new JsonSerializerSettings
            {
                DefaultValueHandling = DefaultValueHandling.Populate
            });

            // Deserializing into a string dictionary requires every member to serialize as a JSON
            // scalar. Numbers become text, so 5 becomes "5".
            var configKeysValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonObjectString);
            System.Configuration.Configuration configurationFile = GetConfiguration();
            KeyValueConfigurationCollection allSettings = configurationFile.AppSettings.Settings;

            // Keys that are already in the file but absent from the settings are left as they are,
            // because the loop only adds or updates.
            foreach (var kvp in configKeysValues)
            {
                string key = kvp.Key;
                string value = kvp.Value;
                AddOrUpdate(allSettings, key, value);
                Log.InfoFormat("\t{0} = {1}", key, value);
            }
            // The file is saved only here, after all keys are set, so an exception earlier in the
            // method leaves the file on disk unchanged.
            configurationFile.Save();

            Log.DebugFormat("Write to config: {0}", jsonObjectString);
        }

        private static string GetDefaultFileName()
        {
            string cfgDir = ServerFolders.GetDefaultConfigFolder();
            string cfgFile = Path.GetFileName(Assembly.GetExecutingAssembly().Location) + ".config";
            return Path.Combine(cfgDir, cfgFile);
        }

        private System.Configuration.Configuration GetConfiguration()
        {
            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = FileName };
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }

        private static void AddOrUpdate(KeyValueConfigurationCollection settings, string key, string value)
        {
            // The indexer returns null for a missing key, which leads to Add. An existing entry is
            // changed in place.
            var kvc = settings[key];
            if (kvc == null)
            {
                settings.Add(key, value);
                return;
            }
            kvc.Value = value;
        }
    }
}
