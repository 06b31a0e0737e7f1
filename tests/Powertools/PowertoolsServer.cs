using System;
using System.IO;
using System.Threading;
using Ninject;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Facade;
using Siemens.Automation.Portal.Server.Host;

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
            Repository = TestPlaces.NewRepository("mupt-repo-");
            // Opened without the test's synchronization context, as in the service process: the
            // host would otherwise dispatch its operations to the test runner's threads.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                var port = TestPlaces.GetFreePort();
                m_Kernel = TestPlaces.StartRepositoryServer(Repository, port, 100, out m_HostBox);
                Url = "net.tcp://127.0.0.1:" + port + "/";
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }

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
            var folder = Path.Combine(TestPlaces.NewFolder("mupt-src-"), prefix + Guid.NewGuid().ToString("N").Substring(0, 6));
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

        public void Dispose()
        {
            Facade.Dispose();
            // Closing the host does not stop the project servers; the process manager does.
            m_HostBox.Close();
            m_Kernel.Dispose();
            TestPlaces.TryDelete(Repository);
        }
    }
}
