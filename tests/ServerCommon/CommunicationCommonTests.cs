/*
 * Checks shared communication settings: the timeouts each performance profile yields, and how a
 * timeoutconfig.json beside the assembly overrides them through TimeOutModule. Also checks which
 * characters ProjectNameValidator rejects in project names, and that Escape gives a single
 * argument which Unescape turns back into the name.
 */
using System;
using System.IO;
using Ninject;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Communication.Common.Security;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Xunit;

namespace Siemens.Automation.Tests.ServerCommon
{
    public class CommunicationCommonTests
    {
        /// <summary>
        /// For each profile, the lock server and access control share one lock timeout, and the
        /// startup timeout is larger.
        /// </summary>
        [Theory]
        [InlineData(PerformanceProfile.Fast, 30000, 10000)]
        [InlineData(PerformanceProfile.Middle, 60000, 20000)]
        [InlineData(PerformanceProfile.Slow, 120000, 60000)]
        public void EachProfileHasItsTimeouts(PerformanceProfile profile, int startupTimeout, int lockTimeout)
        {
            var config = new TimeOutConfig(profile);

            Assert.Equal(startupTimeout, config.ProjectServerStartupTimeOut);
            Assert.Equal(lockTimeout, config.LockServerTimeOut);
            Assert.Equal(lockTimeout, config.AccessControlLockTimeOut);
        }

        /// <summary>
        /// As the servers build it: TimeOutModule in a kernel; the file beside the assembly
        /// overrides the values it names, the others keep the profile's.
        /// </summary>
        [Fact]
        public void TimeoutConfigFileBesideTheAssemblyOverridesTheProfile()
        {
            // The file sits beside the assembly that defines TimeOutConfig and is deleted in the
            // finally block, so other tests see the profile's plain values.
            var file = Path.Combine(Path.GetDirectoryName(typeof(TimeOutConfig).Assembly.Location), "timeoutconfig.json");
            File.WriteAllText(file, "{ \"LockServerTimeOut\": 1234, \"ProjectLockTimeOut\": 0 }");
            try
            {
                // LockServerTimeOut 1234 replaces Slow's 60000. ProjectLockTimeOut 0 does not
                // override, so Slow's 60000 stays, and the startup timeout that isn't named keeps
                // 120000.
                using (var kernel = new StandardKernel(new TimeOutModule(PerformanceProfile.Slow)))
                {
                    var config = kernel.Get<TimeOutConfig>();

                    Assert.Equal(1234, config.LockServerTimeOut);
                    Assert.Equal(60000, config.ProjectLockTimeOut);
                    Assert.Equal(120000, config.ProjectServerStartupTimeOut);
                    // The kernel hands out one instance for every request.
                    Assert.Same(config, kernel.Get<TimeOutConfig>());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ProjectNameValidatorAcceptsAGoodNameAndRejectsWhatNoFolderNameMayHold()
        {
            Assert.True(ProjectNameValidator.ValidateChars("Line 4 - Press (v2.1)", out var error));
            Assert.Null(error);

            // The empty name is rejected too; each failure must come with a non-empty error, and
            // the bad name is the assertion's message.
            foreach (var bad in new[] { "a<b", "a>b", "a:b", "a\"b", "a/b", "a\\b", "a|b", "a?b", "a*b", "a\tb", "" })
            {
                Assert.False(ProjectNameValidator.ValidateChars(bad, out error), bad);
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Theory]
        [InlineData("-d")]
        [InlineData("Line 4 \"new\" 100%")]
        public void EscapedProjectNameIsOneSafeArgumentAndUnescapesToTheName(string name)
        {
            var escaped = ProjectNameValidator.Escape(name);

            Assert.DoesNotContain(" ", escaped);
            Assert.DoesNotContain("\"", escaped);
            Assert.False(escaped.StartsWith("-", StringComparison.Ordinal));
            Assert.Equal(name, ProjectNameValidator.Unescape(escaped));
        }
    }
}
