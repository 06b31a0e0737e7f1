using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ninject;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Facade;
using Siemens.Automation.Portal.Server.Host;
using Xunit;

namespace Siemens.Automation.Tests.Administration
{
    /// <summary>
    /// The administration tests share one repository server, hosted in this process as its
    /// service starts it (the kernel of ServiceProgram.Main, the host box opened as OnStart does),
    /// over NetTcp on a free port of 127.0.0.1, with a repository in a temp folder; it starts the
    /// project servers as processes from the built files. Projects are prepared through the client
    /// library, as the engineering client would. The administration's own settings files (in the
    /// user's application data) are moved aside for the tests and put back after them.
    /// </summary>
    public sealed class AdministrationServer : IDisposable
    {
        private readonly AppDomain m_ServerDomain;
        private readonly ServerInDomain m_Host;
        private readonly Dictionary<string, string> m_SavedSettings = new Dictionary<string, string>();

        public AdministrationServer()
        {
            SaveSettingsAside();

            Repository = TestPlaces.NewRepository("admin-test-");
            Port = TestPlaces.GetFreePort();
            // The server gets an application domain of its own: Mono's WCF client leaves an
            // ambient transaction on the thread of a call, and the view models call from the
            // thread pool, whose threads the server's operations run on too; thread statics are
            // per domain, as they are per process for a server of its own.
            m_ServerDomain = AppDomain.CreateDomain("repository server", null, AppDomain.CurrentDomain.SetupInformation);
            m_Host = (ServerInDomain)m_ServerDomain.CreateInstanceAndUnwrap(typeof(ServerInDomain).Assembly.FullName, typeof(ServerInDomain).FullName);
            m_Host.Start(Repository, Port);

            Uri = new Uri($"net.tcp://127.0.0.1:{Port}/");
            Address = new ServerAddress(Uri);
            Client = new CommunicationFacade(null, null);
        }

        public string Repository { get; }

        public int Port { get; }

        public Uri Uri { get; }

        public ServerAddress Address { get; }

        /// <summary>The client library, used to prepare what the tests administer.</summary>
        public CommunicationFacade Client { get; }

        /// <summary>The folder of the administration's settings files.</summary>
        public static string SettingsFolder => Path.GetDirectoryName(new Portal.Server.Administration.SettingsFile("x").FullName);

        /// <summary>
        /// A new project with its info record, as the client writes it.
        /// </summary>
        public ProjectAddress NewProject(string prefix = "Plant")
        {
            var project = Client.CreateProject(Address, prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 6));
            Client.UpdateProjectInfo(project, "{\"userName\":\"alice\",\"dateTime\":\"2024-05-01T09:00:00Z\",\"text\":\"a test plant\",\"projectVersion\":\"V17\"}");
            return project;
        }

        /// <summary>
        /// Checks in one revision after the other through workspace 0 (holding the lock over all
        /// of them), each with the files the function gives for its number (1, 2, ...) and the
        /// change the other function gives (by default a new object "Object n" created).
        /// </summary>
        public void CheckInMany(ProjectAddress project, int count, System.Func<int, IDictionary<string, string>> files, string projectVersion = "V17", System.Func<int, ChangeData> change = null)
        {
            var folder = TestPlaces.NewFolder("admin-checkin-");
            var workspace = new WorkspaceAddress(0, project);
            Assert.True(Client.TryAcquireProjectLock(workspace));
            try
            {
                for (var i = 1; i <= count; i++)
                {
                    foreach (var file in Directory.GetFiles(folder))
                    {
                        File.Delete(file);
                    }
                    foreach (var file in files(i))
                    {
                        File.WriteAllText(Path.Combine(folder, file.Key), file.Value);
                    }
                    var json = "{\"userName\":\"alice\",\"dateTime\":\"2024-05-01T10:00:00Z\",\"text\":\"check-in " + i + "\",\"projectVersion\":\"" + projectVersion + "\",\"computerName\":\"PC-7\"}";
                    Client.Upload(workspace, new DirectoryInfo(folder), new[] { change?.Invoke(i) ?? new ChangeData(Guid.NewGuid(), Multiuser.Communication.ChangeType.Create, "Object " + i, "Block") }, json, CancellationToken.None, null);
                }
            }
            finally
            {
                Client.ReleaseProjectLock(workspace);
                TestPlaces.TryDelete(folder);
            }
        }

        /// <summary>Deletes the administration's settings files (the tests start without any).</summary>
        public static void ClearSettings()
        {
            if (Directory.Exists(SettingsFolder))
            {
                foreach (var file in Directory.GetFiles(SettingsFolder))
                {
                    File.Delete(file);
                }
            }
        }

        private void SaveSettingsAside()
        {
            if (Directory.Exists(SettingsFolder))
            {
                foreach (var file in Directory.GetFiles(SettingsFolder))
                {
                    m_SavedSettings[file] = File.ReadAllText(file);
                }
            }
            ClearSettings();
        }

        public void Dispose()
        {
            Client.Dispose();
            m_Host.Stop();
            AppDomain.Unload(m_ServerDomain);
            TestPlaces.TryDelete(Repository);
            ClearSettings();
            foreach (var file in m_SavedSettings)
            {
                File.WriteAllText(file.Key, file.Value);
            }
        }
    }

    /// <summary>
    /// The repository server as its service starts it (the kernel of ServiceProgram.Main, the host
    /// box opened as OnStart does), in the domain it is made in.
    /// </summary>
    public sealed class ServerInDomain : MarshalByRefObject
    {
        private StandardKernel m_Kernel;
        private RepositoryHostBox m_HostBox;

        public void Start(string repository, int port)
        {
            m_Kernel = TestPlaces.StartRepositoryServer(repository, port, 1000, out m_HostBox);
        }

        public void Stop()
        {
            m_HostBox.Close();
            m_Kernel.Dispose();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// The administration tests share the server and the user's settings files, so they run one
    /// after another.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AdministrationCollection : ICollectionFixture<AdministrationServer>
    {
        public const string Name = "Administration";
    }
}
