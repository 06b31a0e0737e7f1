using System;
using System.IO;
using System.Linq;
using Ninject;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Facade;
using Siemens.Automation.Portal.Server.Host;
using Siemens.Automation.Portal.Server.Host.ProcessManagement;

namespace Siemens.Automation.Tests.Client
{
    /// <summary>
    /// A repository server hosted in this process the way its service starts it (the kernel of
    /// ServiceProgram.Main, the host box opened as OnStart does), over NetTcp on a free port of
    /// 127.0.0.1, with a repository in a temp folder. It starts the project servers as processes
    /// from the built files. A facade of the client library is ready for it.
    /// </summary>
    public sealed class RepositoryServerHost : IDisposable
    {
        private readonly StandardKernel m_Kernel;
        private readonly RepositoryHostBox m_HostBox;

        public RepositoryServerHost()
        {
            Repository = TestPlaces.NewRepository("client-test-");
            Port = TestPlaces.GetFreePort();
            m_Kernel = TestPlaces.StartRepositoryServer(Repository, Port, 100, out m_HostBox);

            Address = new ServerAddress(new Uri($"net.tcp://127.0.0.1:{Port}/"));
            Facade = new CommunicationFacade(null, null);
        }

        public string Repository { get; }

        public int Port { get; }

        public ServerAddress Address { get; }

        public CommunicationFacade Facade { get; }

        /// <summary>
        /// A new project of a name of its own, ready to be used (its info set).
        /// </summary>
        public ProjectAddress NewProject(string prefix = "Project")
        {
            var project = Facade.CreateProject(Address, prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 6));
            Facade.UpdateProjectInfo(project, "{\"text\":\"created by the client tests\"}");
            return project;
        }

        /// <summary>
        /// A new project whose first revision (through workspace 0) holds one file.
        /// </summary>
        public ProjectAddress NewProjectWithRevision(string prefix = "Project")
        {
            var project = NewProject(prefix);
            var folder = TestPlaces.NewFolder("client-first-");
            try
            {
                File.WriteAllText(Path.Combine(folder, "first.txt"), "first");
                var workspace = new WorkspaceAddress(0, project);
                Facade.TryAcquireProjectLock(workspace);
                Facade.Upload(workspace, new DirectoryInfo(folder), new ChangeData[0], "{\"text\":\"first\"}", System.Threading.CancellationToken.None, null);
                Facade.ReleaseProjectLock(workspace);
                return project;
            }
            finally
            {
                TestPlaces.TryDelete(folder);
            }
        }

        public void Dispose()
        {
            Facade.Dispose();
            // Closing the host does not stop the project servers; the process manager does.
            m_Kernel.Get<IProcessManager>().StopAllProcesses();
            m_HostBox.Close();
            m_Kernel.Dispose();
            // The server's log stays configured in this process; it is shut down so that no late
            // message writes its file again.
            foreach (var repository in log4net.LogManager.GetAllRepositories())
            {
                var hierarchy = repository as log4net.Repository.Hierarchy.Hierarchy;
                if (hierarchy != null && hierarchy.Root.Appenders.OfType<log4net.Appender.FileAppender>().Any(x => x.File != null && x.File.StartsWith(Repository, StringComparison.Ordinal)))
                {
                    repository.Shutdown();
                }
            }
            TestPlaces.TryDelete(Repository);
        }
    }
}
