namespace Siemens.Automation.Utilities.ApplicationConfiguration {

    using ComponentContracts;

    using System.IO;
    using System;
    using System.Threading;

    [PublicUse]
    public static class AppConfigFacade {

        // If we are executed within UnitTest then we don't want any files to be 
        // read from the development machine because this would impact other engineers.
        private static IConfigurationFilePathProvider s_ConfigurationFilePathProvider =
            new EnvironmentalConfigurationFilePathProvider();

        // internal scope is needed for unit testing
        internal interface IConfigurationFilePathProvider {
            
            string ConfigurationFilePath {
                get;
                set;
            }
        }

        /// <summary>
        /// Swaps the provider in and restores the previous one on Dispose; nested gates must be
        /// disposed in reverse order to restore correctly.
        /// </summary>
        internal static IDisposable SetConfigurationFilePathProvider(IConfigurationFilePathProvider configurationFilePathProvider) {
            return new ConfigurationFilePathProviderGate(configurationFilePathProvider);
        }

        private sealed class EnvironmentalConfigurationFilePathProvider : IConfigurationFilePathProvider {

            const string s_TiaConfigVariable = "TIAConfigurationFile";

            string IConfigurationFilePathProvider.ConfigurationFilePath {
                get {
                    return Environment.GetEnvironmentVariable(s_TiaConfigVariable, EnvironmentVariableTarget.Process);
                }
                set {
                    Environment.SetEnvironmentVariable(s_TiaConfigVariable, value, EnvironmentVariableTarget.Process);
                }
            }
        }

        private sealed class ConfigurationFilePathProviderGate : IDisposable {

            private readonly IConfigurationFilePathProvider m_OriginalProvider;

            public ConfigurationFilePathProviderGate(IConfigurationFilePathProvider configurationFilePathProvider) {
                this.m_OriginalProvider = AtomicSetProvider(configurationFilePathProvider);
            }

            void IDisposable.Dispose() {
                AtomicSetProvider(m_OriginalProvider);
            }

            private static IConfigurationFilePathProvider AtomicSetProvider(IConfigurationFilePathProvider newProvider) {
                // Interlocked.Exchange returns the old provider and installs the new one in one
                // atomic step.
                var oldValue = Interlocked.Exchange(ref s_ConfigurationFilePathProvider, newProvider);
                return oldValue;
            }
        }

        /// <summary>
        /// Not read-only: when a single overlay is found, its path is stored in the provider.
        /// </summary>
        public static bool ConfigurationExists() {
            string basePath;
            string configFilePath;
            return DetermineConfiguration(out basePath, out configFilePath);
        }

        public static FileSystemAccess GetFileSystemAccess(FileSystemParams parameters) {
            
            string basePath;
            string configFilePath;

            bool configFileAvailable = DetermineConfiguration(out basePath, out configFilePath);

            try {
                return configFileAvailable
                           ? Parser.Parse(parameters, basePath, configFilePath)
                           : Parser.CreateNoOverlay(parameters, basePath);
            } catch (IOException ex) {

                // Do not catch its descendants
                if (ex.GetType() != typeof (IOException)) {
                    throw;
                }

                throw new IOException("Unable to parse the configuration file \"" + configFilePath +
                                      "\" due to IOException", ex);
            }
        }

        public static FileSystemAccess GetFileSystemAccessNoOverlay(FileSystemParams parameters) {
            // Ignores the provider and the default file; only the base path is used.
            return Parser.CreateNoOverlay(parameters, AppConfigUtilities.GetBasePath());
        }

        public static FileSystemAccess GetFileSystemAccessForConfigFile(
                                       FileSystemParams parameters, string absoluteBasePath, string absoluteConfigFilePath) {
            if (string.IsNullOrEmpty(absoluteBasePath)) {
                throw new ArgumentNullException("absoluteBasePath");
            }
            
            if (string.IsNullOrEmpty(absoluteConfigFilePath)) {
                throw new ArgumentNullException("absoluteConfigFilePath");
            }

            if (!Directory.Exists(absoluteBasePath)) {
                throw new DirectoryNotFoundException("Directory '" + absoluteBasePath + "' does not exist.");
            }

            if (!File.Exists(absoluteConfigFilePath)) {
                throw new FileNotFoundException("TIA configuration file not found.", absoluteConfigFilePath);
            }

            // Leaves the provider untouched, unlike the default lookup.
            return Parser.Parse(parameters, absoluteBasePath, absoluteConfigFilePath);
        }

        public static void SetConfiguration(string absoluteConfigFilePath) {

            if (string.IsNullOrEmpty(absoluteConfigFilePath)) {
                throw new ArgumentNullException("absoluteConfigFilePath");
            }

            if (!Path.IsPathRooted(absoluteConfigFilePath)) {
                throw new ArgumentException("'" + absoluteConfigFilePath + "' is not an absolute path.");
            }

            // Only checks that the path is rooted, not that the file exists; later lookups then
            // return true for it without checking.
            s_ConfigurationFilePathProvider.ConfigurationFilePath = absoluteConfigFilePath;
        }

        public static void ResetConfiguration() {
            // Clearing the path makes the next lookup fall back to the default file and overlay
            // search.
            s_ConfigurationFilePathProvider.ConfigurationFilePath = null;
        }


        /// <summary>
        /// If there is a configuration file we try to extract its base path.
        /// </summary>
        private static bool DetermineConfiguration(out string basePath, out string configFilePath) {

            // Prepare the default paths "just in case".
            basePath = AppConfigUtilities.GetBasePath();
            string envConfigFilePath = s_ConfigurationFilePathProvider.ConfigurationFilePath;

            // If the environment variable was set we "simply" use it as config file path
            // and return true. Note that we don't overwrite the base path since the calling process (Windows Service) 
            // might be blocking certain paths outside a certain directory tree.
            if (!string.IsNullOrEmpty(envConfigFilePath)) {
                configFilePath = envConfigFilePath;
                return true;
            }

            // OK, we need to use the default file name with the default base path.
            configFilePath = Path.Combine(basePath, @"TIA-Configuration.xml");

            // .. and the default file must exist so we check for it. If it is absent we simply exit telling the callers that a configuration file cannot be used.
            if (!File.Exists(configFilePath)) {
                return false;
            }

            // We try to extract the base path from the contents of TIA-Configuration.xml. If it exists, we continue resolving,
            // otherwise we exit here and simply say that the configuration file is available but we do not touch environment variables.
            // Callers will use the fall back behaviour when querying the file system access object.
            string firstDirectoryPath = Parser.TryGetFirstDirectoryPath(configFilePath);
            if (string.IsNullOrEmpty(firstDirectoryPath)) {
                return true;
            }

            const string token = "TIA-Configuration-*.xml";

            // .. now we look if we find an overlay in that directory and set it on success.
            var overlayDirectory = Path.Combine(basePath, firstDirectoryPath);
            if (!Directory.Exists(overlayDirectory)) {
                return true;
            }
            var overlayCandidates = Directory.GetFiles(overlayDirectory, token, SearchOption.TopDirectoryOnly);
            
            // There can be only one active overlay.
            if (overlayCandidates.Length != 1) {
                return true;
            }

            var overlay = overlayCandidates[0];

            if (!string.IsNullOrEmpty(overlay)) {
                // Stored in the provider, so later calls take the early return at the top and skip
                // this search.
                s_ConfigurationFilePathProvider.ConfigurationFilePath = overlay;
            }

            return true;
        }
    }
}
