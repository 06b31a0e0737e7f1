/*
 * Runs the access-control server executable under mono as a child process for tests and tears it
 * down again. The constructor creates a temporary repository, can seed its database first, takes a
 * named lifetime mutex and starts the process with the names of that mutex and a start event. It
 * then polls the event until it is signalled, the process exits or 60 seconds pass. Open hands out
 * client channels and keeps them, so that Dispose can close them. Dispose then releases the mutex
 * if still held, kills the process if it outlives 15 seconds, and deletes the repository.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Ninject;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Tests.AccessControl
{
    /// <summary>
    /// One access-control server process, started as the repository server's
    /// AccessControlProcessFactory starts it (-r -p -b -a -l -t), with a start event and a lifetime
    /// mutex of the cross-process stand-in, on a free port, for a repository below a temp folder.
    /// Clients reach it on 127.0.0.1 through the contract of 016, NetTcp without security.
    /// </summary>
    internal sealed class AccessControlServerProcess : IDisposable
    {
        internal const string ExeName = "Siemens.Automation.Multiuser.AccessControl.exe";
        private static readonly TimeSpan s_StartTimeout = TimeSpan.FromSeconds(60);

        private readonly ThreadSafeMutex m_Lifetime;
        private readonly List<ICommunicationObject> m_Channels = new List<ICommunicationObject>();
        /// <summary>
        /// Both output handlers append here from their own threads, so each locks it; a failed
        /// start quotes it in its message.
        /// </summary>
        private readonly StringBuilder m_Output = new StringBuilder();
        /// <summary>
        /// Stops Dispose from releasing the mutex a second time after a test has already called
        /// ReleaseLifetimeMutex.
        /// </summary>
        private bool m_Released;

        /// <param name="seed">Rows written into the repository's AccessControl.db before the start.</param>
        public AccessControlServerProcess(Action<IAccessControlDataAccess> seed = null)
        {
            // A fresh GUID keeps the repositories of instances that run side by side or one after
            // another apart.
            Repository = Path.Combine(Path.GetTempPath(), "access-control-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Repository);
            if (seed != null)
            {
                // Seeding finishes before the process starts, so the server opens a database that
                // already holds the rows.
                Seed(seed);
            }

            Port = TestPlaces.GetFreePort();
            // One id makes both names unique to this instance, so two servers never share an event
            // or a mutex.
            var id = Guid.NewGuid().ToString("N");
            var ackName = "ACCESS_CONTROL_ACK_" + id;
            var mutexName = "Global\\ACCESS_CONTROL_SERVER_" + id;

            // The mutex must be held before the server is given its name through -l; up to 10
            // seconds are allowed for that.
            m_Lifetime = ThreadSafeMutex.Acquire(mutexName);
            if (!m_Lifetime.WaitForAcquired(TimeSpan.FromSeconds(10)))
            {
                throw new InvalidOperationException("The lifetime mutex was not acquired.");
            }

            using (var started = new CrossProcessEvent(ackName))
            {
                Process = Run($"-r \"{Repository}\" -p {Port} -b NetTcp -a \"{ackName}\" -l \"{mutexName}\" -t Fast", m_Output);
                var deadline = DateTime.UtcNow + s_StartTimeout;
                // Waiting in 100 ms steps lets an exited process end the wait at once instead of
                // after the full 60 seconds.
                while (!started.WaitOne(100))
                {
                    if (Process.HasExited || DateTime.UtcNow > deadline)
                    {
                        var exited = Process.HasExited ? $"exited with {Process.ExitCode}" : "timed out";
                        // The caller never receives this object when the constructor throws, so
                        // the mutex, process and folder are cleaned up here first.
                        Dispose();
                        throw new InvalidOperationException($"The access control server did not acknowledge its start ({exited}): {m_Output}");
                    }
                }
            }
        }

        public string Repository { get; }

        public int Port { get; }

        public Process Process { get; }

        public AccessControlAddress Address => new AccessControlAddress("net.tcp", "127.0.0.1", Port);

        /// <summary>
        /// A client channel of the contract; closed when the server is disposed.
        /// </summary>
        public IAccessControlContract Open()
        {
            // Every call builds a new factory and channel on the same port, host path and contract
            // path.
            var address = $"net.tcp://127.0.0.1:{Port}/{PathProvider.GetAccessControlHostPath()}/{PathProvider.GetAccessControlContractPath()}";
            var factory = new ChannelFactory<IAccessControlContract>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            var channel = factory.CreateChannel();
            // Kept so that Dispose closes it; WCF channel proxies implement ICommunicationObject,
            // so the cast holds.
            m_Channels.Add((ICommunicationObject)channel);
            return channel;
        }

        /// <summary>
        /// Starts the program with the given arguments from the folder the tests are built in.
        /// </summary>
        public static Process Run(string arguments, StringBuilder output)
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(AccessControlServerProcess).Assembly.Location), ExeName);
            var process = Process.Start(new ProcessStartInfo("mono", $"--debug \"{exe}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // At the end of a stream e.Data is null, which only appends an empty line.
            process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.ErrorDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Releases the lifetime mutex, as the repository server does to stop the server.
        /// </summary>
        public void ReleaseLifetimeMutex()
        {
            m_Released = true;
            m_Lifetime.Release();
        }

        /// <summary>
        /// The timeout becomes whole milliseconds, e.g. 2.5 seconds gives 2500.
        /// </summary>
        public bool WaitForExit(TimeSpan timeout) => Process.WaitForExit((int)timeout.TotalMilliseconds);

        public void Dispose()
        {
            foreach (var channel in m_Channels)
            {
                try
                {
                    // Close can fail on a faulted or slow channel; Abort then drops it without
                    // waiting, so Dispose carries on with the process.
                    channel.Close();
                }
                catch (CommunicationException)
                {
                    channel.Abort();
                }
                catch (TimeoutException)
                {
                    channel.Abort();
                }
            }

            if (Process != null && !Process.HasExited)
            {
                // Releasing the mutex is the normal way to stop the server; killing it comes only
                // after 15 seconds without an exit.
                if (!m_Released)
                {
                    ReleaseLifetimeMutex();
                }
                if (!Process.WaitForExit(15000))
                {
                    Process.Kill();
                    Process.WaitForExit(5000);
                }
            }
            m_Lifetime?.Dispose();
            Process?.Dispose();
            try
            {
                // A folder that cannot be deleted, for instance because a file in it is still
                // open, is left behind rather than failing the test.
                Directory.Delete(Repository, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void Seed(Action<IAccessControlDataAccess> seed)
        {
            // DbStorage is pointed at this db folder of the repository.
            var dbFolder = Path.Combine(Repository, "db");
            Directory.CreateDirectory(dbFolder);
            // On a thread of its own: Mono's WCF client leaves an ambient transaction on the threads
            // that made calls, and the database connections would enlist in it.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var kernel = new StandardKernel(new AccessControlDataAccessModule(5000), new DatabaseUpgradeModule()))
                    {
                        kernel.Bind<DbStorage>().ToConstant(new DbStorage(dbFolder));
                        seed(kernel.Get<IAccessControlDataAccess>());
                    }
                    // Closes pooled SQLite connections, so no connection of this process stays
                    // open on the database when the server opens it.
                    SQLiteConnection.ClearAllPools();
                }
                catch (Exception e)
                {
                    // Kept and rethrown on the calling thread, because an unhandled exception on
                    // this thread would end the whole test process.
                    failure = e;
                }
            });
            thread.Start();
            // Join blocks until seeding is done, so the constructor goes on to start the process
            // only afterwards.
            thread.Join();
            if (failure != null)
            {
                throw new InvalidOperationException("The access control database could not be seeded.", failure);
            }
        }
    }
}
