/*
 * Runs the musrv config verb in this process, against a configuration file path inside a temp
 * folder that Dispose removes. Showing the settings writes nothing. Options change only the
 * settings they name and save the file, and a bad value or an unreadable file ends with exit code
 * 1. The collection attribute places these tests with the other repository server tests, so none
 * of them run in parallel with each other.
 */
using System.IO;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Interactive;
using Siemens.Automation.Portal.Server.Interactive.Options;
using Xunit;

namespace Siemens.Automation.Tests.RepositoryServer
{
    /// <summary>
    /// The `config` verb, in this process with the configuration file in a temp folder.
    /// </summary>
    [Collection(RepositoryServerCollection.Name)]
    public class ConfigTests : System.IDisposable
    {
        private readonly string m_Folder = TestPlaces.NewFolder("musrv-config-");

        private string ConfigPath => Path.Combine(m_Folder, "ServiceSettings", "musrv.config");

        public void Dispose() => TestPlaces.TryDelete(m_Folder);

        [Fact]
        public void ConfigShowsTheSettingsAndTheServersUris()
        {
            var exitCode = Musrv.RunInProcess(ConfigPath, out var output, "config");

            Assert.Equal(0, exitCode);
            Assert.Contains("ServerPortNumber : 8735", output);
            Assert.Contains("RevisionLimit : 10", output);
            Assert.Contains("Server can be accessed using the following URIs:", output);
            Assert.Contains("net.tcp://", output);
            Assert.Contains(":8735/", output);
            // Showing the configuration alone creates no file.
            Assert.False(File.Exists(ConfigPath));
        }

        [Fact]
        public void ConfigWithOptionsChangesOnlyTheGivenSettings()
        {
            // -c sets the revision limit to 7, so the next run can show that settings it is not
            // given keep their saved values.
            Assert.Equal(0, Musrv.RunInProcess(ConfigPath, out _, "config", "-c", "7"));

            // -d turns on the debug log and -t sets the performance profile.
            var exitCode = Musrv.RunInProcess(ConfigPath, out var output, "config", "-d", "-t", "middle");

            Assert.Equal(0, exitCode);
            Assert.Contains("Saved configuration", output);
            var settings = new ConfigFile(ConfigPath).Read();
            Assert.True(settings.EnableDebugLog);
            Assert.Equal(PerformanceProfile.Middle, settings.PerformanceProfile);
            Assert.Equal(7, settings.RevisionLimit);
            Assert.Equal(8735, settings.ServerPortNumber);
            // The file stores the revision limit under the key MaxRevisionCount.
            Assert.Contains("key=\"MaxRevisionCount\" value=\"7\"", File.ReadAllText(ConfigPath));
        }

        /// <summary>
        /// A profile that is no named value, and a configuration file that cannot be read, are
        /// refused with exit code 1 and nothing is written.
        /// </summary>
        [Fact]
        public void ABadValueOrAnUnreadableFileIsRefused()
        {
            var feedback = new RecordingFeedback();
            var configFile = new ConfigFile(ConfigPath);

            // C# allows casting 7 to the enum even though no member has that value, which is how
            // an undefined profile is produced.
            var exitCode = new Configurator(configFile, feedback).Configure(new ConfigOptions { PerformanceProfile = (PerformanceProfile)7 });

            Assert.Equal(1, exitCode);
            Assert.Contains("Value '7' is not a valid performance profile. Allowed values are: Silent, Fast, Middle, Slow.", feedback.Errors);
            Assert.False(File.Exists(ConfigPath));

            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            // A port that is not a number makes the whole file unloadable.
            File.WriteAllText(ConfigPath, "<configuration><appSettings><add key=\"ServerPortNumber\" value=\"not a number\" /></appSettings></configuration>");
            exitCode = new Configurator(configFile, feedback).Configure(new ConfigOptions { MaxRevisionCount = 3 });

            Assert.Equal(1, exitCode);
            Assert.Contains("The config file is invalid and could not be loaded.", feedback.Errors);
            // The unreadable file is left exactly as it was.
            Assert.Contains("not a number", File.ReadAllText(ConfigPath));
        }
    }
}
