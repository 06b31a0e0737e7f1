/*
 * Runs the project server executable under mono from a copied install folder, waits for its start
 * acknowledgement, and hands out WCF channels to its endpoints. The constructor takes a named
 * lifetime mutex and passes its name on the command line, together with an acknowledgement event
 * name, the port and the project name; it then waits until the event is signalled. Dispose
 * releases the mutex to stop the server and kills it if it has not exited within 15 seconds. It
 * then deletes the temp folder and the files kept for the event and mutex. Channels from Open are
 * closed with CloseChannel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Communication.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// One project server process, started as the repository server starts it: with a start event
    /// and a lifetime mutex of the cross-process stand-in, on a free port, over NetTcp, for a
    /// project below a temp folder. The program runs from a copy of the built files, so
    /// a test can put a timeoutconfig.json beside them. Clients reach it on 127.0.0.1.
    /// </summary>
    internal sealed class ProjectServerProcess : IDisposable
    {
        private const string s_ExeName = "Siemens.Automation.Portal.Project.Server.exe";
        /// <summary>
        /// This bounds the wait for the acknowledgement before the start counts as failed.
        /// </summary>
        private static readonly TimeSpan s_StartTimeout = TimeSpan.FromSeconds(60);

        private readonly ThreadSafeMutex m_Lifetime;
        /// <summary>
        /// This makes the event and mutex names unique per instance, and Dispose finds their files
        /// by it.
        /// </summary>
        private readonly string m_Id = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Set once the mutex has been released, so Dispose does not release it a second time.
        /// </summary>
        private bool m_Released;

        /// <summary>
        /// A non-null argument is written as timeoutconfig.json into the install folder before the
        /// server starts.
        /// </summary>
        public ProjectServerProcess(string selfTerminateTimeOutJson = null)
        {
            Root = Path.Combine(Path.GetTempPath(), "project-server-test-" + Guid.NewGuid().ToString("N"));
            Repository = Path.Combine(Root, "repo");
            var install = Path.Combine(Root, "bin");
            Directory.CreateDirectory(Repository);
            Directory.CreateDirectory(install);
            var built = Path.GetDirectoryName(typeof(IProjectContractV30).Assembly.Location);
            // Every file beside the contract assembly is copied, so the executable named in the
            // arguments runs from the install folder.
            foreach (var file in Directory.GetFiles(built))
            {
                File.Copy(file, Path.Combine(install, Path.GetFileName(file)));
            }
            if (selfTerminateTimeOutJson != null)
            {
                File.WriteAllText(Path.Combine(install, "timeoutconfig.json"), selfTerminateTimeOutJson);
            }

            // A short random suffix keeps project names apart between instances.
            ProjectName = "Project " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Port = TestPlaces.GetFreePort();
            var ackName = "PROJECT_SERVER_ACK_" + m_Id;
            var mutexName = "Global\\PROJECT_SERVER_" + m_Id;

            // The mutex is taken before the start, so it is already held when the server is given
            // its name.
            m_Lifetime = ThreadSafeMutex.Acquire(mutexName);
            // Failing the 10-second wait throws before any process is started.
            if (!m_Lifetime.WaitForAcquired(TimeSpan.FromSeconds(10)))
            {
                throw new InvalidOperationException("The lifetime mutex was not acquired.");
            }

            using (var started = new CrossProcessEvent(ackName))
            {
                // The project name is escaped with ProjectNameValidator.Escape before it is
                // quoted.
                var arguments = $"--debug \"{Path.Combine(install, s_ExeName)}\" -r \"{Repository}\" -n \"{ProjectNameValidator.Escape(ProjectName)}\" -p {Port} -b NetTcp -t Fast -a \"{ackName}\" -l \"{mutexName}\" -c 10";
                Process = Process.Start(new ProcessStartInfo("mono", arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                });
                // The empty handlers and the asynchronous reads keep draining the redirected
                // streams, so the server does not stall on a full output pipe.
                Process.OutputDataReceived += (s, e) => { };
                Process.ErrorDataReceived += (s, e) => { };
                Process.BeginOutputReadLine();
                Process.BeginErrorReadLine();

                var deadline = DateTime.UtcNow + s_StartTimeout;
                // Polling every 100 ms lets an early exit or the passed deadline be noticed
                // between waits.
                while (!started.WaitOne(100))
                {
                    if (Process.HasExited || DateTime.UtcNow > deadline)
                    {
                        var exited = Process.HasExited ? $"exited with {Process.ExitCode}" : "timed out";
                        // The caller never receives this object, so the constructor disposes it
                        // itself to stop the process and remove the folders before throwing.
                        Dispose();
                        throw new InvalidOperationException($"The project server did not acknowledge its start ({exited}).");
                    }
                }
            }
        }

        public string Root { get; }

        public string Repository { get; }

        public string ProjectName { get; }

        public int Port { get; }

        public Process Process { get; }

        /// <summary>
        /// A channel to one endpoint of the project host; close it with CloseChannel.
        /// </summary>
        public T Open<T>(string contractPath)
        {
            // The address joins the loopback port, the host path derived from ProjectName and the
            // contract path.
            var address = $"net.tcp://127.0.0.1:{Port}/{PathProvider.GetProjectHostPath(ProjectName)}/{contractPath}";
            var factory = new ChannelFactory<T>(new BindingFactory().GetBindingFromType(BindingType.NetTcp), new EndpointAddress(address));
            return factory.CreateChannel();
        }

        public IProjectContractV30 OpenV30() => Open<IProjectContractV30>(PathProvider.GetProjectContractPath(ProjectContractVersion.V30));

        /// <summary>
        /// Releases the lifetime mutex, as the repository server does to stop a project.
        /// </summary>
        public void ReleaseLifetimeMutex()
        {
            m_Released = true;
            m_Lifetime.Release();
        }

        /// <summary>
        /// The timeout is passed as whole milliseconds, so fractions are cut off.
        /// </summary>
        public bool WaitForExit(TimeSpan timeout) => Process.WaitForExit((int)timeout.TotalMilliseconds);

        public void Dispose()
        {
            // Releasing the mutex is the normal way to stop a process that is still running.
            if (Process != null && !Process.HasExited)
            {
                if (!m_Released)
                {
                    ReleaseLifetimeMutex();
                }
                // The process gets 15 seconds to exit normally; after that it is killed and given
                // 5 more seconds to finish.
                if (!Process.WaitForExit(15000))
                {
                    Process.Kill();
                    Process.WaitForExit(5000);
                }
            }
            // The mutex is disposed even when the process has exited on its own.
            m_Lifetime.Dispose();
            Process?.Dispose();
            // IO and access errors from files still in use are swallowed, so Dispose does not
            // throw for them.
            try
            {
                // The files the cross-process stand-in keeps for this server's event and mutex.
                foreach (var file in Directory.GetFiles(Path.Combine(Path.GetTempPath(), "Siemens.Automation.Multiuser.Lifetime"), "*PROJECT_SERVER_*" + m_Id + ".*"))
                {
                    File.Delete(file);
                }
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Close throws on a faulted channel or after a timeout, and Abort then tears the channel
        /// down without waiting, so callers in finally blocks do not throw.
        /// </summary>
        public static void CloseChannel(object channel)
        {
            var communicationObject = (ICommunicationObject)channel;
            try
            {
                communicationObject.Close();
            }
            catch (CommunicationException)
            {
                communicationObject.Abort();
            }
            catch (TimeoutException)
            {
                communicationObject.Abort();
            }
        }
    }
}
