/*
 * Hosts the access control server as a child process. Main parses the command line, builds a
 * Ninject kernel from four modules and resolves Program. Run opens the host and signals a named
 * cross-process event if one was given. It then blocks on the lifetime mutex and closes the host
 * once the wait ends. Unhandled exceptions anywhere in the process are logged and end it with exit
 * code 1.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using CommandLine;
using log4net;
using Ninject;
using Ninject.Parameters;
using Ninject.Modules;
using Siemens.Automation.Multiuser.AccessControl.Configuration;
using Siemens.Automation.Multiuser.AccessControl.ErrorHandling;
using Siemens.Automation.Multiuser.AccessControl.Logging;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Multiuser.AccessControl
{
    class Program
    {
        private readonly AccessControlHostBox m_AccessControlHostBox;
        private readonly CommandLineOptions m_CommandLineOptions;

        /// <summary>
        /// Property injection: Ninject sets Log after the constructor runs, so it must not be used
        /// inside the constructor.
        /// </summary>
        [Inject]
        public ILog Log { get; set; }

        private static int Main(string[] args)
        {
            var commandLineOptions = new CommandLineOptions();
            // A parse failure returns exit code 1 before any kernel or host is created.
            if (!Parser.Default.ParseArguments(args, commandLineOptions))
            {
                return 1;
            }

            // Disposing the kernel at the end of the using block happens only after Run has
            // returned.
            using (var kernel = new StandardKernel(new TimeOutModule(commandLineOptions.PerformanceProfile),
                new AccessControlDataAccessModule(), new DatabaseUpgradeModule(), new AccessControlModule(commandLineOptions)))
            {
                // One AccessControlDbStorage instance is shared by everything that asks for
                // DbStorage.
                kernel.Bind<DbStorage>().To<AccessControlDbStorage>().InSingletonScope();
                kernel.Get<Program>().Run();
            }

            return 0;
        }

        public Program(AccessControlHostBox accessControlHostBox, CommandLineOptions commandLineOptions)
        {
            m_AccessControlHostBox = accessControlHostBox;
            m_CommandLineOptions = commandLineOptions;
         }

        private void Run()
        {
            // Subscribing before Open means a crash on any thread, even during startup, is logged
            // and exits the process.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            try
            {
                m_AccessControlHostBox.Open();
                Log.Info("Access Control server started successfully.");
                AcknowledgeStared();
                WaitForPortalServer();
            }
            finally
            {
                // The finally block closes the host even if Open, the acknowledgement or the wait
                // throws.
                m_AccessControlHostBox.Close();
            }
        }

        private void AcknowledgeStared()
        {
            var acknowledgeEventName = m_CommandLineOptions.AcknowledgeEventName;
            // A null or empty name means no launcher is waiting for an acknowledgement.
            if (string.IsNullOrEmpty(acknowledgeEventName))
            {
                return;
            }

            EventWaitHandle handle;
            // Failing to open the event is only logged, and the server keeps running regardless.
            if (!CrossProcessEvent.TryOpenExisting(acknowledgeEventName, out handle))
            {
                var errorMessage = "Unable to acknowledge start. Event handle [" + acknowledgeEventName + "] cannot be opened.";
                Log.Error(errorMessage);
                return;

            }

            // The handle is disposed right after Set, since it is needed only for this one signal.
            using (handle)
            {
                handle.Set();
            }
        }

        private void WaitForPortalServer()
        {
            Mutex lifetimeMutex;
            MutexHelper.AccuireOrOpen(m_CommandLineOptions.LifetimeMutexName, out lifetimeMutex);

            using (lifetimeMutex)
            {
                var handles = new WaitHandle[] { lifetimeMutex };
                try
                {
                    // With no timeout, WaitAny blocks until this thread acquires the mutex, that
                    // is, until its current owner releases it.
                    var index = WaitHandle.WaitAny(handles);
                    if (ReferenceEquals(handles[index], lifetimeMutex))
                    {
                        Log.Info("Shutdown was initiated by parent process.");
                    }

                    return;
                }
                catch (AbandonedMutexException)
                {
                    // The mutex is abandoned when its owning thread ends without releasing it, and
                    // that is treated as a shutdown request too.
                    Log.Info("Shutdown was initiated because the lifetime mutex was abandoned.");
                    return;
                }
            }
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so the cast yields null for thrown objects that
            // are not Exceptions.
            var exception = e.ExceptionObject as Exception;
            if (exception == null)
            {
                // according to MSDN, this should never happen, if it happens we have an invalid assumption, so we better bail out
                throw new InvalidOperationException(string.Format("Unhandled exception (no details): {0}", e.ExceptionObject));
            }

            // Logging has to happen first, because Environment.Exit ends the process immediately
            // and the finally in Run does not get to close the host.
            Log.FatalFormat("Unhandled error: {0}\r\nDetails: {1}", exception.Message, exception);

            // Terminate the process hosting the service
            Environment.Exit(1);
        }

    }
}
