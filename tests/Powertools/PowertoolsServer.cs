using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ninject;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Communication.Facade;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Server.Host;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Tests.Powertools
{
    /// <summary>
    /// A repository server hosted in this process the way its service starts it (the kernel of
    /// ServiceProgram.Main, the host box opened as OnStart does), over NetTcp on a free port of
    /// 127.0.0.1, with a repository in a temp folder holding one alert; it starts the project
    /// servers as processes from the built files. A facade of the client library stands for the
    /// engineering clients (sessions, locks, check-ins).
    /// </summary>
    public sealed class PowertoolsServer : IDisposable
    {
        private readonly StandardKernel m_Kernel;
        private readonly RepositoryHostBox m_HostBox;

        public PowertoolsServer()
        {
            Repository = NewFolder("mupt-repo-");
            Directory.CreateDirectory(Path.Combine(Repository, "alerts"));
            File.WriteAllText(Path.Combine(Repository, "alerts", "DiskFull.alert"), "Disk space for repository is critically low.");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var settings = new ServerSettings
            {
                RepositoryPath = Repository,
                ServerPortNumber = port,
                BindingType = BindingType.NetTcp,
                PerformanceProfile = PerformanceProfile.Fast,
                RevisionLimit = 100,
            };
            m_Kernel = new StandardKernel(
                new TimeOutModule(),
                new RepositoryModule(settings, ProjectContractConfiguration.Default),
                new ProjectRepositoryDataAccessModule(),
                new DatabaseUpgradeModule());
            m_Kernel.Bind<PerformanceProfile>().ToConstant(settings.PerformanceProfile);
            m_HostBox = m_Kernel.Get<RepositoryHostBox>();
            // Opened without the test's synchronization context, as in the service process: the
            // host would otherwise dispatch its operations to the test runner's threads.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                m_HostBox.Open();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }

            Url = "net.tcp://127.0.0.1:" + port + "/";
            Address = new ServerAddress(new Uri(Url));
            Facade = new CommunicationFacade(null, null);
        }

        public string Repository { get; }

        public string Url { get; }

        public ServerAddress Address { get; }

        public CommunicationFacade Facade { get; }

        /// <summary>
        /// A project folder to import: the folder's name is the project's name.
        /// </summary>
        public static string NewProjectFolder(string prefix, string content)
        {
            var folder = Path.Combine(NewFolder("mupt-src-"), prefix + Guid.NewGuid().ToString("N").Substring(0, 6));
            Directory.CreateDirectory(Path.Combine(folder, "Program blocks"));
            File.WriteAllText(Path.Combine(folder, Path.GetFileName(folder) + ".amc15"), "project file");
            File.WriteAllText(Path.Combine(folder, "Program blocks", "Main.txt"), content);
            return folder;
        }

        /// <summary>
        /// Checks the folder in as a new revision of the project, through the session.
        /// </summary>
        public int CheckIn(WorkspaceAddress session, string folder, string text)
        {
            Facade.TryAcquireProjectLock(session);
            try
            {
                var comment = "{\"userName\":\"tester\",\"dateTime\":\"2026-01-02T03:04:05Z\",\"text\":\"" + text + "\",\"projectVersion\":\"<unknown>\"}";
                return Facade.Upload(session, new DirectoryInfo(folder), new ChangeData[0], comment, CancellationToken.None, new Progress<string>());
            }
            finally
            {
                Facade.ReleaseProjectLock(session);
            }
        }

        public static string NewFolder(string prefix)
        {
            var folder = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N").Substring(0, 12));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void TryDelete(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        public void Dispose()
        {
            Facade.Dispose();
            // Closing the host does not stop the project servers; the process manager does.
            m_HostBox.Close();
            m_Kernel.Dispose();
            TryDelete(Repository);
        }
    }
}
