/*
 * Launches a project server executable for one project and blocks until it acknowledges startup.
 * Each start creates a uniquely named cross-process event and a uniquely named global mutex that
 * this host holds, allocates a port, and passes these to the child on the command line together
 * with the server settings. Waiting on the event counts as the start acknowledgment, and releasing
 * the held mutex later is how Subprocess.Stop asks the child to stop. If no acknowledgment arrives
 * in time, the process is killed, its resources are released through a throwaway Subprocess, and a
 * TimeoutException is thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    internal class SubprocessFactory : ISubprocessFactory
    {
        private SubprocessFactory(
            ILog log, string projectsFolder, Multiuser.Communication.Common.Binding.BindingType bindingType,
            Multiuser.Communication.Common.PerformanceMonitoring.PerformanceProfile performanceProfile, bool enableDebugLog, int maxRevisionCount,
            AccessControlServerSettings accessControlServerSettings, TimeSpan startTimeout, string pathToExe)
        {
            m_Log = log;
            m_ProjectsFolder = projectsFolder;
            m_BindingType = bindingType;
            m_PerformanceProfile = performanceProfile;
            m_EnableDebugLog = enableDebugLog;
            m_MaxRevisionCount = maxRevisionCount;
            m_AccessControlServerSettings = accessControlServerSettings;
            m_StartTimeout = startTimeout;
            m_PathToExe = pathToExe;
        }
        /// <summary>
        /// Trailing backslashes are trimmed from the projects folder so the quoted -r argument does
        /// not end in \", which Windows argument parsing reads as an escaped quote. For example,
        /// C:\Projects\ becomes C:\Projects. The startup timeout arrives in milliseconds.
        /// </summary>
        public SubprocessFactory(
            ILog log, ServerFolders folders, ServerSettings settings,
            AccessControlServerSettings accessControlServerSettings, IPortPool portPool,
            Multiuser.Communication.Common.Timeout.TimeOutConfig timeOut, ProjectContractConfiguration contractConfig) :
            this(log, folders.GetProjectsFolder().TrimEnd('\\'), settings.BindingType, settings.PerformanceProfile,
                settings.EnableDebugLog, settings.RevisionLimit,
                accessControlServerSettings, TimeSpan.FromMilliseconds(timeOut.ProjectServerStartupTimeOut),
                GetPathToExe())
        {
            m_PortPool = portPool;
            m_ContractConfig = contractConfig;
        }
        public ISubprocess CreateAndWait(string projectName, Action<Subprocess> exitCallbak)
        {
            m_Log.InfoFormat("Project server [{0}] is starting.", projectName);

            // A fresh GUID gives each start its own event name, so concurrent starts cannot see
            // each other's acknowledgment.
            var startupNotificationEventName = Guid.NewGuid().ToString();

            // The using block disposes the event on every path, including the timeout throw and a
            // successful return.
            using (var startupNotificationEvent = new CrossProcessEvent(startupNotificationEventName))
            {
                var mutexName = string.Format("Global\\PROJECT_SERVER_{0}", Guid.NewGuid());
                // The host takes the mutex before launching, because releasing it later is the
                // stop signal the child waits on.
                var mutex = ThreadSafeMutex.Acquire(mutexName);
                var port = m_PortPool.Allocate();
                if (!mutex.WaitForAcquired(m_StartTimeout))
                    throw new TimeoutException(string.Format("Mutex [{0}] could not be acquired during {1}.",
                        mutexName, m_StartTimeout));

                // Only the escaped name goes on the command line; the raw name is kept for the
                // Subprocess and for log text.
                var projectNameEscaped = ProjectNameValidator.Escape(projectName);

                // Builds the argument string, for example port 8000 adds " -p 8000". Values that
                // may contain spaces are wrapped in quotes.
                var argumentBuilder = new StringBuilder();
                argumentBuilder.Append(" -r \"" + m_ProjectsFolder + "\"");
                argumentBuilder.Append(" -n \"" + projectNameEscaped + "\"");
                argumentBuilder.Append(string.Format(" -p {0}", port.Port));
                argumentBuilder.Append(string.Format(" -b {0}", m_BindingType));
                argumentBuilder.Append(string.Format(" -t {0}", m_PerformanceProfile));
                argumentBuilder.Append(" -a \"" + startupNotificationEventName + "\"");
                argumentBuilder.Append(" -l \"" + mutexName + "\"");
                argumentBuilder.Append(string.Format(" -c \"{0}\"", m_MaxRevisionCount));
                argumentBuilder.Append(string.Format(" -w \"{0}\"", m_AccessControlServerSettings.AccessControlServerPortNumber));
                argumentBuilder.Append(" -u \"" + m_AccessControlServerSettings.ServerUri + "\"");

                // -d is added only when debug logging is enabled.
                if (m_EnableDebugLog)
                    argumentBuilder.Append(" -d");

                // Supported versions are added only when the configuration differs from the
                // default. They are joined with spaces, so versions 1, 2 and 3 give "
                // --supportedContractVersions 1 2 3".
                if (!m_ContractConfig.Equals(ProjectContractConfiguration.Default))
                {
                    argumentBuilder.Append(" --supportedContractVersions " + m_ContractConfig.SupportedVersions
                        .Select(x => x.ToString()).Aggregate((a, b) => a + " " + b));
                }

                var process = Start(argumentBuilder.ToString());

                // Created right after the process starts and handed to the Subprocess, which
                // disposes it.
                var redirectedOutput = new RedirectedOutput(process);
                if (!startupNotificationEvent.WaitOne(m_StartTimeout))
                {
                    try
                    {
                        // Kill throws InvalidOperationException when the process has already
                        // exited, which is ignored here.
                        process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // The process has already exited.
                    }
                    // The no-op callback keeps the manager's OnExit from running for a process
                    // that was never registered. Dispose then releases the mutex, waits, and
                    // disposes the process, mutex, port allocation and output.
                    new Subprocess(projectName, port.Port, _ => { }, process, mutex, port, m_StartTimeout,
                        m_Log, redirectedOutput).Dispose();
                    throw new TimeoutException(
                        string.Format(
                            "Project server start acknowledgment was not received during {0} from project server [{1}].",
                            m_StartTimeout, projectName));
                }

                m_Log.Debug("Project server start acknowledgment received.");
                // On success, the returned Subprocess takes over every resource created above
                // except the event.
                return new Subprocess(projectName, port.Port, exitCallbak, process, mutex, port, m_StartTimeout,
                    m_Log, redirectedOutput);
            }
        }

        /// <summary>
        /// Shell execution is off, as output redirection requires, and EnableRaisingEvents is on so
        /// Subprocess receives the Exited event.
        /// </summary>
        private Process Start(string arguments)
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = m_PathToExe,
                    UseShellExecute = false,
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                },
                EnableRaisingEvents = true
            };

            // Throws when Start reports that no new process was started.
            if (!process.Start())
                throw new InvalidOperationException("Failed to start project server with arguments [" + arguments + "].");

            return process;
        }

        /// <summary>
        /// Expects the project server executable in the same folder as the executing assembly.
        /// </summary>
        private static string GetPathToExe()
        {
            var assemblyLocation = Assembly.GetExecutingAssembly().Location;
            var dirName = Path.GetDirectoryName(assemblyLocation);

            // GetDirectoryName returns null when the location has no directory part, such as a
            // root path.
            if (dirName == null)
                throw new InvalidOperationException("Unable to determine executable path of [" + assemblyLocation + "]");

            return Path.Combine(dirName, s_ServerProjectExeName);
        }

        private readonly IPortPool m_PortPool;
        private readonly ProjectContractConfiguration m_ContractConfig;
        private readonly ILog m_Log;
        private readonly string m_ProjectsFolder;
        private readonly Multiuser.Communication.Common.Binding.BindingType m_BindingType;
        private readonly Multiuser.Communication.Common.PerformanceMonitoring.PerformanceProfile m_PerformanceProfile;
        private readonly bool m_EnableDebugLog;
        private readonly int m_MaxRevisionCount;
        private readonly AccessControlServerSettings m_AccessControlServerSettings;
        private readonly TimeSpan m_StartTimeout;
        private readonly string m_PathToExe;
        private const string s_ServerProjectExeName = "Siemens.Automation.Portal.Project.Server.exe";
    }
}
