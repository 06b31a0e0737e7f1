using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Ninject;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Server.Host;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Tests
{
    /// <summary>
    /// What the test areas share: temp folders, free ports of 127.0.0.1 and a repository server
    /// hosted in the test process.
    /// </summary>
    internal static class TestPlaces
    {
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

        public static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A repository folder holding one alert, as an earlier run of the server leaves it.
        /// </summary>
        public static string NewRepository(string prefix)
        {
            var repository = NewFolder(prefix);
            Directory.CreateDirectory(Path.Combine(repository, "alerts"));
            File.WriteAllText(Path.Combine(repository, "alerts", "DiskFull.alert"), "Disk space for repository is critically low.");
            return repository;
        }

        /// <summary>
        /// Starts the repository server as its service does (the kernel of ServiceProgram.Main, the
        /// host box opened as OnStart does), over NetTcp on the port; it starts the project servers
        /// as processes from the built files. Close the host box and dispose the kernel to stop it.
        /// </summary>
        public static StandardKernel StartRepositoryServer(string repository, int port, int revisionLimit, out RepositoryHostBox hostBox)
        {
            var settings = new ServerSettings
            {
                RepositoryPath = repository,
                ServerPortNumber = port,
                BindingType = BindingType.NetTcp,
                PerformanceProfile = PerformanceProfile.Fast,
                RevisionLimit = revisionLimit,
            };
            var kernel = new StandardKernel(
                new TimeOutModule(),
                new RepositoryModule(settings, ProjectContractConfiguration.Default),
                new ProjectRepositoryDataAccessModule(),
                new DatabaseUpgradeModule());
            kernel.Bind<PerformanceProfile>().ToConstant(settings.PerformanceProfile);
            hostBox = kernel.Get<RepositoryHostBox>();
            hostBox.Open();
            return kernel;
        }
    }
}
