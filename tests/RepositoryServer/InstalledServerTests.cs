/*
 * Runs the server as a user installs it and tests it through its service contracts and
 * command-line verbs. InstalledServer is an xUnit class fixture, built once for all tests in
 * InstalledServerTests and disposed after the last one. Its constructor backs up the real
 * configuration file, makes a temp repository that already holds an alert, installs on a free port
 * and waits up to 60 s for a ping. It records the exit code, output and ping result instead of
 * asserting them, and each test's constructor then checks them. Every test talks to the same
 * running service, so tests delete what they create, and the stop test ends with the service
 * started again.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.RepositoryServer
{
    /// <summary>
    /// The server as a user installs it: `musrv install -r &lt;repository&gt; -p &lt;port&gt; -b
    /// nettcp -t fast -f` (a repository in a temp folder, a free port), which writes the real
    /// configuration file and starts the service under mono-service through the service-manager
    /// stand-in. Uninstalled and the configuration file put back at the end.
    /// </summary>
    public sealed class InstalledServer : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the backup is taken before
        /// install overwrites the real configuration file.
        /// </summary>
        private readonly RealConfigBackup m_Backup = new RealConfigBackup();

        public InstalledServer()
        {
            Repository = TestPlaces.NewFolder("musrv-repo-");
            // An alert left by an earlier run of the server.
            Directory.CreateDirectory(Path.Combine(Repository, "alerts"));
            File.WriteAllText(Path.Combine(Repository, "alerts", "DiskFull.alert"), "Disk space for repository is critically low.");
            Port = TestPlaces.GetFreePort();

            // The verb is run with -r repository, -p port, -b nettcp, -t fast and -f.
            InstallExitCode = Musrv.Run(out var output, "install", "-r", Repository, "-p", Port.ToString(), "-b", "nettcp", "-t", "fast", "-f");
            InstallOutput = output;
            AnswersPing = Musrv.WaitForPing(Port, TimeSpan.FromSeconds(60));
        }

        public string Repository { get; }

        public int Port { get; }

        public int InstallExitCode { get; }

        public string InstallOutput { get; }

        public bool AnswersPing { get; }

        public void Dispose()
        {
            // Uninstalling comes before the backup is restored, so the restored file is not
            // overwritten again; the exit code is ignored.
            Musrv.Run(out _, "uninstall", "-f");
            m_Backup.Dispose();
            TestPlaces.TryDelete(Repository);
        }
    }

    [Collection(RepositoryServerCollection.Name)]
    public class InstalledServerTests : IClassFixture<InstalledServer>
    {
        private readonly InstalledServer m_Server;

        public InstalledServerTests(InstalledServer server)
        {
            m_Server = server;
            // On failure the install output is the message, which shows why install or startup
            // went wrong.
            Assert.True(server.InstallExitCode == 0 && server.AnswersPing, server.InstallOutput);
        }

        private int Port => m_Server.Port;

        [Fact]
        public void InstallWritesTheConfigurationAndStartsTheServiceOnTheRepository()
        {
            var output = m_Server.InstallOutput;
            Assert.Contains("Saved configuration", output);
            Assert.Contains("Service successfully installed.", output);
            // The output must contain this exact text, including both spaces.
            Assert.Contains("sc  sidtype", output);
            Assert.Contains("Protocol 'net.tcp' uses no certificate.", output);
            Assert.Contains("Service successfully started.", output);
            Assert.Contains("Installation completed.", output);

            // Reads the real configuration file that install wrote, not a temp copy.
            var settings = new ConfigFile(Musrv.RealConfigFile).Read();
            Assert.Equal(m_Server.Repository, settings.RepositoryPath);
            Assert.Equal(Port, settings.ServerPortNumber);
            Assert.Equal(Multiuser.Communication.Common.PerformanceMonitoring.PerformanceProfile.Fast, settings.PerformanceProfile);
            // The service keeps its databases, projects and logs in the repository.
            Assert.True(File.Exists(Path.Combine(m_Server.Repository, "db", "projects.db")));
            Assert.True(Directory.Exists(Path.Combine(m_Server.Repository, "proj")));
            Assert.True(File.Exists(Path.Combine(m_Server.Repository, "logs", "server.log")));
        }

        [Fact]
        public void TheServiceAnswersPingAndServerInfo()
        {
            // The client is closed in finally, so a failed assertion does not leave its channel
            // open on the shared service.
            var client = Musrv.OpenRepository(Port);
            try
            {
                client.Ping();
                var info = client.GetServerInfo();

                Assert.StartsWith("Siemens Automation TIA Portal Multiuser Server V", info.Description);
                Assert.StartsWith("V", info.ShortDescription);
            }
            finally
            {
                Musrv.Close(client);
            }
        }

        [Fact]
        public void ProjectsAreCreatedListedUpdatedAndDeleted()
        {
            var client = Musrv.OpenRepository(Port);
            try
            {
                client.CreateProject("Line 1");
                client.CreateProject("~Tilde");

                Assert.Contains("Line 1", client.GetProjects());
                var created = client.GetProjectInfo("Line 1");
                // A new project starts in state Created and is marked disabled until its info is
                // updated.
                Assert.Equal(State.Created, created.State);
                Assert.Contains("\"disabled\":true", created.JsonData);
                Assert.True(Directory.Exists(Path.Combine(m_Server.Repository, "proj", "Line 1")));

                client.UpdateProjectInfo("Line 1", "{\"Text\":\"First line\",\"DateTime\":\"2024-05-06T07:08:09\",\"ProjectVersion\":\"V19\"}");

                var updated = client.GetProjectInfos().Single(p => p.ProjectName == "Line 1");
                Assert.Equal(State.ReadyToBeUsed, updated.State);
                Assert.Contains("\"comment\":\"First line\"", updated.JsonData);
                Assert.Contains("\"disabled\":false", updated.JsonData);
                Assert.Contains("Line 1", client.GetProjects());

                Assert.True(client.DeleteProject("Line 1"));

                Assert.DoesNotContain("Line 1", client.GetProjects());
                Assert.Throws<FaultException<ProjectNotFoundFault>>(() => client.GetProjectInfo("Line 1"));
                // A second delete of the same name returns false instead of throwing.
                Assert.False(client.DeleteProject("Line 1"));
                // The folder is renamed out of the way at once and purged in the background.
                Assert.False(Directory.Exists(Path.Combine(m_Server.Repository, "proj", "Line 1")));
                // SpinUntil returns false if the renamed folder still exists after 30 s.
                Assert.True(SpinWait.SpinUntil(() => !Directory.EnumerateDirectories(Path.Combine(m_Server.Repository, "proj"), "~Line 1*").Any(), TimeSpan.FromSeconds(30)));
                // A live project whose name starts with "~" is not taken for a deleted one.
                Assert.True(Directory.Exists(Path.Combine(m_Server.Repository, "proj", "~Tilde")));
            }
            finally
            {
                Musrv.Close(client);
            }
        }

        [Fact]
        public void ADuplicateATooLongOrABadNameFailsWithItsFault()
        {
            var client = Musrv.OpenRepository(Port);
            try
            {
                client.CreateProject("Twice");

                // The fault detail names the project that already exists.
                var exists = Assert.Throws<FaultException<ProjectExistsFault>>(() => client.CreateProject("Twice"));
                Assert.Equal("Twice", exists.Detail.Name);

                // Repository path and project name together may have 120 characters.
                var maximum = 120 - m_Server.Repository.Length;
                // For example, a 40-character repository path leaves 80 characters: an
                // 81-character name is refused and the fault reports 80.
                var tooLong = Assert.Throws<FaultException<ProjectNameTooLongFault>>(() => client.CreateProject(new string('n', maximum + 1)));
                Assert.Equal(maximum, tooLong.Detail.MaximumNameLength);

                // A slash in the name is refused with the type of the argument exception and the
                // invalid-argument fault action.
                var invalid = Assert.Throws<FaultException<InvalidPortalArgumentFault>>(() => client.CreateProject("a/b"));
                Assert.Equal(typeof(ArgumentException).FullName, invalid.Detail.ExceptionType);
                Assert.Equal(FaultActions.InvalidArgumentAction, invalid.Action);

                Assert.Throws<FaultException<ProjectNotFoundFault>>(() => client.UpdateProjectInfo("Nowhere", "{}"));
                // Deleting the project leaves the shared repository without it for the later
                // tests.
                Assert.True(client.DeleteProject("Twice"));
            }
            finally
            {
                Musrv.Close(client);
            }
        }

        [Fact]
        public void StartProjectServiceStartsTheProjectServerAndReturnsItsPort()
        {
            var client = Musrv.OpenRepository(Port);
            try
            {
                client.CreateProject("Served");

                // Version 99 is refused, and the fault lists the versions that are supported; they
                // are sorted because their order is not fixed.
                var unsupported = Assert.Throws<FaultException<UnsupportedProjectContractVersionFault>>(() => client.StartProjectService("Served", 99));
                Assert.Equal(new[] { 14, 15, 30 }, unsupported.Detail.SupportedVersions.OrderBy(v => v).ToArray());

                // The project server listens on its own port, not on the repository server's port.
                var projectPort = client.StartProjectService("Served", ProjectContractVersion.V30);

                Assert.NotEqual(Port, projectPort);
                Assert.True(Musrv.IsListening(projectPort));
                // A second start returns the same port, so the running project server is reused.
                Assert.Equal(projectPort, client.StartProjectService("Served", ProjectContractVersion.V30));
                Assert.Equal(ProjectContractVersion.V30, client.GetProjectInfo("Served").ProjectContractVersion);

                // Deleting the project stops its project server.
                Assert.True(client.DeleteProject("Served"));
                // Waits up to 30 s for the stopped project server to close its port.
                Assert.True(SpinWait.SpinUntil(() => !Musrv.IsListening(projectPort), TimeSpan.FromSeconds(30)));
            }
            finally
            {
                Musrv.Close(client);
            }
        }

        [Fact]
        public void AlertsAreListedAndAcknowledged()
        {
            var client = Musrv.OpenRepository(Port);
            try
            {
                var alerts = client.GetAlerts();
                Assert.Equal("Disk space for repository is critically low.", alerts["DiskFull"]);

                Assert.True(client.AcknowledgeAlert("DiskFull"));

                Assert.False(client.GetAlerts().ContainsKey("DiskFull"));
                Assert.False(client.AcknowledgeAlert("DiskFull"));
                Assert.False(File.Exists(Path.Combine(m_Server.Repository, "alerts", "DiskFull.alert")));
            }
            finally
            {
                Musrv.Close(client);
            }
        }

        /// <summary>
        /// Roles are kept as access rules on the repository folder (the identity stand-in of the
        /// server-common layer maps this machine's accounts); a caller here is this machine's user
        /// of the server process, an administrator, so a Manager.
        /// </summary>
        [Fact]
        public void UsersAreAddedToAndRemovedFromRoles()
        {
            var client = Musrv.OpenSecurity(Port);
            try
            {
                // The roles come back in this fixed order.
                Assert.Equal(new[] { "Manager", "Contributor", "Member" }, client.GetAllRoles());

                client.AddUsersToRoles(new[] { "nobody" }, "Member");

                Assert.Equal("Member", client.GetRoleForUser("nobody"));
                Assert.Contains("nobody", client.GetUsersInRole("Member"));
                // Adding a user who already has the role fails with PortalUserRoleFault; an
                // account that does not exist fails with UnknownPortalUserFault.
                Assert.Throws<FaultException<PortalUserRoleFault>>(() => client.AddUsersToRoles(new[] { "nobody" }, "Member"));
                Assert.Throws<FaultException<UnknownPortalUserFault>>(() => client.AddUsersToRoles(new[] { "no-such-user-here" }, "Member"));

                client.RemoveUsersFromRoles(new[] { "nobody" }, "Member");

                // After removal the user has no role at all.
                Assert.Null(client.GetRoleForUser("nobody"));
                Assert.DoesNotContain("nobody", client.GetUsersInRole("Member"));
            }
            finally
            {
                Musrv.Close(client);
            }
        }

        [Fact]
        public void StopStatusAndStartReachTheService()
        {
            Assert.Equal(0, Musrv.Run(out var output, "status"));
            Assert.Contains("Service is running.", output);

            Assert.Equal(0, Musrv.Run(out output, "stop", "-f"));
            Assert.Contains("Service successfully stopped.", output);
            Assert.False(Musrv.IsListening(Port));
            // Status exits with 1 when the service is stopped, and stopping again still exits with
            // 0.
            Assert.Equal(1, Musrv.Run(out output, "status"));
            Assert.Contains("Service is not running.", output);
            Assert.Equal(0, Musrv.Run(out output, "stop", "-f"));

            Assert.Equal(0, Musrv.Run(out output, "start"));
            Assert.Contains("Service successfully started.", output);
            // Waiting for the ping here leaves the service reachable for the tests that run after
            // this one.
            Assert.True(Musrv.WaitForPing(Port, TimeSpan.FromSeconds(60)));
            // Starting a running service exits with 0 and reports that it is already running.
            Assert.Equal(0, Musrv.Run(out output, "start"));
            Assert.Contains("Service is already running.", output);
        }

        [Fact]
        public void ZipLogsWritesTheRepositoryAndProjectLogsIntoAZip()
        {
            // A project log folder is made by hand, so the zip must pick up project logs as well
            // as the repository logs.
            var projectLogs = Path.Combine(m_Server.Repository, "proj", "Zipped", "logs");
            Directory.CreateDirectory(projectLogs);
            File.WriteAllText(Path.Combine(projectLogs, "project.log"), "project log line");
            var named = Path.Combine(m_Server.Repository, "out", "named.zip");
            try
            {
                Assert.Equal(0, Musrv.Run(out var output, "ziplogs", "-n", named, "-f"));

                Assert.Contains("Server is currently running. Some log files may be incomplete.", output);
                Assert.Contains("Successfully zipped logs into file '" + named + "'.", output);
                // The zip is read as raw ASCII because zip headers store entry names uncompressed;
                // the asserted names show path parts joined with "-".
                var entries = Encoding.ASCII.GetString(File.ReadAllBytes(named));
                Assert.Contains("-logs-server.log", entries);
                Assert.Contains("-proj-Zipped-logs-project.log", entries);
                Assert.Contains("Application_Event_Log.log", entries);

                // Without -n the zip is written as logs.zip in the repository folder.
                Assert.Equal(0, Musrv.Run(out output, "ziplogs", "-f"));
                Assert.True(File.Exists(Path.Combine(m_Server.Repository, "logs.zip")));
            }
            finally
            {
                // The made-up project folder is removed so the later tests do not see it.
                TestPlaces.TryDelete(Path.Combine(m_Server.Repository, "proj", "Zipped"));
            }
        }

        [Fact]
        public void ChangeCertificateOfANetTcpServerHasNothingToChange()
        {
            // With net.tcp there is no certificate, so the output shows no netsh call.
            Assert.Equal(0, Musrv.Run(out var output, "changecertificate", "-f"));

            Assert.Contains("Protocol 'net.tcp' uses no certificate.", output);
            Assert.DoesNotContain("netsh", output);
        }
    }
}
