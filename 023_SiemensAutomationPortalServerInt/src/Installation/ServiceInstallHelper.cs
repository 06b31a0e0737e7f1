/*
 * Installs, uninstalls, starts, stops and queries the Windows service named by
 * ProductInfo.ServiceName, and the public operations return 0 for success and 1 for failure.
 * Install, Uninstall, Start and Stop each check the installed or running state first and return
 * early when there is nothing to do. When ServiceManagerStandIn.IsUsed is set, the work goes to
 * ServiceManagerStandIn instead of the Windows service APIs. Otherwise ServiceInstaller and
 * ServiceProcessInstaller handle setup and ServiceController handles control, with progress
 * written into an IFeedback scope. While starting, entries that the service's source writes to the
 * Application Event Log are forwarded to the feedback.
 */
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Diagonstics;
using System;
using System.Collections.Specialized;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    internal class ServiceInstallHelper
    {
        private readonly IFeedback m_Feedback;

        public ServiceInstallHelper(IFeedback feedback)
        {
            m_Feedback = feedback;
        }

        /// <summary>
        /// Returns 0 when the service is absent, so uninstalling twice is not an error; only a
        /// Win32Exception from the installer yields 1, and other exceptions propagate.
        /// </summary>
        public int Uninstall()
        {
            if (!IsServiceInstalled())
            {
                m_Feedback.Info(Resources.Service_is_not_installed);
                return 0;
            }

            m_Feedback.Info(Resources.Uninstalling_service);
            using (m_Feedback.BeginScope())
            {
                if (ServiceManagerStandIn.IsUsed)
                {
                    ServiceManagerStandIn.Uninstall();
                    m_Feedback.Success(Resources.Service_successfully_uninstalled);
                    return 0;
                }

                // This installer needs only the context and the service name, because removal
                // works by name.
                var serviceInstaller = CreateInstaller();

                try
                {
                    // A null state dictionary is passed because no state from the installation was
                    // kept.
                    serviceInstaller.Uninstall(null);
                    m_Feedback.Success(Resources.Service_successfully_uninstalled);
                    return 0;
                }
                catch (System.ComponentModel.Win32Exception wx)
                {
                    return HandleException(wx);
                }
            }
        }

        private static ServiceInstaller CreateInstaller()
        {
            return new ServiceInstaller
            {
                Context = CreateInstallContext(),
                ServiceName = ProductInfo.ServiceName
            };
        }

        /// <summary>
        /// The empty first argument means no log file; the assemblypath argument names the
        /// executing assembly as the service binary, and logtoconsole=false turns off the
        /// installer's console logging.
        /// </summary>
        private static InstallContext CreateInstallContext()
        {
            var assemblyPath = "/assemblypath=" + Assembly.GetExecutingAssembly().Location;
            return new InstallContext(string.Empty, new[] { assemblyPath, "/logtoconsole=false" });
        }

        /// <summary>
        /// Success and Failure report a message and map it to exit code 0 or 1, so the
        /// ServiceManagerStandIn branches can choose between them in a single expression.
        /// </summary>
        private int Success(string message)
        {
            m_Feedback.Success(message);
            return 0;
        }

        private int Failure(string message)
        {
            m_Feedback.Error(message);
            return 1;
        }

        /// <summary>
        /// Puts the exception message into the localized failure text and returns exit code 1.
        /// </summary>
        private int HandleException(Exception ex)
        {
            m_Feedback.Error(string.Format(Resources.Operation_failed_0, ex.Message));
            return 1;
        }

        /// <summary>
        /// Returns 0 without changes when the service already exists; a Win32Exception or
        /// InvalidOperationException from the installer gives 1, and other exceptions propagate.
        /// </summary>
        public int Install()
        {
            if (IsServiceInstalled())
            {
                m_Feedback.Info(Resources.Service_is_already_installed);
                return 0;
            }

            m_Feedback.Info(Resources.Installing_service);
            using (m_Feedback.BeginScope())
            {
                if (ServiceManagerStandIn.IsUsed)
                {
                    ServiceManagerStandIn.Install(Assembly.GetExecutingAssembly().Location);
                    m_Feedback.Success(Resources.Service_successfully_installed);
                    return 0;
                }

                // The service runs under the account named by ProductInfo.ServiceAccountName, with
                // a null password.
                var serviceProcInstaller = new ServiceProcessInstaller
                {
                    Account = ServiceAccount.User,
                    Username = ProductInfo.ServiceAccountName,
                    Password = null
                };
                // Sets the non-public haveLoginInfo field to true through reflection; the lookup
                // depends on that private field's name in the framework's ServiceProcessInstaller.
                var haveLoginInfoField = serviceProcInstaller.GetType().GetField("haveLoginInfo", BindingFlags.NonPublic | BindingFlags.Instance);
                haveLoginInfoField.SetValue(serviceProcInstaller, true);
                // Parent links the service installer to the process installer that carries the
                // account settings; the service is registered to start automatically.
                var serviceInstaller = new ServiceInstaller
                {
                    Context = CreateInstallContext(),
                    DisplayName = ProductInfo.NameAndVersion,
                    ServiceName = ProductInfo.ServiceName,
                    Description = ProductInfo.ServiceDescription,
                    StartType = ServiceStartMode.Automatic,
                    Parent = serviceProcInstaller
                };

                try
                {
                    // Installer.Install rejects a null state dictionary, so an empty one is passed
                    // even though the saved state is not kept afterwards.
                    var savedState = new ListDictionary();
                    serviceInstaller.Install(savedState);
                    m_Feedback.Success(Resources.Service_successfully_installed);
                    return 0;
                }
                catch (System.ComponentModel.Win32Exception wx)
                {
                    return HandleException(wx);
                }
                catch (InvalidOperationException iox)
                {
                    return HandleException(iox);
                }
            }
        }

        /// <summary>
        /// Returns 1 when the service is not installed but 0 when it is already running; a timeout
        /// during either wait also gives 1.
        /// </summary>
        public int Start()
        {
            if (!IsServiceInstalled())
            {
                m_Feedback.Error(Resources.Service_is_not_installed);
                return 1;
            }

            if (IsServiceRunning())
            {
                m_Feedback.Info(Resources.Service_is_already_running);
                return 0;
            }

            m_Feedback.Info(Resources.Starting_service);
            using (m_Feedback.BeginScope())
            {
                if (ServiceManagerStandIn.IsUsed)
                {
                    // Gives ServiceManagerStandIn one minute, the same limit as the Running wait
                    // below.
                    return ServiceManagerStandIn.Start(TimeSpan.FromMinutes(1)) ? Success(Resources.Service_successfully_started) : Failure(Resources.Service_could_not_be_started__See_Application_Event_Log_for_more_details);
                }

                var service = new ServiceController { ServiceName = ProductInfo.ServiceName };

                try
                {
                    try
                    {
                        // The handler and EnableRaisingEvents are set before Start, so entries the
                        // service writes while starting are already forwarded to the feedback.
                        using (var eventLog = new EventLog("application"))
                        {
                            eventLog.EntryWritten += EventLog_EntryWritten;
                            eventLog.EnableRaisingEvents = true;

                            // start and wait for pending
                            service.Start();
                            // Start returns once the request is sent; this wait allows 10 seconds
                            // to see StartPending and the next one up to one minute to reach
                            // Running, and a timeout in either raises TimeoutException, which is
                            // caught below.
                            service.WaitForStatus(ServiceControllerStatus.StartPending,
                                TimeSpan.FromSeconds(10));
                            m_Feedback.Success(Resources.Service_is_starting);

                            // periodically check for status
                            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                            m_Feedback.Success(Resources.Service_successfully_started);

                            // Reached only after both waits succeed; on a timeout the handler
                            // stays attached until the using block disposes the log.
                            eventLog.EntryWritten -= EventLog_EntryWritten;
                        }

                        return 0;
                    }
                    catch (System.ServiceProcess.TimeoutException)
                    {
                        // Handles a timeout from either wait and points the user to the Event
                        // Viewer for the service's own messages.
                        m_Feedback.Error(Resources.Service_could_not_be_started__See_Application_Event_Log_for_more_details);
                        m_Feedback.Info(Resources.You_can_view_Application_Event_Log_using_Event_Viewer);
                        return 1;
                    }
                }
                catch (System.ComponentModel.Win32Exception wx)
                {
                    // Errors from Start itself, such as a Win32Exception when the service cannot
                    // be launched, end up here and bypass the timeout handling.
                    return HandleException(wx);
                }
                catch (InvalidOperationException iox)
                {
                    return HandleException(iox);
                }
            }
        }

        /// <summary>
        /// Forwards only entries whose source equals the service name; every other Application
        /// Event Log entry is ignored.
        /// </summary>
        private void EventLog_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            if (ProductInfo.ServiceName != e.Entry.Source)
                return;

            // Keeps the text before the first line feed, so Port in use\nat Main becomes
            // [Application Event Log] > Port in use; a message without a line feed is kept whole.
            var firstline = new string(e.Entry.Message.TakeWhile(c => c != '\n').ToArray());
            var msgToWrite = $"[Application Event Log] > {firstline}";
            // Error and FailureAudit map to Error, Warning to Warning, SuccessAudit to Success,
            // and Information or any other type to Info.
            switch (e.Entry.EntryType)
            {
                case EventLogEntryType.Error:
                case EventLogEntryType.FailureAudit:
                    m_Feedback.Error(msgToWrite);
                    break;

                case EventLogEntryType.Warning:
                    m_Feedback.Warning(msgToWrite);
                    break;

                case EventLogEntryType.SuccessAudit:
                    m_Feedback.Success(msgToWrite);
                    break;

                default:
                    m_Feedback.Info(msgToWrite);
                    break;
            }
        }

        /// <summary>
        /// Returns 1 with a warning when the service is missing, 0 when it is not running, and 1
        /// when the user declines the confirmation, which defaults to yes.
        /// </summary>
        public int Stop()
        {
            if (!IsServiceInstalled())
            {
                m_Feedback.Warning(Resources.Service_is_not_installed);
                return 1;
            }

            if (!IsServiceRunning())
            {
                m_Feedback.Info(Resources.Service_is_not_running);
                return 0;
            }

            if (!m_Feedback.Decision(Resources.Do_you_really_want_to_stop_the_service, defaultDecision: true))
                return 1;

            m_Feedback.Info(Resources.Stopping_service);
            using (m_Feedback.BeginScope())
            {
                if (ServiceManagerStandIn.IsUsed)
                {
                    // ServiceManagerStandIn gets the same 10-second limit as the ServiceController
                    // wait below.
                    return ServiceManagerStandIn.Stop(TimeSpan.FromSeconds(10)) ? Success(Resources.Service_successfully_stopped) : Failure(Resources.Service_could_not_be_stopped);
                }

                var service = new ServiceController { ServiceName = ProductInfo.ServiceName };

                try
                {
                    // If the stop request fails, Stop throws InvalidOperationException or
                    // Win32Exception, which the outer catches report; the inner catch handles only
                    // the wait's timeout.
                    service.Stop();

                    try
                    {
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                        m_Feedback.Success(Resources.Service_successfully_stopped);
                        return 0;
                    }
                    catch (System.ServiceProcess.TimeoutException)
                    {
                        m_Feedback.Error(Resources.Service_could_not_be_stopped);
                        return 1;
                    }
                }
                catch (System.ComponentModel.Win32Exception wx)
                {
                    return HandleException(wx);
                }
                catch (InvalidOperationException iox)
                {
                    return HandleException(iox);
                }
            }
        }

        /// <summary>
        /// Returns 0 only for the Running state; a missing, stopped or pending service gives 1.
        /// </summary>
        public int ShowStatus()
        {
            if (IsServiceRunning())
            {
                m_Feedback.Info(Resources.Service_is_running);
                return 0;
            }

            m_Feedback.Info(Resources.Service_is_not_running);
            return 1;
        }

        /// <summary>
        /// Compares the name with ordinal, case-sensitive equality against every service on the
        /// machine.
        /// </summary>
        public static bool IsServiceInstalled()
        {
            if (ServiceManagerStandIn.IsUsed)
            {
                return ServiceManagerStandIn.IsInstalled();
            }

            return ServiceController.GetServices()
                .Any(service => service.ServiceName == ProductInfo.ServiceName);
        }

        /// <summary>
        /// Checks installation first, so a missing service reads as not running instead of being
        /// queried through ServiceController.
        /// </summary>
        public static bool IsServiceRunning()
        {
            if (!IsServiceInstalled())
                return false;

            if (ServiceManagerStandIn.IsUsed)
                return ServiceManagerStandIn.IsRunning();

            // Reads the status once without waiting, so StartPending and StopPending count as not
            // running.
            return new ServiceController { ServiceName = ProductInfo.ServiceName }
                .Status == ServiceControllerStatus.Running;
        }
    }
}
