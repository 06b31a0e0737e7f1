/*
 * Tests the repository host's process management at two levels. One test starts a real project
 * server through SubprocessFactory on a free port and checks that Dispose shuts it down within 20
 * s. The other drives ProcessManager with fakes: FakeSubprocessFactory hands out ports counting up
 * from 9001 and keeps the latest subprocess per name, FakeSubprocess counts its disposals and
 * always reports that it has exited, and CountingPerfmon tracks the active-project count and the
 * removed counters. The test calls OnExit itself, so the fakes never invoke the exit callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.Common.Alerts;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Host.PerformanceMonitoring;
using Siemens.Automation.Portal.Server.Host.ProcessManagement;
using Xunit;

namespace Siemens.Automation.Tests.RepositoryServer
{
    /// <summary>
    /// The process management of the repository host (028) beneath StartProjectService.
    /// </summary>
    [Collection(RepositoryServerCollection.Name)]
    public class HostRulesTests
    {
        /// <summary>
        /// Disposing a running project server releases its lifetime mutex first, so the server
        /// ends by itself at once instead of being killed after the stop timeout (30 s here).
        /// </summary>
        [Fact]
        public void DisposingAProjectServerReleasesItInsteadOfKillingIt()
        {
            var repository = TestPlaces.NewFolder("musrv-host-");
            try
            {
                var settings = new ServerSettings { RepositoryPath = repository, BindingType = Multiuser.Communication.Common.Binding.BindingType.NetTcp, PerformanceProfile = PerformanceProfile.Fast };
                var folders = new ServerFolders(settings, new AlertService(NullLog.Instance));
                var port = TestPlaces.GetFreePort();
                var factory = new SubprocessFactory(NullLog.Instance, folders, settings, new AccessControlServerSettings(), new PortRangePool(port, 1, NullLog.Instance), new TimeOutConfig(PerformanceProfile.Fast), ProjectContractConfiguration.Default);
                var exited = 0;

                var subprocess = factory.CreateAndWait("Released", s => exited++);
                Assert.Equal(port, subprocess.Port);
                Assert.True(Musrv.IsListening(port));

                var watch = Stopwatch.StartNew();
                subprocess.Dispose();

                // The elapsed time is the failure message, so a slow shutdown shows how long it
                // took.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), watch.Elapsed.ToString());
                Assert.False(Musrv.IsListening(port));
            }
            finally
            {
                TestPlaces.TryDelete(repository);
            }
        }

        [Fact]
        public void EachStartedProjectServerCountsDownOnceWhenItExits()
        {
            var factory = new FakeSubprocessFactory();
            var perfmon = new CountingPerfmon();
            var manager = new ProcessManager(factory, new ResourceLimits()) { Log = NullLog.Instance, Perfmon = perfmon };

            // Starting the same name twice gives the same port and counts one active project, so
            // the second call reuses the running subprocess.
            Assert.Equal(9001, manager.StartProcessByName("A"));
            Assert.Equal(9001, manager.StartProcessByName("A"));
            Assert.Equal(1, perfmon.Active);

            manager.OnExit(factory.Created["A"]);
            manager.OnExit(factory.Created["A"]);

            Assert.Equal(0, perfmon.Active);
            Assert.Equal(new[] { "A" }, perfmon.Removed);
            Assert.Equal(2, factory.Created["A"].Disposed);
            // After the exit, the name starts a new subprocess that gets the next port, 9002.
            Assert.Equal(9002, manager.StartProcessByName("A"));
        }

        private sealed class FakeSubprocessFactory : ISubprocessFactory
        {
            private int m_NextPort = 9001;

            public Dictionary<string, FakeSubprocess> Created { get; } = new Dictionary<string, FakeSubprocess>();

            /// <summary>
            /// The exit callback is ignored; the test reports exits itself through OnExit.
            /// </summary>
            public ISubprocess CreateAndWait(string projectName, Action<Subprocess> exitCallbak)
            {
                var subprocess = new FakeSubprocess(projectName, m_NextPort++);
                // A later start under the same name replaces the earlier entry.
                Created[projectName] = subprocess;
                return subprocess;
            }
        }

        private sealed class FakeSubprocess : ISubprocess
        {
            public FakeSubprocess(string projectName, int port)
            {
                ProjectName = projectName;
                Port = port;
            }

            public int Disposed { get; private set; }

            /// <summary>
            /// Always true, so the manager sees each fake as already exited.
            /// </summary>
            public bool HasExited => true;

            public int Port { get; }

            public string ProjectName { get; }

            public void Stop()
            {
            }

            public bool WaitForStop() => true;

            public void Dispose() => Disposed++;
        }

        private sealed class CountingPerfmon : IPerfmon
        {
            public int Active { get; private set; }

            public List<string> Removed { get; } = new List<string>();

            public void SetNrOfProjects(long nrOfProjects)
            {
            }

            public void IncNrOfProjects()
            {
            }

            public void DecNrOfProjects()
            {
            }

            /// <summary>
            /// Keeps the count only; the project totals are not tracked.
            /// </summary>
            public void SetNrOfActiveProjects(long nrOfActiveProjects) => Active = (int)nrOfActiveProjects;

            public void IncNrOfActiveProjects() => Active++;

            public void DecNrOfActiveProjects() => Active--;

            public void RemoveProjectCounters(string projectName) => Removed.Add(projectName);
        }
    }
}
