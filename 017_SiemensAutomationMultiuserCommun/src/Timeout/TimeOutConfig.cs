/*
 * Fills timeout and retry settings from JSON. The constructor loads an embedded resource chosen by
 * performance profile. The public Initialize overlays values from timeoutconfig.json in the
 * executing assembly's directory, if that file exists. When the object is activated through
 * Ninject, Initialize runs after the constructor, so file values win over profile values. Both
 * paths use PopulateObject with default values ignored, so a source only changes the properties it
 * sets to non-zero values. Equality and hashing cover the upload, download, lock, self-terminate
 * and startup timeouts, but not the send, receive, retry or custom-data values.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Ninject;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Communication.Common.Properties;

namespace Siemens.Automation.Multiuser.Communication.Common.Timeout
{
    /// <summary>
    ///     Holds all timeout settings for use-cases like Upload/Download, ...
    /// </summary>
    public sealed class TimeOutConfig : IInitializable, IEquatable<TimeOutConfig>
    {
        private const string s_ConfigFileName = "timeoutconfig.json";

        /// <summary>
        /// Every instance starts from a profile resource; later population only overwrites
        /// individual properties.
        /// </summary>
        public TimeOutConfig(PerformanceProfile performanceProfile) { Initialize(performanceProfile); }

        public int ProjectUploadTimeOut { get; set; }
        public int ProjectDownloadTimeOut { get; set; }
        public int LockServerTimeOut { get; set; }
        public int WorkspaceLockTimeOut { get; set; }
        public int SelfTerminateProcessTimeOut { get; set; }
        public int ProjectLockTimeOut { get; set; }
        public int SendTimeOut { get; set; }
        public int ReceiveTimeOut { get; set; }
        public int MaximumClientRetries { get; set; }
        public int CustomdataServerTimeOut { get; set; }
        /// <summary>
        /// Amount of time (in seconds) to give the Client time to detect that the ProjectServer's proxy has been newly created.
        /// </summary>
        public int ProjectServerStartupTimeOut { get; set; }
        public int AccessControlServerStartupTimeOut { get; set; }
        public int AccessControlLockTimeOut { get; set; }

        public void Initialize()
        {
            var filename = GetDefaultConfigFileName();

            // With no file present, the values loaded from the profile stay unchanged.
            if (!File.Exists(filename))
            {
                return;
            }

            var json = File.ReadAllText(filename);
            PopulateConfig(json);
        }

        private void Initialize(PerformanceProfile profil)
        {
            var result = ProfileToResourceMapping(profil);
            // The resources hold JSON text as UTF-8 bytes.
            PopulateConfig(Encoding.UTF8.GetString(result));
        }

        private void PopulateConfig(string json)
        {
            // Because of Ignore, a property given 0 in the JSON is skipped and keeps its current
            // value. An override file therefore cannot set a timeout to zero.
            var settings = new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore };
            JsonConvert.PopulateObject(json, this, settings);
        }

        private Byte[] ProfileToResourceMapping(PerformanceProfile profil)
        {
            Byte[] bytes;
            switch (profil)
            {
                case PerformanceProfile.Middle:
                    bytes = Resources.middle_timeoutconfig;
                    break;
                case PerformanceProfile.Slow:
                    bytes = Resources.slow_timeoutconfig;
                    break;
                // Fast and any other enum value use the fast resource.
                default:
                    bytes = Resources.fast_timeoutconfig;
                    break;
            }

            return bytes;
        }

        internal string GetDefaultConfigFileName()
        {
            // Resolves to the folder of the assembly containing this class, not the current
            // working directory.
            var executionFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(executionFileInfo.DirectoryName, s_ConfigFileName);
        }

        #region IEquatable<TimeoutConfig>

        public bool Equals(TimeOutConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;

            // Compares nine properties, and GetHashCode hashes the same nine, so equal objects get
            // equal hashes.
            return ProjectUploadTimeOut == other.ProjectUploadTimeOut &&
                   ProjectDownloadTimeOut == other.ProjectDownloadTimeOut &&
                   LockServerTimeOut == other.LockServerTimeOut &&
                   WorkspaceLockTimeOut == other.WorkspaceLockTimeOut &&
                   SelfTerminateProcessTimeOut == other.SelfTerminateProcessTimeOut &&
                   ProjectLockTimeOut == other.ProjectLockTimeOut &&
                   ProjectServerStartupTimeOut == other.ProjectServerStartupTimeOut &&
                   AccessControlServerStartupTimeOut == other.AccessControlServerStartupTimeOut &&
                   AccessControlLockTimeOut == other.AccessControlLockTimeOut;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match before the cast.
            if (obj.GetType() != GetType()) return false;
            return Equals((TimeOutConfig) obj);
        }

        public override int GetHashCode()
        {
            // The multiplications by 397 may overflow; unchecked makes them wrap instead of
            // throwing. For example, with upload 10 and download 20, the hash starts at 10 and
            // becomes (10 * 397) ^ 20 = 3970 ^ 20 = 3990.
            unchecked
            {
                var hashCode = ProjectUploadTimeOut;
                hashCode = (hashCode * 397) ^ ProjectDownloadTimeOut;
                hashCode = (hashCode * 397) ^ LockServerTimeOut;
                hashCode = (hashCode * 397) ^ WorkspaceLockTimeOut;
                hashCode = (hashCode * 397) ^ ProjectLockTimeOut;
                hashCode = (hashCode * 397) ^ SelfTerminateProcessTimeOut;
                hashCode = (hashCode * 397) ^ ProjectServerStartupTimeOut;
                hashCode = (hashCode * 397) ^ AccessControlServerStartupTimeOut;
                hashCode = (hashCode * 397) ^ AccessControlLockTimeOut;
                return hashCode;
            }
        }

        #endregion

        public override string ToString()
        {
            // Include writes every public property, zeros among them, so the output also shows
            // values that Equals ignores.
            var settings = new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Include };
            return JsonConvert.SerializeObject(this, settings);
        }
    }
}
