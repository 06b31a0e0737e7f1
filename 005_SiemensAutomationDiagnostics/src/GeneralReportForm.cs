/*
 * Runs the report-collection dialog as the application's main window. Initialize must be called
 * with an IReportControl before Run, and it also places the form on the screen named by a /scr:
 * command-line item. Clicking create hides the form, shows a ProgressForm and runs
 * MergeConfiguration and CollectData on a thread-pool thread. While that work runs, the report
 * control's phase and plug-in events become BeginInvoke calls that update the progress form on its
 * own thread. When the work ends, the result is posted back to this form's thread, where
 * ReportFinished shows the acceptance dialog or an error box, sets Environment.ExitCode and closes
 * the form.
 */
using System;

using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;

using Siemens.Automation.Diagnostics.Properties;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Summary description for GeneralReportForm.
    /// </summary>
    public class GeneralReportForm : System.Windows.Forms.Form, ICustomUI
    {
        #region Fields...

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button createReport;
        private System.Windows.Forms.Button cancel;

        /// <summary>
        /// Set by Initialize and used by every reporting step and event handler, so Initialize has
        /// to run before the create button is clicked.
        /// </summary>
        private IReportControl m_ReportControl;
        private ProgressForm m_ProgressForm;
        /// <summary>
        /// Set on the UI thread by the progress form's cancel handler and read by ProcessReport on
        /// the worker thread and later by ReportFinished; once it is true, no result dialog is
        /// shown.
        /// </summary>
        private bool m_ReportCancelled;
        /// <summary>
        /// Position on the progress bar within the current phase: reset to 0 when a phase starts
        /// and raised by one in each plug-in processing and processed handler.
        /// </summary>
        private int m_CurrentProgressValue;
        /// <summary>
        /// Signature used to call ReportFinished on this form's thread through Control.BeginInvoke.
        /// </summary>
        private delegate void BackToMainthreadCallback(bool success);
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Construction and Destruction...

        public GeneralReportForm()
        {
            InitializeComponent();

            // The label's resource text is used as a composite format string, with the report
            // title as its first argument.
            label1.Text = string.Format(CultureInfo.InvariantCulture, label1.Text, Properties.ReportResources.NT_HeadingADTitle);
            this.Text = Properties.ReportResources.NT_HeadingADTitle;
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralReportForm));
            this.createReport = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // createReport
            // 
            resources.ApplyResources(this.createReport, "createReport");
            this.createReport.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.createReport.Name = "createReport";
            this.createReport.Click += new System.EventHandler(this.CreateReport_Click);
            // 
            // cancel
            // 
            resources.ApplyResources(this.cancel, "cancel");
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Name = "cancel";
            this.cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // GeneralReportForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label1);
            this.Controls.Add(this.createReport);
            this.Controls.Add(this.cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GeneralReportForm";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion

        #region Public methods...
        /// <summary>
        /// Stores the report control and positions the window; it throws on null and otherwise
        /// always returns true.
        /// </summary>
        public bool Initialize(IReportControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control", "Value must not be null");
            }

            m_ReportControl = control;
            InitScreen();
            return true;
        }
        /// <summary>
        /// If parameter /scr:n is set on command line: Start on desired screen
        /// </summary>
        void InitScreen()
        {
            string scrId = m_ReportControl.ReportConfiguration.GetCommandLineItem("/scr:");
            int requestedScreen = 0;
            // If the /scr: value does not parse as an integer, TryParse leaves requestedScreen at
            // 0, so the first entry of Screen.AllScreens is used.
            int.TryParse(scrId, out requestedScreen);

            //check if screen exists in current configuration
            if (requestedScreen < Screen.AllScreens.Length)
            {
                StartPosition = FormStartPosition.Manual;
                Screen currentScreen = Screen.AllScreens[requestedScreen];
                // Centers the form in the chosen working area; for a working area from x 1920 to
                // 3840 and a form 400 wide, x = 2880 - 200 = 2680, and y is found the same way.
                Location = new Point((currentScreen.WorkingArea.Right + currentScreen.WorkingArea.Left) / 2 - Width / 2, (currentScreen.WorkingArea.Top + currentScreen.WorkingArea.Bottom) / 2 - Height / 2);
            }
        }

        /// <summary>
        /// Calls application thread. Returns if program ends (async processing!).
        /// </summary>
        public void Run()
        {
            // Application.Run blocks until this form closes, so closing it ends the message loop.
            Application.Run(this);
        }
        #endregion

        #region Private methodes...

        private void CreateReport_Click(object sender, EventArgs e)
        {
            // The form is hidden rather than closed, because closing it would end Application.Run;
            // it stays the owner of the dialogs that follow.
            Hide();
            string title = ReportResources.HeadingProgressFormCollect;
            string infoText = ReportResources.MsgProgressFormInfoTextCollect;
            Bitmap bitmap = ReportResources.Gears;
            m_ProgressForm = new ProgressForm(title, infoText, bitmap);
            m_ProgressForm.ProgressCanceled += new EventHandler<CancelEventArgs>(ProgressForm_ProgressCanceled);
            //ensure progress dialog is always over collect dialog (for gear animation):
            m_ProgressForm.TopMost = true;
            // Shows the progress form non-modally, so this thread keeps pumping messages while the
            // work runs.
            m_ProgressForm.ShowOnParentScreen(this);
            //Process reporting phase
            ProcessReportingPhaseCallback processReportingPhase = new ProcessReportingPhaseCallback(ProcessReport);
            // Runs ProcessReport on a thread-pool thread and passes the delegate itself as
            // AsyncState, so ProcessReportFinished can call EndInvoke on it.
            processReportingPhase.BeginInvoke(new AsyncCallback(ProcessReportFinished), processReportingPhase);
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            if (m_ReportControl != null)
            {
                // Cancel can be clicked before any report control has been set, hence the check;
                // exit code 1 marks a cancel by the user.
                m_ReportControl.Cancel();
            }
            Environment.ExitCode = 1;
            Close();
        }
        #region Reporting implementation...
        /// <summary>
        /// Runs on the worker thread. The event handlers stay attached only while merging and
        /// collecting, and any exception from these calls turns the result into false.
        /// </summary>
        private bool ProcessReport()
        {
            bool success = false;
            try
            {
                RegisterEventHandlers();
                //Merge configuration first (since it is not considered as a plugin type):
                m_ReportControl.MergeConfiguration();
                // Skips collection if the user cancelled while the configuration was being merged.
                if (!m_ReportCancelled)
                {
                    success = m_ReportControl.CollectData();
                }
                UnregisterEventHandlers();
            }
            catch
            {
                success = false;
            }
            return success;
        }
        #region private delegates
        public delegate void InitProgressCallback(string text, int minimum, int maximum, int step, int value);
        private delegate bool ProcessReportingPhaseCallback();
        public delegate void UpdateProgressCallback(string text, int progressBarValue);
        #endregion
        #region Asynchronous operation...
        /// <summary>
        /// Completion callback on the worker thread. EndInvoke yields ProcessReport's result, which
        /// is posted to the UI thread because ReportFinished works with forms; a failure here is
        /// only written to the event log.
        /// </summary>
        private void ProcessReportFinished(IAsyncResult ar)
        {
            try
            {
                ProcessReportingPhaseCallback processReportingPhase = (ProcessReportingPhaseCallback)ar.AsyncState;
                bool success = processReportingPhase.EndInvoke(ar);
                // back to thread from which InvokeRequired returns false
                BackToMainthreadCallback backtomain = new BackToMainthreadCallback(ReportFinished);
                this.BeginInvoke(backtomain, new object[] { success });
            }
            catch (Exception e)
            {
                EventLogHelper.WriteError("Caught exception on the end of asynchronous operation(ReportFinished)", e);
            }
        }



        /// <summary>
        /// Runs on the UI thread. Unless the user cancelled, it sets the exit code from the
        /// outcome: 0 when the acceptance dialog is confirmed, 1 on Cancel, -4 on Abort, and -5
        /// when collection failed.
        /// </summary>
        private void ReportFinished(bool success)
        {
            if (m_ProgressForm != null)
            {
                m_ProgressForm.Close();
                m_ProgressForm = null;
            }

            if (!m_ReportCancelled)
            {
                if (success)
                {
                    using (AdrForm acceptionControl = new AdrForm(m_ReportControl))
                    {
                        //set exit code of report as success
                        Environment.ExitCode = 0;
                        DialogResult result = acceptionControl.ShowOnParentScreen(this);
                        if (DialogResult.Cancel == result)
                        {
                            //set exit code of report as cancel
                            Environment.ExitCode = 1;
                        }
                        else if (DialogResult.Abort == result)
                        {
                            //set exit code, that Report start ReadErrorLog
                            Environment.ExitCode = -4;
                        }
                    }
                }
                else
                {
                    // set exit code, that something goes wrong while CollectData
                    Environment.ExitCode = -5;
                    // When no plug-in information exists at all, a different message is shown than
                    // when existing plug-ins failed.
                    if (m_ReportControl.PlugInInfos == null || m_ReportControl.PlugInInfos.Count == 0)
                    {
                        string message = ReportResources.MsgMbNoCollectPlugIns;
                        string caption = ReportResources.HeadingMbError;
                        MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, GetMessageBoxOptions(this));
                    }
                    else
                    {
                        string message = ReportResources.MsgMbCannotCreate;
                        string caption = ReportResources.HeadingMbError;
                        MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, GetMessageBoxOptions(this));
                    }
                }
            }

            
            // Closing the main form ends Application.Run in every case, including after a cancel.
            Close();
        }

        #endregion

        #region Event handler...
        /// <summary>
        /// Raised by the progress form's cancel button. The flag stops ReportFinished from showing
        /// results, and Close ends the message loop without waiting for the worker thread.
        /// </summary>
        private void ProgressForm_ProgressCanceled(object sender, CancelEventArgs args)
        {
            m_ReportCancelled = true;
            m_ReportControl.Cancel();
            // set exit code to invoked by user, hinting that creating ADR was canceled
            Environment.ExitCode = 1;
            Close();
        }
        #endregion

        /// <summary>
        /// Climbs the parent chain while RightToLeft is Inherit to find the setting that takes
        /// effect; Yes yields right-aligned right-to-left message boxes, and anything else gives
        /// the default options (0).
        /// </summary>
        private static MessageBoxOptions GetMessageBoxOptions(object sender)
        {
            MessageBoxOptions options = 0; // default/0

            Control control = sender as Control;
            if (control != null)
            {
                RightToLeft rtl = control.RightToLeft;
                while (rtl == RightToLeft.Inherit && control != null)
                {
                    control = control.Parent;
                    rtl = control.RightToLeft;
                }

                if (rtl == RightToLeft.Yes)
                {
                    options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                }
            }
            return options;
        }
        #region Report control event handlers...

        private void ReportControl_ReportingPhaseStarted(object sender, ReportingPhaseStartedEventArgs e)
        {
            if (m_ProgressForm != null)
            {
                string format = ReportResources.MsgPhaseStarted;
                m_CurrentProgressValue = 0;
                // The name of the phase's enum value serves as a resource key for its localized
                // display text.
                string reportingPhase = ReportResources.ResourceManager.GetString(e.ReportingPhase.ToString());
                // The range is 0 to twice the plug-in count because the processing and the
                // processed handlers each add one per plug-in; with 3 plug-ins the range is 0 to
                // 6.
                m_ProgressForm.BeginInvoke(new InitProgressCallback(m_ProgressForm.InitProgressBar), string.Format(CultureInfo.InvariantCulture, format, reportingPhase), 0, e.NumberOfPlugIns * 2, 1, m_CurrentProgressValue);
            }
        }

        private void ReportControl_ReportingPhaseFinished(object sender, ReportingPhaseFinishedEventArgs e)
        {
            if (m_ProgressForm != null)
            {
                string format = ReportResources.MsgPhaseFinished;
                string reportingPhase = ReportResources.ResourceManager.GetString(e.ReportingPhase.ToString());
                // At the end of a phase the bar is filled by passing its Maximum as the value.
                m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), string.Format(CultureInfo.InvariantCulture, format, reportingPhase), m_ProgressForm.ProgressBar.Maximum);
            }
        }

        private void ReportControl_PlugInProcessing(object sender, PlugInProcessingEventArgs e)
        {
            if (m_ProgressForm != null)
            {
                string text = null;

                if (e.PlugInDescription != null)
                {
                    text = e.PlugInDescription.DisplayName;
                }
                else
                {
                    text = string.Empty;
                }

                // The post-increment sends the current value and then advances it, so the first
                // plug-in's processing shows 0 and the next event shows 1.
                m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), text, m_CurrentProgressValue++);
            }
        }

        private void ReportControl_PlugInProcessed(object sender, PlugInProcessedEventArgs e)
        {
            if (m_ProgressForm != null)
            {
                string text = null;

                if (e.PlugInDescription != null)
                {
                    text = e.PlugInDescription.DisplayName;
                }
                else
                {
                    text = string.Empty;
                }

                m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), text, m_CurrentProgressValue++);
            }
        }
        #endregion
        #region event handler
        /// <summary>
        /// Attached in ProcessReport before MergeConfiguration and removed once collection ends, so
        /// progress events reach the progress form only during that work.
        /// </summary>
        private void RegisterEventHandlers()
        {
            m_ReportControl.ReportingPhaseStarted += new EventHandler<ReportingPhaseStartedEventArgs>(ReportControl_ReportingPhaseStarted);
            m_ReportControl.ReportingPhaseFinished += new EventHandler<ReportingPhaseFinishedEventArgs>(ReportControl_ReportingPhaseFinished);
            m_ReportControl.PlugInProcessing += new EventHandler<PlugInProcessingEventArgs>(ReportControl_PlugInProcessing);
            m_ReportControl.PlugInProcessed += new EventHandler<PlugInProcessedEventArgs>(ReportControl_PlugInProcessed);
        }

        private void UnregisterEventHandlers()
        {
            m_ReportControl.ReportingPhaseStarted -= new EventHandler<ReportingPhaseStartedEventArgs>(ReportControl_ReportingPhaseStarted);
            m_ReportControl.ReportingPhaseFinished -= new EventHandler<ReportingPhaseFinishedEventArgs>(ReportControl_ReportingPhaseFinished);
            m_ReportControl.PlugInProcessing -= new EventHandler<PlugInProcessingEventArgs>(ReportControl_PlugInProcessing);
            m_ReportControl.PlugInProcessed -= new EventHandler<PlugInProcessedEventArgs>(ReportControl_PlugInProcessed);
        }
        #endregion
        #endregion
        #endregion

    }
}
