using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Siemens.Automation.Diagnostics.Common;
using Siemens.Automation.Diagnostics.Implementation;
using Siemens.Automation.Diagnostics.Report;
using Siemens.Automation.Diagnostics.UI.View;
using Siemens.Automation.Diagnostics.UI.ViewModel;
using Siemens.Automation.Diagnostics.Diagnostics.NewUI.ViewModel;
using Siemens.Automation.Diagnostics.UI;
using Siemens.Automation.Diagnostics.UI.Localization;
using Siemens.Automation.Diagnostics.UI.View.Messages;

namespace Siemens.Automation.Diagnostics.Diagnostics
{
    /// <summary>
    /// Starter class for the diagnostic application.
    /// </summary>
    static internal class Program
    {
        /// <summary>
        /// The main entry point for the diagnostic application.
        /// </summary>
        /// <param name="args">The input arguments.</param>
        /// <returns>
        /// The following return codes are valid:
        /// 0: Ok
        /// -1: Out of disk space or unknown error
        /// -2: Command line error or error in the default UI
        /// -3: Null reference, no report control
        /// -5: Error when collecting report data
        /// </returns>
        [STAThread]
        static int Main(string[] args)
        {
            // The debug option is a marker file next to the executable; when present, a debugger
            // is offered before anything else runs, so startup itself can be stepped through.
            if (StartUpHelper.IsDebugOptionActive("AutoDebug"))
            {
                Debugger.Launch();
            }

            // Declared outside the try block so the finally block can resume threads and close the
            // control even when initialization throws.
            IReportControl reportControl = null;
            // Stays -1 when "/p:" is missing or not a number; in that case the resume in the
            // finally block finds no process and does nothing.
            int processId = -1;

            try
            {
                // Formatting and parsing during collection use the invariant culture; the UI
                // language is set separately from the report control further down.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                
                // Set the current directory to the aplication path.
                string applicationPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                // Relative paths used later resolve against the program folder rather than
                // whatever folder the host process started this tool from.
                Directory.SetCurrentDirectory(applicationPath);

                // Reset the exit code in any case
                Environment.ExitCode = 0;

                // A null result means the arguments gave no usable configuration; that case is
                // logged with exit code -2.
                reportControl = ReportManager.Initialize(args);

                if (reportControl != null)
                {
                    // suspend threads here, also done a little later for DLLs
                    // Prevent threads being suspended when silent reporting.
                    if (Int32.TryParse(reportControl.ReportConfiguration.GetCommandLineItem("/p:"), out processId))
                    {
                        // The host is frozen only for real failures; when the reason is
                        // "CollectCrashReport" the host keeps running, and the finally block skips
                        // the resume to match.
                        if (reportControl.ReportConfiguration.Reason != "CollectCrashReport")
                        {
                            ThreadHandling.SuspendAllThreads(processId);
                        }
                    }

                    // Must run before any window is created, so that every text in the UI is
                    // looked up in the host's language.
                    LocalizationCulture.Set(reportControl.UICulture);

                    // Dispatch the diagnostic mode
                    switch (reportControl.RunningAdvanceDiagnosticMode)
                    {
                        case AdvancedDiagnosticMode.ExceptionHandler:
                            // nothing to do
                            break;
                        // Each mode sets its own exit code; modes that leave it alone return 0,
                        // because the exit code was reset above.
                        case AdvancedDiagnosticMode.Silent:
                            SilentReporting(reportControl);
                            break;
                        case AdvancedDiagnosticMode.StaticUser:
                            StaticUserReporting(reportControl);
                            break;
                        case AdvancedDiagnosticMode.Interactive:
                            InteractiveReporting(reportControl);
                            break;
                        case AdvancedDiagnosticMode.DirectInvocationBackground:
                            InteractiveReportingForBackground(reportControl);
                            break;
                        default:
                            ErrorLogging(args);
                            break;
                    }
                }
                else
                {
                    ErrorLogging(args);
                }
            }
            catch (Exception exception)
            {
                // Any exception that escapes a mode ends up here, so the process always returns an
                // exit code instead of crashing while it reports a crash.
                EventLogHelper.WriteError("Unknown error during initialization", exception);
                Environment.ExitCode = -1;
            }
            finally
            {
                // Prevent threads being resumed when silent reporting (was suspended earlier).
                if ((reportControl != null) && (reportControl.ReportConfiguration != null))
                {
                    // Uses the same condition as the suspend step, so every suspend is paired with
                    // exactly one resume, even after an exception.
                    if (reportControl.ReportConfiguration.Reason != "CollectCrashReport")
                    {
                        ThreadHandling.ResumeAllThreads(processId);
                    }
                }

                // Modes that already closed the control leave it Processed; this close covers the
                // early-exit and failure paths.
                if ((reportControl != null) && (reportControl.CurrentReportingPhase != ReportingPhase.Processed))
                {
                    reportControl.Close();
                }
            }

            return Environment.ExitCode;
        }

        /// <summary>
        /// Called to Log any errors wrong startup
        /// </summary>
        /// <param name="args">The provided command line arguments</param>
        private static void ErrorLogging(IEnumerable<string> args)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("No valid configuration given!\r\n");
            sb.Append("Command line arguments:\r\n");
            // Every argument is written to the event log on its own line, so a bad command line
            // can be reconstructed from the log.
            foreach (string arg in args)
            {
                sb.Append(arg);
                sb.Append("\r\n");
            }

            EventLogHelper.WriteError(sb.ToString());
            Environment.ExitCode = -2;
        }

        /// <summary>
        /// Executes the silen mode:
        ///     Collects the report data,
        ///     preprocesses and postprocesses the data
        /// </summary>
        /// <param name="reportControl">The current report control.</param>
        private static void SilentReporting(IReportControl reportControl)
        {
            if (reportControl != null)
            {
                DriveInfo driveInfo;
                // At least 512000 bytes must be free on the drive of the report folder; otherwise
                // nothing is collected and the exit code is -1.
                if (StartUpHelper.IsEnoughDiskSpaceAvailable(reportControl.GlobalConfiguration.ReportFolder, out driveInfo))
                {
                    reportControl.MergeConfiguration();

                    // Preprocessing, saving and postprocessing only run after a successful
                    // collection; a failed collection returns -5 and no file is written.
                    if (reportControl.CollectData())
                    {
                        reportControl.PreprocessData();
                        reportControl.SaveCrashReportFile();
                        reportControl.PostprocessData();
                    }
                    else
                    {
                        Environment.ExitCode = -5;
                    }

                    reportControl.Close();
                }
                else
                {
                    Environment.ExitCode = -1;
                }
            }
            else
            {
                Environment.ExitCode = -3;
            }
        }

        /// <summary>
        /// Executes the static user mode:
        ///     Collects the report data,
        ///     preprocesses and postprocesses the data
        ///     displays the user info UI
        /// </summary>
        /// <param name="reportControl">The current report control.</param>
        private static void StaticUserReporting(IReportControl reportControl)
        {
            if (reportControl != null)
            {
                DriveInfo driveInfo;
                // Unlike silent mode, a full drive is shown to the user here instead of just being
                // reported through the exit code.
                if (StartUpHelper.IsEnoughDiskSpaceAvailable(reportControl.GlobalConfiguration.ReportFolder, out driveInfo))
                {
                    reportControl.MergeConfiguration();

                    if (reportControl.CollectData())
                    {
                        reportControl.PreprocessData();
                        reportControl.SaveCrashReportFile();
                        reportControl.PostprocessData();
                    }
                    else
                    {
                        Environment.ExitCode = -5;
                    }

                    // Prepare the UI
                    Application app = InitializeWpfUi();

                    StaticUserInformationViewModel viewModel = new StaticUserInformationViewModel(reportControl);
                    StaticUserInformationWindow userInformationWindow = new StaticUserInformationWindow(viewModel);
                    // Shuts the application down when the window closes, so app.Run returns and
                    // the control can be closed.
                    userInformationWindow.Closed += (s, e) => app.Shutdown(); 

                    // Show the user info UI
                    app.Run(userInformationWindow);

                    reportControl.Close();
                }
                else
                {
                    ShowDiskFullDialog(reportControl, driveInfo);
                }
            }
            else
            {
                Environment.ExitCode = -3;
            }
        }

        /// <summary>
        /// Executes the interactive info PCS7 mode:
        ///     Collects the report data,
        ///     preprocesses and postprocesses the data
        /// </summary>
        /// <param name="reportControl">The current report control.</param>
        private static void InteractiveReporting(IReportControl reportControl)
        {
            Debug.Assert(reportControl != null, "No IReportControl.");

            // Direct invocation is rejected in this mode and returns -1 without showing any UI.
            if (reportControl.DirectInvocation)
            {
                Environment.ExitCode = -1;
            }
            else
            {
                DriveInfo driveInfo;
                if (StartUpHelper.IsEnoughDiskSpaceAvailable(reportControl.GlobalConfiguration.ReportFolder, out driveInfo))
                {
                    ExternalInvocation(reportControl);
                }
                else
                {
                    ShowDiskFullDialog(reportControl, driveInfo);
                }
            }
        }

        /// <summary>
        /// Executes the interactive mode in the background:
        ///     Collects the report data,
        ///     preprocesses and postprocesses the data
        /// </summary>
        /// <param name="reportControl">The current report control.</param>
        private static void InteractiveReportingForBackground(IReportControl reportControl)
        {
            Debug.Assert(reportControl != null, "No IReportControl.");

            if (reportControl.DirectInvocation)
            {
                Environment.ExitCode = -1;
            }
            else
            {
                // If the report folder does not exist, the method returns silently with exit code
                // 0 and no dialog.
                if (!Directory.Exists(reportControl.GlobalConfiguration.ReportFolder))
                {
                    return;
                }

                DriveInfo driveInfo;
                if (StartUpHelper.IsEnoughDiskSpaceAvailable(reportControl.GlobalConfiguration.ReportFolder, out driveInfo))
                {
                    ExternalBackgroundInvocation(reportControl);
                }
                else
                {
                    ShowDiskFullDialog(reportControl, driveInfo);
                }
            }
        }

        /// <summary>
        /// Executes the interactive mode:
        ///     Collects the report data,
        ///     preprocesses and postprocesses the data
        ///     displays a custom UI if available
        ///     otherwise displays the default UI (interactive mode).
        /// </summary>
        /// <param name="reportControl">The current report control.</param>
        private static void ExternalInvocation(IReportControl reportControl)
        {
            Debug.Assert(reportControl != null, "No IReportControl.");

            bool showDefaultUi = true;
            // A custom UI provided by the caller takes priority; the default UI is shown only if
            // there is none or it declines.
            ICustomUI customUi = reportControl.GetCustomUIIndirect();

            if (customUi != null)
            {
                showDefaultUi = InvocationWithCustomUi(reportControl, customUi);
            }

            if (showDefaultUi)
            {
                ExternalInvocationWithDefaultUi(reportControl);
            }
        }

        /// <summary>
        /// Executes the interactive mode for an uncritical problem:
        ///     displays the default UI (interactive mode).
        /// </summary>
        /// <param name="reportControl">The current report control.</param>
        private static void ExternalBackgroundInvocation(IReportControl reportControl)
        {
            Debug.Assert(reportControl != null, "No IReportControl.");

            ExternalInvocationWithNewDefaultUi(reportControl, Severity.Uncritical);
        }

        /// <summary>
        /// Executes the interactive mode:
        ///     Collects the report data,
        ///     preprocesses and postprocesses the data
        ///     displays the default UI (interactive mode).
        /// </summary>
        /// <param name="reportControl">The current report control</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If an error occurs during init of the ErrorReporting UI. ErrorReporting should not fail. CrashReport is already written.")]
        private static void ExternalInvocationWithDefaultUi(IReportControl reportControl)
        {
            ExternalInvocationWithNewDefaultUi(reportControl, Severity.Critical);
        }

        /// <summary>
        /// Executes the interactive mode:
        ///     Collects the report data,
        ///     preprocesses and postprocesses the data
        ///     displays the default UI (interactive mode).
        /// </summary>
        /// <param name="reportControl">The current report control</param>
        /// <param name="severity">The severity of the problem.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void ExternalInvocationWithNewDefaultUi(IReportControl reportControl, Severity severity)
        {
            // Prepare the UI
            Application app = InitializeWpfUi();

            ViewManager viewManager = new ViewManager();
            InteractiveUserInformationViewModel viewModel = new InteractiveUserInformationViewModel(viewManager, reportControl, severity);
            InteractiveUserInformationWindow userInformationWindow = new InteractiveUserInformationWindow(viewModel);
            // Collection starts in the background and its task is deliberately not awaited, so the
            // window can show progress while data is gathered.
            _ = viewModel.CollectCrashReportAsync();

            try
            {
                userInformationWindow.Closed += (s, e) => app.Shutdown(); 

                // Show the user info UI
                app.Run(userInformationWindow);
            }
            catch (Exception exception)
            {
                EventLogHelper.WriteError("Error initializing the default UI for direct invocation!", exception);
                Environment.ExitCode = -2;
            }

            reportControl.Close();
        }

        /// <summary>
        /// Shows the custom UI of the invoking caller.
        /// </summary>
        /// <param name="reportControl">The current report control</param>
        /// <param name="customUi">The custom UI of the invoker.</param>
        /// <returns>True if the default UI should be shown.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If an error occurs during init of the ErrorReporting UI. ErrorReporting should not fail. CrashReport is already written.")]
        private static bool InvocationWithCustomUi(IReportControl reportControl, ICustomUI customUi)
        {
            bool showDefaultUi = true;

            try
            {
                // Returning false or throwing during Initialize falls back to the default UI; once
                // Initialize succeeds, a failing Run does not fall back and sets -1 instead.
                if (customUi.Initialize(reportControl))
                {
                    showDefaultUi = false;

                    try
                    {
                        customUi.Run();
                    }
                    catch (Exception exception)
                    {
                        EventLogHelper.WriteError("Error during running the custom UI for direct invocation!", exception);
                        Environment.ExitCode = -1;
                    }
                }
            }
            catch (Exception exception)
            {
                EventLogHelper.WriteError("Error initializing custom UI, fallback to default UI!", exception);
            }

            return showDefaultUi;
        }

        /// <summary>
        /// Prepares a WPF UI for startup
        /// </summary>
        /// <returns><see cref="System.Windows.Application"/> object</returns>
        private static Application InitializeWpfUi()
        {
            // A process can hold only one WPF Application, so later dialogs such as the disk-full
            // window reuse the one that already exists.
            if (Application.Current == null)
            {
                // Bindings in the windows use the culture set from the report control instead of
                // the default en-US formatting.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

                App app = new App();
                app.InitializeComponent();
            }

            // Need to return the created application, because if the get accessor
            // is used directly after its creation there is no current.
            return Application.Current;
        }

        /// <summary>
        /// Shows the out of disk space dialog.
        /// </summary>
        /// <param name="reportControl">The current report control</param>
        /// <param name="driveInfo">The current Drive which is out off space.</param>
        private static void ShowDiskFullDialog(IReportControl reportControl, DriveInfo driveInfo)
        {
            // Prepare the UI
            Application app = InitializeWpfUi();

            // Only the drive name is passed to the view model, for the message about which drive
            // is out of space.
            OutOfDiskSpaceViewModel viewModel = new OutOfDiskSpaceViewModel(reportControl, driveInfo.Name);
            OutOfDiskSpaceWindow window = new OutOfDiskSpaceWindow(viewModel);
            window.Closed += (s, e) => app.Shutdown(); 

            // Show the window
            app.Run(window);
        }
    }
}
