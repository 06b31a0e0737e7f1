/*
 * Entry point and default window of a diagnostics reporting tool. Main builds a report control
 * from the command line through ReportManager.Initialize. It then either runs the whole pipeline
 * silently, or picks a custom UI and falls back to a default UI (GeneralReportForm for direct
 * invocation, this form otherwise), and records each outcome in Environment.ExitCode from
 * ReturnValue. As the default UI, the form's Initialize binds the control and prepares the restart
 * option and header, and Run shows the form. Create hides it, shows a ProgressForm and runs merge
 * and collect on a worker through an async delegate, and progress events are marshalled to the
 * progress form with BeginInvoke. The result returns to the UI thread in ReportFinished, which
 * shows AdrForm and closes. Environment variables can enable a panel that shows exception XML read
 * from shared memory keyed by process id, with a link that opens the source location.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.IO;
using System.Threading;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// The user interface for the diagnostics tool. It will mainly be used as a window to present the progress and results of reporting
    /// </summary>
    public class ReportForm : System.Windows.Forms.Form, ICustomUI
    {
        #region enums
        /// <summary>
        /// The exit codes of this application
        /// </summary>
        public enum ReturnValue
        {
            /// <summary>
            /// Success
            /// </summary>
            Ok = 0,
            /// <summary>
            /// Canceled by user
            /// </summary>
            Canceled = 1,
            /// <summary>
            /// Unexpected error occurred
            /// </summary>
            UnexpectedError = -1,
            /// <summary>
            /// Error during initialization of the report control
            /// </summary>
            GlobalInitializationError = -2,
            /// <summary>
            /// Error during the report configuration initialization
            /// </summary>
            ReportInitializationError = -3,
            /// <summary>
            /// The report could not be sent
            /// </summary>
            ReportSendingError = -4,
            /// <summary>
            /// The report could not be generated
            /// </summary>
            ReportGeneratingError = -5,
        };
        #endregion
        #region static fields
        /// <summary>
        /// Set by CheckSemaphore to true when the named semaphore already exists; while true,
        /// SilentReporting skips the end-user dialog.
        /// </summary>
        private static bool m_SilentTestMode;
        /// <summary>
        /// This name is only opened, never created here, so only its existence in some other
        /// process changes behaviour.
        /// </summary>
        private const string semaphoreName = "NUnit_Test_{816ED9F2-B40C-4ee5-816B-403C7D053BCC}";
        /// <summary>
        /// Keeps the handle returned by Semaphore.OpenExisting referenced for the rest of the
        /// process.
        /// </summary>
        private static Semaphore m_Semaphore;
        #endregion
        #region fields
        /// <summary>
        /// Assigned by Initialize; every handler, CheckRestartApplication and GetProcessDisplayName
        /// dereference it, so Initialize must run before the form is shown.
        /// </summary>
        private IReportControl m_ReportControl;
        /// <summary>
        /// Created in buttonCreate_Click and closed and nulled in ReportFinished; the progress
        /// handlers check for null, so events that arrive after that are ignored.
        /// </summary>
        private ProgressForm m_ProgressForm;
        /// <summary>
        /// Reset to 0 when a phase starts and post-incremented once per PlugInProcessing and once
        /// per PlugInProcessed event, which is why the bar maximum is twice the plug-in count; with
        /// 3 plug-ins the values 0 to 5 are sent against a maximum of 6.
        /// </summary>
        private int m_CurrentProgressValue;
        /// <summary>
        /// Written by the two cancel handlers on the UI thread and read by ProcessReport on the
        /// worker, which then skips CollectData.
        /// </summary>
        private bool m_ReportCancelled;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.CheckBox checkBoxRestart;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.LinkLabel linkLabel1;
        // Direct exception analysis support (extensions) follow
        // For diagnostics and analyzing issues during the development only! Usually leave disabled - Fix for problem case
        private string m_SourceLink;
        /// <summary>
        /// Text shown on linkLabel1: the file name, plus " (line)" when a line number exists;
        /// ReadStackTrace fills it together with m_SourceLink, the argument string later handed to
        /// m_Browser.
        /// </summary>
        private string m_SourceLinkText;
        /// <summary>
        /// Executable started when the link is clicked; taken from AD_SOURCEBROWSER, or
        /// m_DefaultBrowser when that variable is missing or empty.
        /// </summary>
        private string m_Browser;
        /// <summary>
        /// Format string for the browser arguments, with {0} as the file name and {1} as the line
        /// number.
        /// </summary>
        private string m_BrowserOpenCommand;
        /// <summary>
        /// Reason value the developer panel reacts to; it is compared case-sensitively with
        /// ReportConfiguration.Reason as stored, without lowercasing.
        /// </summary>
        private string m_SupportedReason;
        /// <summary>
        /// The panel is considered only when this variable equals "TRUE", compared ignoring case,
        /// so "true" or "True" also enable it.
        /// </summary>
        private const string m_EnvironmentVariableDeveloperSupport = "AD_DEVELOPERSUPPORT_ENABLED";
        private const string m_EnvironmentVariableSupportedReason = "AD_SUPPORTEDREASON";
        private const string m_EnvironmentVariableSourceBrowser = "AD_SOURCEBROWSER";
        private const string m_EnvironmentVariableSourceBrowserOpenCommand = "AD_SOURCEBROWSEROPENCOMMAND";
        /// <summary>
        /// XPath that selects the first Exception element at any depth of the shared-memory XML.
        /// </summary>
        private const string m_GetRootElementException = "//Exception";
        /// <summary>
        /// Base name of the shared memory; ReadExceptionStream appends the process id in invariant
        /// decimal, so pid 4711 gives the base name followed by 4711.
        /// </summary>
        private const string m_SharedMemoryDefaultName = @"Local\Siemens.Automation.Diagnostics.2006.StackTrace";
        /// <summary>
        /// Element names that ReadException handles specially; every other child element is printed
        /// as name and text.
        /// </summary>
        private const string m_Stack = "Stack";
        private const string m_InnerException = "InnerException";
        /// <summary>
        /// Reason that turns on the restart checkbox in Initialize (compared after lowercasing) and
        /// the default supported reason for the developer panel.
        /// </summary>
        private const string m_DefaultReason = "crash";
        private const string m_DefaultBrowser = "Devenv.exe";
        private const string m_DefaultBrowserOpenCommand = "{0} /command \"edit.goto {1}\"";
        // End extension for analysis
        #endregion

        #region constructors
        /// <summary>
        /// Init window
        /// </summary>
        public ReportForm()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();
            // Set after InitializeComponent, so this resource title replaces whatever
            // ApplyResources put on the form.
            this.Text = Properties.ReportResources.NT_HeadingADTitle;
            // The developer panel starts hidden and the form is shortened by its height;
            // HandleDeveloperExtensions adds the same height back only when it reveals the panel.
            panel1.Visible    = false;
            panel1.Enabled    = false;
            this.Height       = this.Height - panel1.Height;
        }
        #endregion
        #region overrides
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Specifies if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components (such as the notify icon) are disposed only on an explicit
            // Dispose, not during finalization.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Complex code which should be generated by the visual designer only")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportForm));
            this.buttonCreate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelHeader = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.checkBoxRestart = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCreate
            // 
            this.buttonCreate.AccessibleDescription = null;
            resources.ApplyResources(this.buttonCreate, "buttonCreate");
            this.buttonCreate.BackgroundImage = null;
            this.buttonCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonCreate.Font = null;
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AccessibleDescription = null;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.BackgroundImage = null;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = null;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // labelHeader
            // 
            this.labelHeader.AccessibleDescription = null;
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.BackColor = System.Drawing.Color.White;
            this.labelHeader.Name = "labelHeader";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            // 
            // notifyIcon1
            // 
            resources.ApplyResources(this.notifyIcon1, "notifyIcon1");
            this.notifyIcon1.Icon = null;
            // 
            // checkBoxRestart
            // 
            this.checkBoxRestart.AccessibleDescription = null;
            resources.ApplyResources(this.checkBoxRestart, "checkBoxRestart");
            this.checkBoxRestart.BackgroundImage = null;
            this.checkBoxRestart.Font = null;
            this.checkBoxRestart.Name = "checkBoxRestart";
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = null;
            this.panel1.AccessibleName = null;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackgroundImage = null;
            this.panel1.Controls.Add(this.linkLabel1);
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Font = null;
            this.panel1.Name = "panel1";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AccessibleDescription = null;
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Font = null;
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.linkLabel1.UseCompatibleTextRendering = true;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // textBox1
            // 
            this.textBox1.AccessibleDescription = null;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.BackgroundImage = null;
            this.textBox1.Font = null;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // ReportForm
            // 
            this.AcceptButton = this.buttonCreate;
            this.AccessibleDescription = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.checkBoxRestart);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.label4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportForm";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
        #region public members
        /// <summary>
        /// The main entry point for diagnostic tool
        /// </summary>
        [STAThread]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All errors must be catched to log them; not throwing an exception is a requirement")]
        private static int Main(string[] args)
        {
            // Declared outside the try so the finally block can still close a control created
            // before any later exception.
            IReportControl reportControl = null;
            try
            {
                // Set invariant culture to avoid decimal conversion issues
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // Force directory to be the location of its assemblies
                System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
                 // Make sure that a valid exit code is always set
                Environment.ExitCode = ((int)ReportForm.ReturnValue.Ok);
                // A null result means no usable configuration; that case is handled by the final
                // else branch, which logs every argument.
                reportControl = ReportManager.Initialize(args);

                if (reportControl != null)
                {
                    // Resources load in the control's UI language, while CurrentCulture stays
                    // invariant for number parsing.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = reportControl.UICulture;

                    // Silent mode wins over DirectInvocation; neither UI branch runs in that case.
                    if (reportControl.Silent)
                    {
                        SilentReporting(reportControl);
                    }
                    else if (reportControl.DirectInvocation)
                    {
                        // direct invocation use custom ui or default ui
                        ICustomUI customUI = reportControl.GetCustomUIDirect();
                        // Stays true unless the custom UI's Initialize returns true. A null custom
                        // UI, Initialize returning false, or Initialize throwing all fall through
                        // to the default UI. Once Initialize has succeeded, a failure in Run only
                        // sets UnexpectedError and does not fall back.
                        bool defaultUI = true;
                        if (customUI != null)
                        {  // we have to use custom ui
                            try
                            {
                                // Exceptions from Run are caught by the inner handler, so the
                                // outer catch below sees only failures of Initialize itself.
                                if (customUI.Initialize(reportControl))
                                {
                                    defaultUI = false;
                                    try
                                    {
                                        customUI.Run();
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLogHelper.WriteError("Error during running the custom UI for direct invocation!", ex);
                                        Environment.ExitCode = ((int)ReportForm.ReturnValue.UnexpectedError);
                                    }
                                }
                            }
                            catch (Exception ex1)
                            {
                                EventLogHelper.WriteError("Error initializing custom UI, fallback to default UI!", ex1);
                            }
                        }
                        if (defaultUI)
                        {  //use the default ui
                            // The direct branch falls back to GeneralReportForm rather than to
                            // this form.
                            GeneralReportForm generalReportForm = new GeneralReportForm();
                            try
                            {
                                // A false return maps to GlobalInitializationError, the same code
                                // as an exception thrown by Initialize.
                                if (generalReportForm.Initialize(reportControl))
                                {
                                    try
                                    {
                                        generalReportForm.Run();
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLogHelper.WriteError("Error during running the default UI for indirect invocation!", ex);
                                        Environment.ExitCode = ((int)ReportForm.ReturnValue.UnexpectedError);
                                    }
                                }
                                else
                                {
                                    EventLogHelper.WriteError("Error initializing the default UI for indirect invocation!");
                                    Environment.ExitCode = ((int)ReportForm.ReturnValue.GlobalInitializationError);
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLogHelper.WriteError("Error initializing the default UI for indirect invocation!", ex);
                                Environment.ExitCode = ((int)ReportForm.ReturnValue.GlobalInitializationError);
                            }
                        }
                    }
                    else
                    {
                        
                        // indirect invocation use custom ui or default ui
                        ICustomUI customUI = reportControl.GetCustomUIIndirect();
                        // Same fallback rule as the direct branch: only a custom UI whose
                        // Initialize returns true suppresses the default UI.
                        bool defaultUI = true;
                        if (customUI != null)
                        {  // we have to use custom ui
                            try
                            {
                                if (customUI.Initialize(reportControl))
                                {
                                    defaultUI = false;
                                    try
                                    {
                                        customUI.Run();
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLogHelper.WriteError("Error during running the custom UI for direct invocation!", ex);
                                        Environment.ExitCode = ((int)ReportForm.ReturnValue.UnexpectedError);
                                    }
                                }
                            }
                            catch (Exception ex1)
                            {
                                EventLogHelper.WriteError("Error initializing custom UI, fallback to default UI!", ex1);
                            }
                        }
                        if (defaultUI)
                        {  //use the default ui
                            // For indirect invocation this class is the default UI; its Initialize
                            // returns true unless it throws, so the else branch below is reached
                            // only through an exception.
                            ReportForm reportForm = new ReportForm();
                            try
                            {
                                if (reportForm.Initialize(reportControl))
                                {
                                    try
                                    {
                                        reportForm.Run();
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLogHelper.WriteError("Error during running the default UI for direct invocation!", ex);
                                        Environment.ExitCode = ((int)ReportForm.ReturnValue.UnexpectedError);
                                    }
                                }
                                else
                                {
                                    EventLogHelper.WriteError("Error initializing the default UI for direct invocation!");
                                    Environment.ExitCode = ((int)ReportForm.ReturnValue.GlobalInitializationError);
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLogHelper.WriteError("Error initializing the default UI for direct invocation!", ex);
                                Environment.ExitCode = ((int)ReportForm.ReturnValue.GlobalInitializationError);
                            }
                        }
                    }
                }
                else
                {
                    // Builds one event-log entry with a header and then each command-line argument
                    // on its own line.
                    StringBuilder builder = new StringBuilder();
                    builder.Append("No valid configuration given!\r\n");
                    builder.Append("Command line arguments:\r\n");
                    foreach (string arg in args)
                    {
                        builder.Append(arg);
                        builder.Append("\r\n");
                    }
                    // this is only to do an event logging here
                    EventLogHelper.WriteError(builder.ToString());
                    Environment.ExitCode = ((int)ReportForm.ReturnValue.GlobalInitializationError);
                }
            }
            catch(Exception ex)
            {
                // Any exception escaping the branches above overwrites an exit code set earlier
                // with UnexpectedError.
                EventLogHelper.WriteError("Unknown error during initialization", ex);
                Environment.ExitCode = ((int)ReportForm.ReturnValue.UnexpectedError);
            }
            finally
            {
                // Close is skipped while the control is still in the Sending phase, and when it is
                // closed already (silent reporting closes it). Every other outcome, including
                // exceptions thrown above, closes the control here.
                if (reportControl != null && reportControl.CurrentReportingPhase != ReportingPhase.Send && reportControl.CurrentReportingPhase != ReportingPhase.Closed) // if the reportcontrol is still sending we created a new process which needs some time to send
                {
                    // Close runs in finally, so it also runs after exceptions caught above.
                    reportControl.Close();
                }
            }

            // The process exit code is whatever value was written to Environment.ExitCode last on
            // the chosen path.
            return Environment.ExitCode;
        }

        
        /// <summary>
        /// Runs the pipeline without a progress window: merge configuration, collect, and only if
        /// collecting succeeds, preprocess and postprocess. Returns true only when both collect and
        /// preprocess succeed; Main does not use the return value, only the exit code set here.
        /// </summary>
        private static bool SilentReporting(IReportControl reportControl)
        {
            bool result = false;

            if (reportControl != null)
            {
                reportControl.MergeConfiguration();
                // A failed collect skips pre- and postprocessing and sets ReportGeneratingError.
                result = reportControl.CollectData();

                if (result)
                {
                    result = reportControl.PreprocessData();
                    if (!result)
                    {
                        // A failed preprocess is recorded as ReportSendingError, but
                        // PostprocessData below still runs.
                        Environment.ExitCode = ((int)ReportForm.ReturnValue.ReportSendingError);
                    }
                    reportControl.PostprocessData();
                }
                else
                {
                    Environment.ExitCode = ((int)ReportForm.ReturnValue.ReportGeneratingError);
                }
                // Must run before the check below, because it sets m_SilentTestMode.
                CheckSemaphore();
                // The dialog appears only for a ReportManager with its GUI enabled and no test
                // semaphore present; any other IReportControl implementation never shows it.
                ReportManager reportManager = reportControl as ReportManager;
                if (reportManager != null && !reportManager.IsGuiDisabled && !m_SilentTestMode)
                {

                    EndUserForm endUserForm = new EndUserForm();
                    DialogResult dialogResult = endUserForm.ShowDialog();

                    if (DialogResult.Yes == dialogResult)
                    {
                        // Answering Yes starts the monitored process again from its configured
                        // location.
                        Process.Start(reportControl.GlobalConfiguration.ProcessLocation);
                    }
                }
                // The control is closed here whether or not collection succeeded.
                reportControl.Close();
            }
            else
            {
                // A null control leaves result false and sets ReportInitializationError.
                Environment.ExitCode = ((int)ReportForm.ReturnValue.ReportInitializationError);
            }

            return result;
        }

        /// <summary>
        /// OpenExisting succeeds only if another process has created the semaphore. "Not found" and
        /// "access denied" both mean normal mode. Any other exception propagates to the caller.
        /// </summary>
        private static void CheckSemaphore()
        {
            try
            {
                m_Semaphore = Semaphore.OpenExisting(semaphoreName);
                m_SilentTestMode = true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                m_SilentTestMode = false;
            }
            catch (UnauthorizedAccessException)
            {
                m_SilentTestMode = false;
            }
        }
        #endregion

        #region events & eventhandlers

        /// <summary>
        /// Flow: hide this window, show the progress form, and start ProcessReport on a thread-pool
        /// thread. The UI thread keeps pumping messages, so the progress form stays responsive.
        /// </summary>
        private void buttonCreate_Click(object sender, EventArgs e)
        {
            Hide();


            string heading = Properties.ReportResources.HeadingProgressFormCollect;
            string text = Properties.ReportResources.MsgProgressFormInfoTextCollect;
            Bitmap icon = Properties.ReportResources.Gears;
            // Kept in a field so the progress event handlers and ReportFinished can reach the same
            // progress form.
            m_ProgressForm = new ProgressForm(heading, text, icon);
            // Cancelling in the progress form goes to ProgressForm_ProgressCanceled, which cancels
            // the control and closes this form.
            m_ProgressForm.ProgressCanceled += this.ProgressForm_ProgressCanceled;
            m_ProgressForm.TopMost = true;
            m_ProgressForm.ShowOnParentScreen(this);

            //start asynchronous analysis to avoid form freezes
            ProcessReportingPhaseCallback processReportingPhaseDelegate = new ProcessReportingPhaseCallback(this.ProcessReport);
            // The delegate is passed as the async state so ProcessReportFinished can call
            // EndInvoke on the same instance to get the bool result.
            processReportingPhaseDelegate.BeginInvoke(new AsyncCallback(ProcessReportFinished), processReportingPhaseDelegate);

        }

        /// <summary>
        /// Runs on the worker thread. Handlers are attached only for this run so progress events
        /// reach the progress form, and any exception turns into a false result.
        /// </summary>
        private bool ProcessReport()
        {
            bool result = false;
            try
            {
                RegisterEventHandlers();
                m_ReportControl.MergeConfiguration();

                // If cancel was pressed while the configuration merged, collection is skipped and
                // the result stays false.
                if (!m_ReportCancelled)
                {
                    result = m_ReportControl.CollectData();
                }

                UnregisterEventHandlers();
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Completion callback on a thread-pool thread. EndInvoke gets ProcessReport's result, and
        /// this.BeginInvoke queues ReportFinished onto the form's UI thread. If EndInvoke or
        /// BeginInvoke throws, the error is only logged and ReportFinished does not run.
        /// </summary>
        private void ProcessReportFinished(IAsyncResult ar)
        {
            try
            {
                //the delegate on the ui thread for back to ui thread execution
                BackToMainthreadCallback reportFinished = new BackToMainthreadCallback(this.ReportFinished);

                // retrieve the delegate
                ProcessReportingPhaseCallback analyzingInSpecificPhaseDlgt = (ProcessReportingPhaseCallback)ar.AsyncState;
                this.BeginInvoke(reportFinished, new object[] {
                    analyzingInSpecificPhaseDlgt.EndInvoke(ar)
                });
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteError("Caught exception on end of asynchronous operation(ReportFinished)", ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It closes the progress form and sets the exit code: on success
        /// from the AdrForm result (Cancel gives Canceled, Abort gives ReportSendingError, anything
        /// else Ok), on failure ReportGeneratingError. It then shows an error box, applies the
        /// restart option and closes the form, which ends Application.Run.
        /// </summary>
        private void ReportFinished(bool success)
        {
            if (m_ProgressForm != null)
            {
                m_ProgressForm.Close();
                m_ProgressForm = null;
            }
            if (success)
            {
                using (AdrForm adrForm = new AdrForm(m_ReportControl))
                {
                    // Ok is set before the dialog, so any result other than Cancel or Abort keeps
                    // it.
                    Environment.ExitCode = (int)ReturnValue.Ok;
                    DialogResult dlgResult = adrForm.ShowOnParentScreen(this);
                    if (DialogResult.Cancel == dlgResult)
                    {
                        Environment.ExitCode = (int)ReturnValue.Canceled;
                    }
                    else if (DialogResult.Abort == dlgResult)
                    {
                        Environment.ExitCode = (int)ReturnValue.ReportSendingError;
                    }
                }
            }
            else
            {
                Environment.ExitCode = (int)ReturnValue.ReportGeneratingError;
            }
            if (!success)
            {
                // The message depends on why nothing was created: no plug-ins at all (null or
                // empty list) or a generic creation failure.
                if (m_ReportControl.PlugInInfos == null || m_ReportControl.PlugInInfos.Count == 0)
                {
                    string strMessage = Properties.ReportResources.MsgMbNoCollectPlugIns;
                    string strCaption = Properties.ReportResources.HeadingMbError;
                    MessageBox.Show(strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, ReportForm.GetMessageBoxOptions(this));
                }
                else
                {
                    string strMessage = Properties.ReportResources.MsgMbCannotCreate;
                    string strCaption = Properties.ReportResources.HeadingMbError;
                    MessageBox.Show(strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, ReportForm.GetMessageBoxOptions(this));
                }
            }
            // The restart is applied on success and on failure alike, whenever the checkbox is
            // ticked.
            CheckRestartApplication();
            Close();
        }

        /// <summary>
        /// Sets the flag first, so a worker that has not yet reached CollectData skips it; then
        /// restarts if requested, cancels the control and closes the form with exit code Canceled.
        /// </summary>
        private void ProgressForm_ProgressCanceled(object sender, System.ComponentModel.CancelEventArgs args)
        {
            m_ReportCancelled = true;
            CheckRestartApplication();
            m_ReportControl.Cancel();
            Environment.ExitCode = (int)ReturnValue.Canceled;
            Close();
        }

        /// <summary>
        /// Cancel before any report was started: marks the run cancelled, sets Canceled, drops
        /// TopMost, restarts if requested, cancels the control and closes.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            m_ReportCancelled = true;
            Environment.ExitCode = (int)ReturnValue.Canceled;
            this.TopMost = false;
            CheckRestartApplication();
            m_ReportControl.Cancel();
            Close();
        }

        /// <summary>
        /// Resets the counter and reinitialises the bar for the new phase. The update is queued
        /// with BeginInvoke on the progress form, so it runs on that form's thread whichever thread
        /// raises the event.
        /// </summary>
        private void ReportControl_ReportingPhaseStarted(object sender, ReportingPhaseStartedEventArgs e)
        {
            if (m_ProgressForm != null)
            {
                string strMessageTemplate = Properties.ReportResources.MsgPhaseStarted;
                m_CurrentProgressValue = 0;
                // The phase's display name is looked up in the resources under the enum member's
                // name; a missing resource yields null, which string.Format prints as empty text.
                string reportingPhaseName = Properties.ReportResources.ResourceManager.GetString(e.ReportingPhase.ToString());
                // Arguments are text, minimum 0, maximum twice the plug-in count, step 1 and value
                // 0; with 4 plug-ins the bar runs from 0 to 8.
                m_ProgressForm.BeginInvoke(new InitProgressCallback(m_ProgressForm.InitProgressBar), new object[] {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, strMessageTemplate, reportingPhaseName), 0, e.NumberOfPlugIns * 2, 1, m_CurrentProgressValue
                });
            }
        }

        private void ReportControl_ReportingPhaseFinished(object sender, ReportingPhaseFinishedEventArgs e)
        {
            if (m_ProgressForm != null)
            {
                string strMessageTemplate = Properties.ReportResources.MsgPhaseFinished;
                string reportingPhaseName = Properties.ReportResources.ResourceManager.GetString(e.ReportingPhase.ToString());
                // Finishing a phase jumps the bar to its maximum, however many plug-in events
                // actually arrived.
                m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), new object[] {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, strMessageTemplate, reportingPhaseName), m_ProgressForm.ProgressBar.Maximum
                });
            }
        }

        private void ReportControl_PlugInProcessing(object sender, PlugInProcessingEventArgs e)
        {
            if (m_ProgressForm != null)
            {
                // A plug-in without a description is shown with empty text instead of being
                // skipped, so the counter still advances.
                string strPlugInDisplayName = null;
                if (e.PlugInDescription != null)
                {
                    strPlugInDisplayName = e.PlugInDescription.DisplayName;
                }
                else
                {
                    strPlugInDisplayName = string.Empty;
                }
                // Post-increment sends the current value and then advances it, so the first
                // plug-in of a phase reports 0.
                m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), new object[] { strPlugInDisplayName, m_CurrentProgressValue++ });
            }
        }

        private void ReportControl_PlugInProcessed(object sender, PlugInProcessedEventArgs e)
        {
            if (m_ProgressForm != null)
            {
                string strPlugInDisplayName = null;
                if (e.PlugInDescription != null)
                {
                    strPlugInDisplayName = e.PlugInDescription.DisplayName;
                }
                else
                {
                    strPlugInDisplayName = string.Empty;
                }
                // Advances the same counter as PlugInProcessing, giving two steps per plug-in.
                m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), new object[] { strPlugInDisplayName, m_CurrentProgressValue++ });
            }
        }

        /// <summary>
        /// Must be paired with UnregisterEventHandlers; ProcessReport attaches these only for the
        /// length of one run.
        /// </summary>
        private void RegisterEventHandlers()
        {
            m_ReportControl.ReportingPhaseStarted += this.ReportControl_ReportingPhaseStarted;
            m_ReportControl.ReportingPhaseFinished += this.ReportControl_ReportingPhaseFinished;
            m_ReportControl.PlugInProcessing += this.ReportControl_PlugInProcessing;
            m_ReportControl.PlugInProcessed += this.ReportControl_PlugInProcessed;
        }

        private void UnregisterEventHandlers()
        {
            m_ReportControl.ReportingPhaseStarted -= this.ReportControl_ReportingPhaseStarted;
            m_ReportControl.ReportingPhaseFinished -= this.ReportControl_ReportingPhaseFinished;
            m_ReportControl.PlugInProcessing -= this.ReportControl_PlugInProcessing;
            m_ReportControl.PlugInProcessed -= this.ReportControl_PlugInProcessed;
        }
        #endregion

        #region delegates
        /// <summary>
        /// Signature of ProcessReport, invoked asynchronously through BeginInvoke and EndInvoke.
        /// </summary>
        private delegate bool ProcessReportingPhaseCallback();
        /// <summary>
        /// Signature of ReportFinished, used to marshal the worker's result back to the UI thread.
        /// </summary>
        private delegate void BackToMainthreadCallback(bool success);
        /// <summary>
        /// Delegate for thread safe call of InitProgressBar()
        /// </summary>
        public delegate void InitProgressCallback(string text, int minimum, int maximum, int step, int value);
        /// <summary>
        /// Delegate for thread safe call of UpdateProgress()
        /// </summary>
        public delegate void UpdateProgressCallback(string text, int progressBarValue);
        #endregion
        /// <summary>
        /// Starts the process at the configured location when the restart box is ticked; called
        /// from ReportFinished and from both cancel handlers.
        /// </summary>
        private void CheckRestartApplication()
        {
            if (checkBoxRestart.Checked)
            {
                Process.Start(m_ReportControl.GlobalConfiguration.ProcessLocation);
            }
        }
        /// <summary>
        /// Starts from the configured ProcessName, then loads the assembly at ProcessLocation and
        /// uses the first AssemblyProductAttribute's Product if it is non-empty. Any exception,
        /// such as a file that is not a .NET assembly, leaves ProcessName in place.
        /// </summary>
        private string GetProcessDisplayName()
        {
            string strName = m_ReportControl.GlobalConfiguration.ProcessName;
            try
            {
                Assembly assembly = Assembly.LoadFrom(m_ReportControl.GlobalConfiguration.ProcessLocation);
                object[] customAttributes = assembly.GetCustomAttributes(true);

                foreach (object customAttribute in customAttributes)
                {
                    AssemblyProductAttribute productAttribute = customAttribute as AssemblyProductAttribute;
                    if (productAttribute != null)
                    {
                        if (string.IsNullOrEmpty(productAttribute.Product))
                        {
                            break;
                        }
                        else
                        {
                            // Ampersands are doubled so labels and checkboxes show them literally
                            // instead of as mnemonics; "A&B" becomes "A&&B".
                            strName = productAttribute.Product.Replace("&", "&&");
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return strName;
        }

        #region ICustomUI Members

        /// <summary>
        /// Initialize the user interface (enabling functional part of the UI)
        /// </summary>
        /// <param name="control">The report control</param>
        /// <returns>true: successful initialization, false: initialization error</returns>
        public bool Initialize(IReportControl control)
        {
            // Throws for null instead of returning false, so Main handles it in its catch path.
            if (control == null)
            {
                throw new ArgumentNullException("control", "Value must not be null");
            }
            m_ReportControl = control;
            // Used in the restart text and in the header.
            string strProcessName = GetProcessDisplayName();
            // In case of an exception report activate the restart option
            if (  string.Compare(m_DefaultReason, m_ReportControl.ReportConfiguration.Reason.ToLower(CultureInfo.InvariantCulture)) != 0 )
            {
                checkBoxRestart.Hide();
            }
            else
            {
                string strMessageTemplate = Properties.ReportResources.MsgRestart;
                // The checkbox starts with the control's Restart setting, but the user can change
                // it before any restart decision is made.
                checkBoxRestart.Checked = m_ReportControl.Restart;
                checkBoxRestart.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, strMessageTemplate, strProcessName);
            }
            // The crashed product's name fills the {0} slot of the header and restart texts.
            labelHeader.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, Properties.ReportResources.MsgGeneralHeader, strProcessName);

            // Runs last, so the panel can resize a form whose header and checkbox are already set.
            HandleDeveloperExtensions();
            // Reached only when nothing above threw.
            return true;
        }

        /// <summary>
        /// Run the UI
        /// </summary>
        public void Run()
        {
            // Blocks until this form closes; ReportFinished or one of the cancel handlers closes
            // it.
            Application.Run(this);
        }
        /// <summary>
        /// Reads the three configuration variables, each falling back to its default when missing
        /// or empty. It shows the panel only if developer support is enabled, the report reason
        /// equals m_SupportedReason exactly, the process id is non-zero, and the shared memory
        /// yields non-empty text.
        /// </summary>
        private void HandleDeveloperExtensions()
        {
            string reason = null;
            string enabledVariable = null;
            int pId = 0;
            // Make sure to have valid configuration values
            m_SupportedReason = Environment.GetEnvironmentVariable(m_EnvironmentVariableSupportedReason);
            if (m_SupportedReason == null || m_SupportedReason.Length == 0)
            {
                m_SupportedReason = m_DefaultReason;
            }
            m_Browser = Environment.GetEnvironmentVariable(m_EnvironmentVariableSourceBrowser);
            if (m_Browser == null || m_Browser.Length == 0)
            {
                m_Browser = m_DefaultBrowser;
            }
            m_BrowserOpenCommand = Environment.GetEnvironmentVariable(m_EnvironmentVariableSourceBrowserOpenCommand);
            if (m_BrowserOpenCommand == null || m_BrowserOpenCommand.Length == 0)
            {
                m_BrowserOpenCommand = m_DefaultBrowserOpenCommand;
            }

            enabledVariable = Environment.GetEnvironmentVariable(m_EnvironmentVariableDeveloperSupport);
            // if the feature is enabled evaluate the memory stream and add the console window
            if (  enabledVariable != null 
               && string.Compare(enabledVariable, "TRUE", true, CultureInfo.InvariantCulture) == 0 
               )
            {
                // Read config file and check if (this is the right analysing process + we are in exception reporting mode)
                if (m_ReportControl != null)
                {
                    // Reason and process id are read only when their configuration objects exist;
                    // otherwise they stay null and 0 and the condition below fails.
                    if (m_ReportControl.ReportConfiguration != null)
                    {
                        reason = m_ReportControl.ReportConfiguration.Reason;
                    }
                    if (m_ReportControl.GlobalConfiguration != null)
                    {
                        pId = m_ReportControl.GlobalConfiguration.ProcessId;
                    }
                }
                // Compared with case: an empty variable gives the "crash" default, so a reason of
                // "Crash" does not match.
                if (  string.Compare(m_SupportedReason, reason) == 0
                   && pId != 0
                   )
                {
                    //Read current memory stream in application folder if there is one - if so show it
                    string exceptionInformation = null;
                    // Reading the stack also sets m_SourceLink and m_SourceLinkText, which the
                    // link check below relies on.
                    exceptionInformation = ReadExceptionStream(pId);
                    // if we have text show it
                    if (  exceptionInformation != null 
                       && exceptionInformation.Length > 0
                       )
                    {
                        textBox1.Text = exceptionInformation;

                        // The link is shown only when both the browser argument string and the
                        // display text were produced.
                        if (  m_SourceLink != null
                           && m_SourceLink.Length > 0
                           && m_SourceLinkText != null
                           && m_SourceLinkText.Length > 0 
                           )
                        {
                            linkLabel1.Text = m_SourceLinkText;
                            linkLabel1.Visible = true;
                            linkLabel1.Enabled = true;
                        }

                        // Reverses the constructor's height reduction before making the panel
                        // visible.
                        this.Height = this.Height + panel1.Height;
                        panel1.Visible = true;
                        panel1.Enabled = true;
                    }
                }
            }
        }
         /// <summary>
         /// Returns the rendered exception text; an empty string when the stream could not be
         /// opened or holds no Exception element; null when any exception occurs, because each
         /// catch closes and nulls the writer and the finally then skips the ToString.
         /// </summary>
         [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Excessive complexity ok for this private method, but no user of this source code should feel urged to continue using it")]
        private string ReadExceptionStream(int pid)
        {
            string result = null;
            StringWriter resultWriter = null;
            // For example, process id 1234 selects the base name with 1234 appended, matching the
            // name built from the same constant.
            string sharedMemoryName = m_SharedMemoryDefaultName + pid.ToString(CultureInfo.InvariantCulture);
            SharedMemoryStream sharedMemoryStream = null;
            // Are the right shared memory streams to evaluate
            try
            {
                resultWriter = new StringWriter(CultureInfo.InvariantCulture);
                sharedMemoryStream = SharedMemoryStream.Open(sharedMemoryName);
  
                StreamReader reader = null;
                try
                {
                    try
                    {
                        if (sharedMemoryStream != null)
                        {
                            // Memorystream exists
                            sharedMemoryStream.Seek(0, SeekOrigin.Begin);
                            reader = new StreamReader(sharedMemoryStream);
                            System.Xml.XmlDocument xmlDocument = new XmlDocument();
                            // With no resolver, Load does not fetch external DTDs or entities
                            // referenced by the XML.
                            xmlDocument.XmlResolver = null;
                            xmlDocument.Load(reader);
                            // Only the first Exception element is rendered; when there is none the
                            // writer stays empty.
                            XmlNode rootElementNode = xmlDocument.SelectSingleNode(m_GetRootElementException);
                            if (rootElementNode != null)
                            {
                                // Level 0 means no indentation for the outermost exception.
                                ReadException(resultWriter, rootElementNode, 0);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        if (resultWriter != null)
                        {
                            resultWriter.Close();
                            resultWriter = null;
                        }
                        result = null;
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                            reader = null;
                        }
                    }
                }
                catch (Exception)
                {
                    if (resultWriter != null)
                    {
                        resultWriter.Close();
                        resultWriter = null;
                    }
                    result = null;
                }
            }
            catch (Exception)
            {
                if (resultWriter != null)
                {
                    resultWriter.Close();
                    resultWriter = null;
                }
                result = null;
            }
            finally
            {
                // The shared memory stream is closed on every path, including the failure paths.
                if (sharedMemoryStream != null)
                {
                    sharedMemoryStream.Close();
                    sharedMemoryStream = null;
                }
                if (resultWriter != null)
                {
                    // The text is taken only when the writer survived, which means no exception
                    // occurred.
                    result = resultWriter.ToString();
                    resultWriter.Close();
                    resultWriter = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Recursive renderer. For each child of the given element it writes the indentation, the
        /// element name, ": " and the inner text on separate lines. It recurses one level deeper
        /// into non-empty InnerException elements and hands Stack elements to ReadStackTrace. With
        /// level 0 and a child Message holding "x", it writes an empty line, "Message", ": " and
        /// "x".
        /// </summary>
        private void ReadException(StringWriter writer, XmlNode parentInput, int level)
        {
            if (parentInput != null)
            {
                string currentTextLeading = string.Empty;
                if (level > 0)
                {
                    // The indentation is one space per nesting level.
                    currentTextLeading = new String(' ', level);
                }
                foreach (XmlNode node in parentInput.ChildNodes)
                {
                    if (m_InnerException == node.Name)
                    {
                        // An InnerException element without children is skipped entirely.
                        if (node.HasChildNodes)
                        {
                            writer.WriteLine(currentTextLeading);
                            writer.WriteLine(node.Name);
                            ReadException(writer, node, level + 1);
                        }
                    }
                    else if (m_Stack == node.Name)
                    {
                        // The Stack name is written without indentation, and its frames are
                        // rendered one level deeper.
                        writer.WriteLine(node.Name);
                        ReadStackTrace(writer, node, level + 1);
                    }
                    else
                    {
                        writer.WriteLine(currentTextLeading);
                        writer.WriteLine(node.Name);
                        writer.WriteLine(": ");
                        writer.WriteLine(node.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Each child element is treated as a frame, and every field of each frame is written as
        /// indentation, name, ": " and text. Only at level 1, which is a Stack directly under the
        /// outermost Exception, is the first frame used to build the source link; stacks of inner
        /// exceptions arrive with level 2 or higher.
        /// </summary>
        private void ReadStackTrace(StringWriter writer, XmlNode parentInput, int level)
        {
            if (parentInput != null)
            {
                string currentTextLeading = string.Empty;
                if (level > 0)
                {
                    currentTextLeading = new String(' ', level);
                }
                foreach (XmlNode frameNode in parentInput.ChildNodes)
                {
                    foreach (XmlNode node in frameNode.ChildNodes)
                    {
                        writer.WriteLine(currentTextLeading);
                        writer.WriteLine(node.Name);
                        writer.WriteLine(": ");
                        writer.WriteLine(node.InnerText);
                    }
                }
                // Trace: the top Exception is read at level 0, so its Stack arrives here with
                // level 1. An InnerException is read at level 1, so its Stack arrives with level 2
                // and does not replace the link.
                if (1 == level) // 1 is the frame level in each level 0 is the StackFrame capture
                {
                    string fileName = parentInput.FirstChild.SelectSingleNode("FileName").InnerText;
                    string lineNumber = parentInput.FirstChild.SelectSingleNode("LineNumber").InnerText;
                    if (fileName != null && fileName.Length > 0)
                    {
                        m_SourceLinkText = fileName;
                        if (lineNumber != null && lineNumber.Length > 0)
                        {
                            m_SourceLinkText = m_SourceLinkText + " (" + lineNumber + ")";
                            m_SourceLink = null;
                            if (m_BrowserOpenCommand != null && m_BrowserOpenCommand.Length > 0)
                            {
                                try
                                {
                                    m_SourceLink = string.Format(CultureInfo.InvariantCulture,
                                                                 m_BrowserOpenCommand,
                                                                 fileName,
                                                                 lineNumber
                                                                 );
                                }
                                catch
                                {
                                    m_SourceLink = null;
                                }
                            }
                        }
                        else
                        {
                            // Without a line number the argument is just the quoted file name, so
                            // a path with spaces is passed as one argument.
                            m_SourceLink = "\"" + fileName + "\"";
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts m_Browser with m_SourceLink as its argument string and shows a message box when
        /// either is missing or the start fails. m_Browser is empty only if
        /// HandleDeveloperExtensions has not run, since it always applies a default.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // In case an editor was defined use it.
            if (m_Browser != null && m_Browser.Length > 0)
            {
                if (m_SourceLink != null && m_SourceLink.Length > 0)
                {
                    try
                    {
                        ProcessStartInfo browseStartInfo = new ProcessStartInfo(m_Browser, m_SourceLink);
                        Process.Start(browseStartInfo);
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message,
                                        "Cannot launch browser tool!",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error,
                                        MessageBoxDefaultButton.Button1,
                                        ReportForm.GetMessageBoxOptions(this));
                    }
                }
                else
                {
                    MessageBox.Show("No source location for browsing available!",
                                    "Error",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1,
                                    ReportForm.GetMessageBoxOptions(this));
                    // Returns early; nothing else is done after the message.
                    return;
                }
            }
            else
            {
                MessageBox.Show("No tool defined for showing the source code location!",
                                "Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1,
                                ReportForm.GetMessageBoxOptions(this));
            }

        }
        /// <summary>
        /// Starting from the given control, it walks up the parent chain while the value is
        /// Inherit. A resolved Yes gives RightAlign with RtlReading so message boxes match a
        /// right-to-left layout. Anything else, including a sender that is not a Control, gives no
        /// options.
        /// </summary>
        private static MessageBoxOptions GetMessageBoxOptions(object sender)
        {
            // Assume normal icons/layout for the messages
            MessageBoxOptions result = (MessageBoxOptions)0;
            Control senderWin = sender as Control;
            if (senderWin != null)
            {
                RightToLeft rtl = senderWin.RightToLeft;
                while (rtl == RightToLeft.Inherit && senderWin != null)
                {
                    senderWin = senderWin.Parent;
                    rtl = senderWin.RightToLeft;
                }
                if (rtl == RightToLeft.Yes)
                {
                    result = (MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                }
            }
            return result;
        }
        #endregion
    }
}
