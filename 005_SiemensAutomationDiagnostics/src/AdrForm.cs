/*
 * Presents a diagnostic report as a dialog that starts collapsed, with a Details panel that opens
 * on request. In that panel the user can include or exclude plug-ins and attachments in a checkbox
 * tree, add files, enter a comment, view the HTML report, or save it as a folder or a zip. The
 * send button runs the report pipeline of the IReportControl on a thread-pool thread through
 * delegate BeginInvoke, and the finish callbacks marshal back to the UI thread to set DialogResult
 * and close. While the pipeline runs, the form subscribes to the control's phase and plug-in
 * events to drive an optional progress form. The worker thread reads and writes the flags
 * m_ReportCancelled and m_SendingOK.
 */
using Siemens.Automation.Diagnostics.Properties;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Siemens.Automation.Diagnostics
{
	public class AdrForm : Form
	{
		private delegate void BackToMainthreadCallback();

		private delegate void ProcessReportingPhaseCallback();

		/// <summary>
		/// Matches the signature of ProgressForm.InitProgressBar, so phase-start updates can be
		/// posted to the progress form's thread.
		/// </summary>
		public delegate void InitProgressCallback(string text, int minimum, int maximum, int step, int value);

		/// <summary>
		/// Matches ProgressForm.UpdateProgressCallback; used for per-plug-in and phase-finished
		/// updates posted from the worker thread.
		/// </summary>
		public delegate void UpdateProgressCallback(string text, int progressBarValue);

		private const string m_SaveReportPraefix = "Report_";

		private const string m_KiloByte = " KB";

		/// <summary>
		/// Tracks whether the details panel is shown, so the height change in buttonDetails_Click
		/// is applied and reverted in pairs.
		/// </summary>
		private bool m_Expanded;

		/// <summary>
		/// Set on the first Details click so the tree, size label and header fields are built only
		/// once.
		/// </summary>
		private bool m_Initialized;

		private IReportControl m_ReportControl;

		private ProgressForm m_ProgressForm;

		/// <summary>
		/// Set on the UI thread by cancel actions and checked by the worker between pipeline steps,
		/// so a step already running still completes.
		/// </summary>
		private bool m_ReportCancelled;

		private TreeNode m_LastTooltipNode;

		/// <summary>
		/// Per-plug-in outcome lists for the Send phase, filled by ReportControl_PlugInProcessed
		/// and cleared in SendingFinished.
		/// </summary>
		private ArrayList m_SendSuccessfull = new ArrayList(7);

		private ArrayList m_SendWarnings = new ArrayList(7);

		private ArrayList m_SendErrors = new ArrayList(7);

		/// <summary>
		/// Running progress position for the current phase; reset to 0 at each phase start and
		/// advanced once per plug-in event.
		/// </summary>
		private int m_CurrentProgressValue;

		private bool m_SendingOK;

		private bool m_CanSend;

		/// <summary>
		/// When true, ProcessReport asks the report control whether sending is allowed before it
		/// sends.
		/// </summary>
		private bool m_CheckCanSend = true;

		/// <summary>
		/// Starts true and turns false for the rest of the form's life after a zip fails, which
		/// forces later saves to the folder layout.
		/// </summary>
		private bool m_CanZip = true;

		/// <summary>
		/// Last directories chosen in the add-file and save dialogs, reused as their initial
		/// directories on the next open.
		/// </summary>
		private string m_OpenFileDialogDirectory;

		private string m_SaveFileDialogDirectory;

		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.Button buttonCancel;

		private System.Windows.Forms.Button buttonDetails;

		private System.Windows.Forms.Button buttonSend;

		private System.Windows.Forms.TreeView treeViewReport;

		private System.Windows.Forms.Panel panelDetails;

		private System.Windows.Forms.TabPage tabPageDetails;

		private System.Windows.Forms.TextBox textBoxProductName;

		private System.Windows.Forms.TextBox textBoxFolderPath;

		private System.Windows.Forms.TextBox textBoxReportID;

		private System.Windows.Forms.TextBox textBoxComment;

		private System.Windows.Forms.Label labelComment;

		private System.Windows.Forms.Label labelProductName;

		private System.Windows.Forms.Label labelFolderPath;

		private System.Windows.Forms.GroupBox groupBoxHeader;

		private System.Windows.Forms.TextBox textBoxProductVersion;

		private System.Windows.Forms.Label labelProductVersion;

		private System.Windows.Forms.TextBox textBoxApplication;

		private System.Windows.Forms.Label labelApplication;

		private System.Windows.Forms.Label labelSize;

		private System.Windows.Forms.Label labelCurrentSize;

		private System.Windows.Forms.OpenFileDialog openFileDialogAddFile;

		private System.Windows.Forms.Button buttonAddFile;

		private System.Windows.Forms.GroupBox groupBox1;

		private System.Windows.Forms.TabControl tabControl;

		private System.Windows.Forms.Button buttonViewReport;

		private System.Windows.Forms.LinkLabel linkLabelPolicy;

		private System.Windows.Forms.ToolTip toolTipTreeView;

		private System.Windows.Forms.TabPage tabPageCommon;

		private System.Windows.Forms.Label labelReportID;

		private System.Windows.Forms.Button buttonClose;

		private System.Windows.Forms.SaveFileDialog saveFileDialog;

		private System.Windows.Forms.Button buttonSaveAs;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Throws ArgumentNullException for a null control. After the designer setup, it puts the
		/// title into label1's format string and hides buttonClose. It then moves SaveAs, Cancel
		/// and Details one slot each into their neighbour's designed position, and shrinks the form
		/// by the hidden button's width and by the panel height plus 12, so the dialog opens
		/// collapsed.
		/// </summary>
		public AdrForm(IReportControl reportControl)
		{
			if (null == reportControl)
			{
				throw new ArgumentNullException("reportControl", "Parameter must not be null");
			}
			m_ReportControl = reportControl;
			InitializeComponent();
			label1.Text = string.Format(CultureInfo.InvariantCulture, label1.Text, new object[1]
			{
				ReportResources.NT_HeadingADTitle
			});
			// Reads the designed button locations from the form's resources so the buttons can be
			// shifted into them.
			System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(typeof(AdrForm));
			// buttonSend gets the close caption and accessible name but keeps its send handler,
			// while the real buttonClose is disabled and hidden.
			buttonSend.Text = ReportResources.HeadingButtonCloseText;
			buttonSend.AccessibleName = "buttonClose";
			buttonClose.Enabled = false;
			buttonClose.Visible = false;
			buttonSaveAs.Location = (Point)resourceManager.GetObject("buttonClose.Location");
			buttonCancel.Location = (Point)resourceManager.GetObject("buttonSaveAs.Location");
			buttonDetails.Location = (Point)resourceManager.GetObject("buttonCancel.Location");
			base.Width -= buttonClose.Width;
			// The same panel height plus 12 is added back and removed again in
			// buttonDetails_Click; changing one side alone would drift the form height.
			base.Height -= panelDetails.Height + 12;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(AdrForm));
			label1 = new System.Windows.Forms.Label();
			buttonCancel = new System.Windows.Forms.Button();
			buttonDetails = new System.Windows.Forms.Button();
			buttonSend = new System.Windows.Forms.Button();
			treeViewReport = new System.Windows.Forms.TreeView();
			panelDetails = new System.Windows.Forms.Panel();
			tabControl = new System.Windows.Forms.TabControl();
			tabPageDetails = new System.Windows.Forms.TabPage();
			buttonAddFile = new System.Windows.Forms.Button();
			tabPageCommon = new System.Windows.Forms.TabPage();
			groupBoxHeader = new System.Windows.Forms.GroupBox();
			textBoxProductVersion = new System.Windows.Forms.TextBox();
			labelProductVersion = new System.Windows.Forms.Label();
			textBoxApplication = new System.Windows.Forms.TextBox();
			labelApplication = new System.Windows.Forms.Label();
			textBoxFolderPath = new System.Windows.Forms.TextBox();
			labelReportID = new System.Windows.Forms.Label();
			textBoxProductName = new System.Windows.Forms.TextBox();
			textBoxReportID = new System.Windows.Forms.TextBox();
			textBoxComment = new System.Windows.Forms.TextBox();
			labelComment = new System.Windows.Forms.Label();
			labelFolderPath = new System.Windows.Forms.Label();
			labelProductName = new System.Windows.Forms.Label();
			buttonViewReport = new System.Windows.Forms.Button();
			labelSize = new System.Windows.Forms.Label();
			labelCurrentSize = new System.Windows.Forms.Label();
			openFileDialogAddFile = new System.Windows.Forms.OpenFileDialog();
			groupBox1 = new System.Windows.Forms.GroupBox();
			linkLabelPolicy = new System.Windows.Forms.LinkLabel();
			toolTipTreeView = new System.Windows.Forms.ToolTip(components);
			buttonClose = new System.Windows.Forms.Button();
			buttonSaveAs = new System.Windows.Forms.Button();
			saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			panelDetails.SuspendLayout();
			tabControl.SuspendLayout();
			tabPageDetails.SuspendLayout();
			tabPageCommon.SuspendLayout();
			groupBoxHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			componentResourceManager.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// buttonCancel
			// 
			componentResourceManager.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
			// 
			// buttonDetails
			// 
			componentResourceManager.ApplyResources(buttonDetails, "buttonDetails");
			buttonDetails.Name = "buttonDetails";
			buttonDetails.Click += new System.EventHandler(buttonDetails_Click);
			// 
			// buttonSend
			// 
			componentResourceManager.ApplyResources(buttonSend, "buttonSend");
			buttonSend.Name = "buttonSend";
			buttonSend.Click += new System.EventHandler(buttonSend_Click);
			// 
			// treeViewReport
			// 
			componentResourceManager.ApplyResources(treeViewReport, "treeViewReport");
			treeViewReport.CheckBoxes = true;
			treeViewReport.ItemHeight = 16;
			treeViewReport.Name = "treeViewReport";
			treeViewReport.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(treeViewReport_AfterCheck);
			treeViewReport.MouseMove += new System.Windows.Forms.MouseEventHandler(treeViewReport_MouseMove);
			// 
			// panelDetails
			// 
			componentResourceManager.ApplyResources(panelDetails, "panelDetails");
			panelDetails.Controls.Add(tabControl);
			panelDetails.Controls.Add(buttonViewReport);
			panelDetails.Controls.Add(labelSize);
			panelDetails.Controls.Add(labelCurrentSize);
			panelDetails.Name = "panelDetails";
			// 
			// tabControl
			// 
			componentResourceManager.ApplyResources(tabControl, "tabControl");
			tabControl.Controls.Add(tabPageDetails);
			tabControl.Controls.Add(tabPageCommon);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			// 
			// tabPageDetails
			// 
			componentResourceManager.ApplyResources(tabPageDetails, "tabPageDetails");
			tabPageDetails.Controls.Add(buttonAddFile);
			tabPageDetails.Controls.Add(treeViewReport);
			tabPageDetails.Name = "tabPageDetails";
			// 
			// buttonAddFile
			// 
			componentResourceManager.ApplyResources(buttonAddFile, "buttonAddFile");
			buttonAddFile.Name = "buttonAddFile";
			buttonAddFile.Click += new System.EventHandler(buttonAddFile_Click);
			// 
			// tabPageCommon
			// 
			componentResourceManager.ApplyResources(tabPageCommon, "tabPageCommon");
			tabPageCommon.Controls.Add(groupBoxHeader);
			tabPageCommon.Name = "tabPageCommon";
			// 
			// groupBoxHeader
			// 
			componentResourceManager.ApplyResources(groupBoxHeader, "groupBoxHeader");
			groupBoxHeader.Controls.Add(textBoxProductVersion);
			groupBoxHeader.Controls.Add(labelProductVersion);
			groupBoxHeader.Controls.Add(textBoxApplication);
			groupBoxHeader.Controls.Add(labelApplication);
			groupBoxHeader.Controls.Add(textBoxFolderPath);
			groupBoxHeader.Controls.Add(labelReportID);
			groupBoxHeader.Controls.Add(textBoxProductName);
			groupBoxHeader.Controls.Add(textBoxReportID);
			groupBoxHeader.Controls.Add(textBoxComment);
			groupBoxHeader.Controls.Add(labelComment);
			groupBoxHeader.Controls.Add(labelFolderPath);
			groupBoxHeader.Controls.Add(labelProductName);
			groupBoxHeader.Name = "groupBoxHeader";
			groupBoxHeader.TabStop = false;
			// 
			// textBoxProductVersion
			// 
			componentResourceManager.ApplyResources(textBoxProductVersion, "textBoxProductVersion");
			textBoxProductVersion.Name = "textBoxProductVersion";
			textBoxProductVersion.ReadOnly = true;
			// 
			// labelProductVersion
			// 
			componentResourceManager.ApplyResources(labelProductVersion, "labelProductVersion");
			labelProductVersion.Name = "labelProductVersion";
			// 
			// textBoxApplication
			// 
			componentResourceManager.ApplyResources(textBoxApplication, "textBoxApplication");
			textBoxApplication.Name = "textBoxApplication";
			textBoxApplication.ReadOnly = true;
			// 
			// labelApplication
			// 
			componentResourceManager.ApplyResources(labelApplication, "labelApplication");
			labelApplication.Name = "labelApplication";
			// 
			// textBoxFolderPath
			// 
			componentResourceManager.ApplyResources(textBoxFolderPath, "textBoxFolderPath");
			textBoxFolderPath.Name = "textBoxFolderPath";
			textBoxFolderPath.ReadOnly = true;
			// 
			// labelReportID
			// 
			componentResourceManager.ApplyResources(labelReportID, "labelReportID");
			labelReportID.Name = "labelReportID";
			// 
			// textBoxProductName
			// 
			componentResourceManager.ApplyResources(textBoxProductName, "textBoxProductName");
			textBoxProductName.Name = "textBoxProductName";
			textBoxProductName.ReadOnly = true;
			// 
			// textBoxReportID
			// 
			componentResourceManager.ApplyResources(textBoxReportID, "textBoxReportID");
			textBoxReportID.Name = "textBoxReportID";
			textBoxReportID.ReadOnly = true;
			// 
			// textBoxComment
			// 
			textBoxComment.AcceptsReturn = true;
			componentResourceManager.ApplyResources(textBoxComment, "textBoxComment");
			textBoxComment.Name = "textBoxComment";
			textBoxComment.TextChanged += new System.EventHandler(textBoxComment_TextChanged);
			// 
			// labelComment
			// 
			componentResourceManager.ApplyResources(labelComment, "labelComment");
			labelComment.Name = "labelComment";
			// 
			// labelFolderPath
			// 
			componentResourceManager.ApplyResources(labelFolderPath, "labelFolderPath");
			labelFolderPath.Name = "labelFolderPath";
			// 
			// labelProductName
			// 
			componentResourceManager.ApplyResources(labelProductName, "labelProductName");
			labelProductName.Name = "labelProductName";
			// 
			// buttonViewReport
			// 
			componentResourceManager.ApplyResources(buttonViewReport, "buttonViewReport");
			buttonViewReport.Name = "buttonViewReport";
			buttonViewReport.Click += new System.EventHandler(buttonViewReport_Click);
			// 
			// labelSize
			// 
			componentResourceManager.ApplyResources(labelSize, "labelSize");
			labelSize.Name = "labelSize";
			// 
			// labelCurrentSize
			// 
			componentResourceManager.ApplyResources(labelCurrentSize, "labelCurrentSize");
			labelCurrentSize.Name = "labelCurrentSize";
			// 
			// openFileDialogAddFile
			// 
			openFileDialogAddFile.Multiselect = true;
			// 
			// groupBox1
			// 
			componentResourceManager.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// linkLabelPolicy
			// 
			componentResourceManager.ApplyResources(linkLabelPolicy, "linkLabelPolicy");
			linkLabelPolicy.Name = "linkLabelPolicy";
			linkLabelPolicy.TabStop = true;
			linkLabelPolicy.UseCompatibleTextRendering = true;
			linkLabelPolicy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabelPolicy_LinkClicked);
			// 
			// buttonClose
			// 
			componentResourceManager.ApplyResources(buttonClose, "buttonClose");
			buttonClose.Name = "buttonClose";
			buttonClose.Click += new System.EventHandler(buttonClose_Click);
			// 
			// buttonSaveAs
			// 
			componentResourceManager.ApplyResources(buttonSaveAs, "buttonSaveAs");
			buttonSaveAs.Name = "buttonSaveAs";
			buttonSaveAs.Click += new System.EventHandler(buttonSaveAs_Click);
			// 
			// saveFileDialog
			// 
			componentResourceManager.ApplyResources(saveFileDialog, "saveFileDialog");
			saveFileDialog.FilterIndex = 2;
			// 
			// AdrForm
			// 
			componentResourceManager.ApplyResources(this, "$this");
			this.Controls.Add(buttonClose);
			this.Controls.Add(buttonSaveAs);
			this.Controls.Add(linkLabelPolicy);
			this.Controls.Add(groupBox1);
			this.Controls.Add(panelDetails);
			this.Controls.Add(buttonSend);
			this.Controls.Add(buttonDetails);
			this.Controls.Add(buttonCancel);
			this.Controls.Add(label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdrForm";
			panelDetails.ResumeLayout(false);
			tabControl.ResumeLayout(false);
			tabPageDetails.ResumeLayout(false);
			tabPageCommon.ResumeLayout(false);
			groupBoxHeader.ResumeLayout(false);
			groupBoxHeader.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Disables the form while the policy text is shown, and in finally re-enables it and
		/// brings it to front whether or not showing failed. An empty or null policy resource shows
		/// nothing.
		/// </summary>
		private void linkLabelPolicy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			base.Enabled = false;
			try
			{
				string dataCollectionPolicy = ReportResources.DataCollectionPolicy;
				if (dataCollectionPolicy != null && dataCollectionPolicy.Length > 0)
				{
					Browser.ShowHtml(dataCollectionPolicy, linkLabelPolicy.Text, this);
				}
			}
			catch (Exception ex)
			{
				EventLogHelper.WriteError("It was not possible to open the WebBrowser.", ex);
				string msgMbBrowserError = ReportResources.MsgMbBrowserError;
				string headingMbError = ReportResources.HeadingMbError;
				// The message box direction follows the form's RightToLeft setting through
				// GetMessageBoxOptions.
				MessageBox.Show(msgMbBrowserError, headingMbError, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, GetMessageBoxOptions(this));
			}
			finally
			{
				base.Enabled = true;
				BringToFront();
			}
		}

		/// <summary>
		/// The first call lazily builds the tree, size label and header fields. Each later call
		/// toggles the details panel and the form height.
		/// </summary>
		private void buttonDetails_Click(object sender, EventArgs e)
		{
			base.TopMost = false;
			if (!m_Initialized)
			{
				m_Initialized = true;
				CreateTreeView();
				SetSize();
				CreateCommonData();
			}
			if (!m_Expanded)
			{
				base.Height += panelDetails.Height + 12;
				panelDetails.Visible = true;
				buttonDetails.Text = ReportResources.HeadingButtonDetailsExpand;
				m_Expanded = true;
				Screen screen = Screen.FromControl(buttonDetails);
				// Keeps the expanded form on screen. For example, with a working-area bottom of
				// 1040 and a form bottom of 1100, the top moves up by 60, but never above the
				// screen's top bound.
				if (screen.WorkingArea.Bottom < base.Bottom)
				{
					int newTop = base.Top - (base.Bottom - screen.WorkingArea.Bottom);
					if (newTop < screen.Bounds.Top)
					{
						newTop = screen.Bounds.Top;
					}
					base.Top = newTop;
				}
			}
			else
			{
				base.Height -= panelDetails.Height + 12;
				panelDetails.Visible = false;
				buttonDetails.Text = ReportResources.HeadingButtonDetailsHide;
				m_Expanded = false;
			}
		}

		/// <summary>
		/// Disables the form and runs ProcessReport on a thread-pool thread. The delegate is passed
		/// as async state so ProcessReportFinished can call EndInvoke on it.
		/// </summary>
		private void buttonSend_Click(object sender, EventArgs e)
		{
			base.TopMost = false;
			base.Enabled = false;
			ProcessReportingPhaseCallback processReportingPhaseCallback = ProcessReport;
			processReportingPhaseCallback.BeginInvoke(ProcessReportFinished, processReportingPhaseCallback);
		}

		/// <summary>
		/// Same pattern as the send button, but runs the pipeline without the send step and
		/// finishes through DontSendFinished.
		/// </summary>
		private void buttonClose_Click(object sender, EventArgs e)
		{
			base.TopMost = false;
			base.Enabled = false;
			ProcessReportingPhaseCallback processReportingPhaseCallback = ProcessReportDontSend;
			processReportingPhaseCallback.BeginInvoke(ProcessReportDontSendFinished, processReportingPhaseCallback);
		}

		/// <summary>
		/// Renders the HTML files first so the report file exists to copy, then proposes "Report_"
		/// plus the report id. Filter index 1, or a zip that failed earlier, saves as a folder; any
		/// other filter writes a zip. The current directory is saved here and restored in finally,
		/// because the file dialog may change it.
		/// </summary>
		private void buttonSaveAs_Click(object sender, EventArgs e)
		{
			string currentDirectory = Directory.GetCurrentDirectory();
			if (m_SaveFileDialogDirectory != null)
			{
				saveFileDialog.InitialDirectory = m_SaveFileDialogDirectory;
			}
			else
			{
				saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			m_ReportControl.RenderHtmlFiles();
			string headingSaveReportDialog = ReportResources.HeadingSaveReportDialog;
			if (headingSaveReportDialog != null && headingSaveReportDialog.Length > 0)
			{
				saveFileDialog.Title = headingSaveReportDialog;
			}
			saveFileDialog.FileName = "Report_" + m_ReportControl.ReportConfiguration.ReportId;
			DialogResult dialogResult = saveFileDialog.ShowDialog();
			if (dialogResult == DialogResult.OK)
			{
				m_SaveFileDialogDirectory = Path.GetDirectoryName(saveFileDialog.FileName);
				// Collects the full paths of attachments that are not excluded, and only for
				// plug-ins that are not excluded themselves.
				ArrayList arrayList = new ArrayList(13);
				foreach (IPlugInInfo plugInInfo in m_ReportControl.PlugInInfos)
				{
					if (plugInInfo.Attachments != null && !plugInInfo.Exclude)
					{
						foreach (IAttachmentInfo attachment in plugInInfo.Attachments)
						{
							if (!attachment.Exclude)
							{
								arrayList.Add(Path.Combine(attachment.FilePath, attachment.FileName));
							}
						}
					}
				}
				try
				{
					if (!m_CanZip || saveFileDialog.FilterIndex == 1)
					{
						// Folder layout: a directory named after the chosen file name, the
						// attachments flattened into its "Attachment" subfolder, and the report
						// file at its top.
						DirectoryInfo dirInfo = null;
						if (FileHelper.CreateDirectory(saveFileDialog.FileName, out dirInfo))
						{
							// Stays true when there are no attachments to copy, so the report file is
							// still saved.
							bool copied = true;
							bool attachmentFolderCreated = false;
							string attachmentFolder = Path.Combine(saveFileDialog.FileName, "Attachment");
							attachmentFolderCreated = FileHelper.CreateDirectory(attachmentFolder, out dirInfo);
							if (attachmentFolderCreated)
							{
								string targetFile = null;
								string errormessage = null;
								foreach (string item in arrayList)
								{
									targetFile = Path.GetFileName(item);
									targetFile = Path.Combine(attachmentFolder, targetFile);
									// Files are copied by name only with overwrite on, so a later
									// attachment with the same file name from another folder
									// replaces the earlier one. The first failed copy stops the
									// loop.
									copied = FileHelper.FileCopy(item, targetFile, true, out errormessage);
									if (!copied)
									{
										break;
									}
								}
								if (copied)
								{
									targetFile = Path.GetFileName(m_ReportControl.ReportConfiguration.ReportFileSend);
									targetFile = Path.Combine(saveFileDialog.FileName, targetFile);
									copied = FileHelper.FileCopy(m_ReportControl.ReportConfiguration.ReportFileSend, targetFile, true, out errormessage);
								}
							}
							// Any failed copy or a missing Attachment folder removes the whole
							// target directory, so no partial report is left behind.
							if (!copied || !attachmentFolderCreated)
							{
								FileHelper.DeleteDirectory(saveFileDialog.FileName, true);
								UserInformationSaveFailed();
							}
						}
						else
						{
							UserInformationSaveFailed();
						}
					}
					else
					{
						// Zip layout: the report file is added to the attachment list and
						// everything is archived relative to the global report folder.
						arrayList.Add(m_ReportControl.ReportConfiguration.ReportFileSend);
						m_CanZip = ZipHelper.CreateZip(saveFileDialog.FileName, m_ReportControl.GlobalConfiguration.ReportFolder, (string[])arrayList.ToArray(typeof(string)), 9);
						// On failure the filter is reduced to the uncompressed choice and the
						// handler calls itself to reopen the dialog. Because m_CanZip is now
						// false, that second pass takes the folder branch and cannot reach this
						// point again.
						if (!m_CanZip)
						{
							EventLogHelper.WriteError("Zipping failure during 'Save As'!");
							saveFileDialog.Filter = ReportResources.MsgSaveReportDialogUncompressedOnly;
							string msgMbSaveFailedMessageNoZip = ReportResources.MsgMbSaveFailedMessageNoZip;
							string headingMbSaveFailed = ReportResources.HeadingMbSaveFailed;
							MessageBox.Show(msgMbSaveFailedMessageNoZip, headingMbSaveFailed, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, GetMessageBoxOptions(this));
							buttonSaveAs_Click(sender, e);
						}
					}
				}
				catch (Exception exception)
				{
					UserInformationSaveFailed(exception);
				}
				finally
				{
					Directory.SetCurrentDirectory(currentDirectory);
				}
			}
		}

		/// <summary>
		/// Logs the exception, then shows the same generic save-failed message as the overload
		/// below.
		/// </summary>
		private void UserInformationSaveFailed(Exception ex)
		{
			EventLogHelper.WriteError("Unknown failure during 'Save As'!", ex);
			UserInformationSaveFailed();
		}

		private void UserInformationSaveFailed()
		{
			MessageBox.Show(ReportResources.MsgMbSaveFailed, ReportResources.HeadingMbSaveFailed, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, GetMessageBoxOptions(this));
		}

		/// <summary>
		/// Worker-thread pipeline: register for progress events, preprocess, optionally check
		/// CanSend, send, postprocess, then unregister. Each step is skipped once m_ReportCancelled
		/// is set. If CanSend is false, send and postprocess are skipped and m_SendingOK keeps its
		/// earlier value, false on a fresh form. Any exception sets m_SendingOK to false instead of
		/// reaching the thread pool.
		/// </summary>
		private void ProcessReport()
		{
			try
			{
				RegisterEventHandlers();
				if (!m_ReportCancelled)
				{
					m_ReportControl.PreprocessData();
				}
				if (!m_ReportCancelled && m_CheckCanSend)
				{
					m_CanSend = m_ReportControl.CanSend;
				}
				// Equivalent to !m_CheckCanSend || m_CanSend; with the default m_CheckCanSend of
				// true, sending depends only on CanSend.
				if (!m_CheckCanSend || (m_CheckCanSend && m_CanSend))
				{
					if (!m_ReportCancelled)
					{
						m_SendingOK = m_ReportControl.SendReport();
					}
					if (!m_ReportCancelled)
					{
						m_ReportControl.PostprocessData();
					}
				}
				UnregisterEventHandlers();
			}
			catch
			{
				m_SendingOK = false;
			}
		}

		/// <summary>
		/// Same as ProcessReport without the send step. It reports success whenever no exception
		/// occurs, even if cancellation skipped the steps.
		/// </summary>
		private void ProcessReportDontSend()
		{
			try
			{
				RegisterEventHandlers();
				if (!m_ReportCancelled)
				{
					m_ReportControl.PreprocessData();
				}
				if (!m_ReportCancelled)
				{
					m_ReportControl.PostprocessData();
				}
				m_SendingOK = true;
				UnregisterEventHandlers();
			}
			catch
			{
				m_SendingOK = false;
			}
		}

		/// <summary>
		/// Runs on the thread pool. EndInvoke completes the delegate call, and Control.BeginInvoke
		/// then queues SendingFinished on the form's UI thread, because a form may only be closed
		/// from there.
		/// </summary>
		private void ProcessReportFinished(IAsyncResult ar)
		{
			try
			{
				ProcessReportingPhaseCallback processReportingPhaseCallback = (ProcessReportingPhaseCallback)ar.AsyncState;
				processReportingPhaseCallback.EndInvoke(ar);
				BackToMainthreadCallback method = SendingFinished;
				BeginInvoke(method);
			}
			catch
			{
				EventLogHelper.WriteWarning("Caught exception on the end of asynchronous operation(SendingFinished)");
			}
		}

		/// <summary>
		/// Counterpart of ProcessReportFinished for the no-send path; it queues DontSendFinished on
		/// the UI thread.
		/// </summary>
		private void ProcessReportDontSendFinished(IAsyncResult ar)
		{
			try
			{
				ProcessReportingPhaseCallback processReportingPhaseCallback = (ProcessReportingPhaseCallback)ar.AsyncState;
				processReportingPhaseCallback.EndInvoke(ar);
				BackToMainthreadCallback method = DontSendFinished;
				BeginInvoke(method);
			}
			catch
			{
				EventLogHelper.WriteWarning("Caught exception on the end of asynchronous operation(DontSendFinished)");
			}
		}

		/// <summary>
		/// Closes any progress form and maps m_SendingOK to OK or Abort as the dialog result seen
		/// by the caller of ShowDialog.
		/// </summary>
		private void DontSendFinished()
		{
			if (m_ProgressForm != null)
			{
				m_ProgressForm.Close();
				m_ProgressForm = null;
			}
			if (m_SendingOK)
			{
				base.DialogResult = DialogResult.OK;
			}
			else
			{
				base.DialogResult = DialogResult.Abort;
			}
			Close();
		}

		/// <summary>
		/// Closes any progress form, empties the three per-plug-in outcome lists, and closes with
		/// OK or Abort according to m_SendingOK.
		/// </summary>
		private void SendingFinished()
		{
			if (m_ProgressForm != null)
			{
				m_ProgressForm.Close();
				m_ProgressForm = null;
			}
			bool flag = true;
			m_SendErrors.Clear();
			m_SendWarnings.Clear();
			m_SendSuccessfull.Clear();
			if (flag)
			{
				if (m_SendingOK)
				{
					base.DialogResult = DialogResult.OK;
				}
				else
				{
					base.DialogResult = DialogResult.Abort;
				}
				Close();
			}
		}

		/// <summary>
		/// Sets the flag the worker checks between steps and closes with Cancel; a step already
		/// running on the worker still finishes.
		/// </summary>
		private void ProgressForm_ProgressCanceled(object sender, CancelEventArgs args)
		{
			m_ReportCancelled = true;
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// The designer also sets DialogResult.Cancel on this button; the flag makes a running
		/// pipeline skip its remaining steps.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			m_ReportCancelled = true;
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// The wait cursor covers only the HtmlFile property read. The form is disabled while the
		/// browser is shown and restored in finally even after an error.
		/// </summary>
		private void buttonViewReport_Click(object sender, EventArgs e)
		{
			base.Enabled = false;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				string htmlFile = m_ReportControl.HtmlFile;
				Cursor.Current = Cursors.Default;
				Browser.ShowHtmlFile(htmlFile, this);
			}
			catch (Exception ex)
			{
				EventLogHelper.WriteError("It was not possible to open the WebBrowser.", ex);
				string msgMbBrowserError = ReportResources.MsgMbBrowserError;
				string headingMbError = ReportResources.HeadingMbError;
				MessageBox.Show(msgMbBrowserError, headingMbError, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, GetMessageBoxOptions(this));
			}
			finally
			{
				base.Enabled = true;
				BringToFront();
			}
		}

		/// <summary>
		/// Opens the multi-select dialog in the last used folder, or else in the folder of the
		/// reporting process. It passes the chosen files to the report control and rebuilds the
		/// tree so the new attachments appear.
		/// </summary>
		private void buttonAddFile_Click(object sender, EventArgs e)
		{
			string currentDirectory = Directory.GetCurrentDirectory();
			if (m_OpenFileDialogDirectory != null)
			{
				openFileDialogAddFile.InitialDirectory = m_OpenFileDialogDirectory;
			}
			else
			{
				openFileDialogAddFile.InitialDirectory = Path.GetDirectoryName(m_ReportControl.GlobalConfiguration.ProcessLocation);
			}
			string headingAddFilesDialog = ReportResources.HeadingAddFilesDialog;
			openFileDialogAddFile.Title = headingAddFilesDialog;
			try
			{
				if (openFileDialogAddFile.ShowDialog(this) == DialogResult.OK)
				{
					m_OpenFileDialogDirectory = Path.GetDirectoryName(openFileDialogAddFile.FileName);
					m_ReportControl.AddAttachmentFiles(openFileDialogAddFile.FileNames);
					CreateTreeView();
				}
			}
			catch (InvalidOperationException)
			{
				string headingMbTooManyFiles = ReportResources.HeadingMbTooManyFiles;
				string msgMbTooManyFiles = ReportResources.MsgMbTooManyFiles;
				MessageBox.Show(msgMbTooManyFiles, headingMbTooManyFiles, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, GetMessageBoxOptions(this));
			}
			finally
			{
				Directory.SetCurrentDirectory(currentDirectory);
			}
		}

		/// <summary>
		/// Mirrors a checkbox onto the tagged object's Exclude flag. A plug-in node copies its
		/// state to each child attachment node, and the size label is then recomputed.
		/// </summary>
		private void treeViewReport_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Tag is IPlugInInfo)
			{
				IPlugInInfo plugInInfo = (IPlugInInfo)e.Node.Tag;
				plugInInfo.Exclude = !e.Node.Checked;
				foreach (TreeNode node in e.Node.Nodes)
				{
					node.Checked = e.Node.Checked;
				}
			}
			else if (e.Node.Tag is IAttachmentInfo)
			{
				IAttachmentInfo attachmentInfo = (IAttachmentInfo)e.Node.Tag;
				attachmentInfo.Exclude = !e.Node.Checked;
			}
			SetSize();
		}

		/// <summary>
		/// Pushes every edit to the report control. Setting the text in CreateCommonData also lands
		/// here with the control's own value.
		/// </summary>
		private void textBoxComment_TextChanged(object sender, EventArgs e)
		{
			m_ReportControl.UserComment = textBoxComment.Text;
		}

		/// <summary>
		/// Walks up the parent chain while RightToLeft is Inherit. It returns RightAlign with
		/// RtlReading when the resolved value is Yes, otherwise no options; a non-Control sender
		/// also yields no options.
		/// </summary>
		private static MessageBoxOptions GetMessageBoxOptions(object sender)
		{
			MessageBoxOptions messageBoxOptions = 0;
			Control control = sender as Control;
			if (control != null)
			{
				RightToLeft rightToLeft = control.RightToLeft;
				while (rightToLeft == RightToLeft.Inherit && control != null)
				{
					control = control.Parent;
					rightToLeft = control.RightToLeft;
				}
				if (rightToLeft == RightToLeft.Yes)
				{
					messageBoxOptions = (MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
				}
			}
			return messageBoxOptions;
		}

		/// <summary>
		/// Sums the sizes of checked attachments under checked plug-in nodes and shows whole
		/// kilobytes. For example, 1536 plus 1000 bytes is 2536, and integer division by 1024 shows
		/// "2 KB".
		/// </summary>
		private void SetSize()
		{
			long checkedSize = 0L;
			foreach (TreeNode node in treeViewReport.Nodes)
			{
				if (node.Checked && node.Nodes != null)
				{
					foreach (TreeNode attachmentNode in node.Nodes)
					{
						if (attachmentNode.Checked)
						{
							checkedSize += ((IAttachmentInfo)attachmentNode.Tag).Size;
						}
					}
				}
			}
			// Integer division truncates, so any total below 1024 bytes shows as 0 KB.
			labelCurrentSize.Text = (checkedSize / 1024).ToString(CultureInfo.InvariantCulture) + m_KiloByte;
		}

		/// <summary>
		/// Rebuilds the tree from the control's plug-ins. Each node's Tag holds its IPlugInInfo or
		/// IAttachmentInfo, which AfterCheck, SetSize and the tooltip code cast back.
		/// </summary>
		private void CreateTreeView()
		{
			treeViewReport.Nodes.Clear();
			long totalSize = 0L;
			foreach (IPlugInInfo plugInInfo in m_ReportControl.PlugInInfos)
			{
				TreeNode treeNode = new TreeNode(plugInInfo.PlugInDescription.DisplayName);
				treeNode.Tag = plugInInfo;
				treeNode.Checked = !plugInInfo.Exclude;
				treeViewReport.Nodes.Add(treeNode);
				if (plugInInfo.Attachments != null)
				{
					foreach (IAttachmentInfo attachment in plugInInfo.Attachments)
					{
						string attachmentPath = Path.Combine(attachment.OriginalFilePath, attachment.OriginalFileName);
						TreeNode attachmentNode = new TreeNode(attachmentPath);
						attachmentNode.Tag = attachment;
						attachmentNode.Checked = !attachment.Exclude;
						treeNode.Nodes.Add(attachmentNode);
						// Unlike SetSize, this total counts every attachment whether it is
						// excluded or not, and uses the size-of-attachments text as its suffix.
						totalSize += attachment.Size;
					}
				}
			}
			string msgSizeOfAttachments = ReportResources.MsgSizeOfAttachments;
			labelCurrentSize.Text = (totalSize / 1024).ToString(CultureInfo.InvariantCulture) + " " + msgSizeOfAttachments;
		}

		private void CreateCommonData()
		{
			textBoxApplication.Text = m_ReportControl.GlobalConfiguration.ProcessName;
			textBoxProductName.Text = m_ReportControl.ReportConfiguration.ProductName;
			textBoxProductVersion.Text = m_ReportControl.GlobalConfiguration.ProductVersion;
			textBoxFolderPath.Text = m_ReportControl.GlobalConfiguration.ReportFolder;
			textBoxReportID.Text = m_ReportControl.ReportConfiguration.ReportId;
			textBoxComment.Text = m_ReportControl.UserComment;
		}

		/// <summary>
		/// Updates the tooltip only when the hovered node changes, so moving within one node does
		/// not reset it. Attachment nodes and empty space get an empty tooltip.
		/// </summary>
		private void treeViewReport_MouseMove(object sender, MouseEventArgs e)
		{
			string tooltipText = string.Empty;
			TreeNode nodeAt = treeViewReport.GetNodeAt(e.X, e.Y);
			if (nodeAt != m_LastTooltipNode)
			{
				if (nodeAt != null)
				{
					IPlugInInfo plugInInfo = nodeAt.Tag as IPlugInInfo;
					if (plugInInfo != null && plugInInfo.PlugInDescription != null && plugInInfo.PlugInDescription.TooltipText != null)
					{
						tooltipText = plugInInfo.PlugInDescription.TooltipText;
					}
				}
				m_LastTooltipNode = nodeAt;
				toolTipTreeView.SetToolTip(treeViewReport, tooltipText);
			}
		}

		/// <summary>
		/// Raised on the worker thread. The bar range is 0 to twice the plug-in count because each
		/// plug-in raises one Processing and one Processed event. For example, 3 plug-ins give a
		/// maximum of 6 and the positions 0 to 5.
		/// </summary>
		private void ReportControl_ReportingPhaseStarted(object sender, ReportingPhaseStartedEventArgs e)
		{
			if (m_ProgressForm != null)
			{
				string msgPhaseStarted = ReportResources.MsgPhaseStarted;
				m_CurrentProgressValue = 0;
				// The phase's display text is looked up in the resources under the enum value's
				// name.
				string @string = ReportResources.ResourceManager.GetString(e.ReportingPhase.ToString());
				m_ProgressForm.BeginInvoke(new InitProgressCallback(m_ProgressForm.InitProgressBar), string.Format(CultureInfo.InvariantCulture, msgPhaseStarted, @string), 0, e.NumberOfPlugIns * 2, 1, m_CurrentProgressValue);
			}
		}

		/// <summary>
		/// Fills the bar to its maximum at phase end, whatever position the per-plug-in increments
		/// reached.
		/// </summary>
		private void ReportControl_ReportingPhaseFinished(object sender, ReportingPhaseFinishedEventArgs e)
		{
			if (m_ProgressForm != null)
			{
				string msgPhaseFinished = ReportResources.MsgPhaseFinished;
				string @string = ReportResources.ResourceManager.GetString(e.ReportingPhase.ToString());
				m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), string.Format(CultureInfo.InvariantCulture, msgPhaseFinished, @string), m_ProgressForm.ProgressBar.Maximum);
			}
		}

		private void ReportControl_PlugInProcessing(object sender, PlugInProcessingEventArgs e)
		{
			if (m_ProgressForm != null)
			{
				string displayName = null;
				displayName = ((e.PlugInDescription == null) ? string.Empty : e.PlugInDescription.DisplayName);
				// Post-increment sends the current position and advances the counter for the next
				// event.
				m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), displayName, m_CurrentProgressValue++);
			}
		}

		/// <summary>
		/// In the Send phase, a plug-in with both warnings and errors is listed twice, and only one
		/// with neither counts as successful.
		/// </summary>
		private void ReportControl_PlugInProcessed(object sender, PlugInProcessedEventArgs e)
		{
			if (m_ProgressForm != null)
			{
				string displayName = null;
				displayName = ((e.PlugInDescription == null) ? string.Empty : e.PlugInDescription.DisplayName);
				if (e.ReportingPhase == ReportingPhase.Send)
				{
					if (e.HasWarnings)
					{
						m_SendWarnings.Add(displayName);
					}
					if (e.HasErrors)
					{
						m_SendErrors.Add(displayName);
					}
					if (!e.HasErrors && !e.HasWarnings)
					{
						m_SendSuccessfull.Add(displayName);
					}
				}
				m_ProgressForm.ProgressBar.BeginInvoke(new UpdateProgressCallback(m_ProgressForm.UpdateProgressCallback), displayName, m_CurrentProgressValue++);
			}
		}

		/// <summary>
		/// Subscribed only for the duration of one pipeline run, so events from other uses of the
		/// report control do not reach this form.
		/// </summary>
		private void RegisterEventHandlers()
		{
			m_ReportControl.ReportingPhaseStarted += ReportControl_ReportingPhaseStarted;
			m_ReportControl.ReportingPhaseFinished += ReportControl_ReportingPhaseFinished;
			m_ReportControl.PlugInProcessing += ReportControl_PlugInProcessing;
			m_ReportControl.PlugInProcessed += ReportControl_PlugInProcessed;
		}

		private void UnregisterEventHandlers()
		{
			m_ReportControl.ReportingPhaseStarted -= ReportControl_ReportingPhaseStarted;
			m_ReportControl.ReportingPhaseFinished -= ReportControl_ReportingPhaseFinished;
			m_ReportControl.PlugInProcessing -= ReportControl_PlugInProcessing;
			m_ReportControl.PlugInProcessed -= ReportControl_PlugInProcessed;
		}

		/// <summary>
		/// Picks the first screen whose bounds contain the parent's top-left corner, falling back
		/// to screen 0. It centres the form horizontally in that screen's working area, 50 pixels
		/// below its top. For example, a working area from 0 to 1920 and a width of 600 give a left
		/// edge of 660. A null parent keeps the default start position.
		/// </summary>
		public DialogResult ShowOnParentScreen(Control parent)
		{
			if (parent != null)
			{
				int screenIndex = 0;
				for (int i = 0; i < Screen.AllScreens.Length; i++)
				{
					Rectangle bounds = Screen.AllScreens[i].Bounds;
					if (bounds.Contains(parent.Bounds.Location))
					{
						screenIndex = i;
						break;
					}
				}
				Screen screen = Screen.AllScreens[screenIndex];
				base.StartPosition = FormStartPosition.Manual;
				Rectangle workingArea = screen.WorkingArea;
				int right = workingArea.Right;
				workingArea = screen.WorkingArea;
				int left = (right + workingArea.Left) / 2 - base.Width / 2;
				workingArea = screen.WorkingArea;
				Location = new Point(left, workingArea.Location.Y + 50);
			}
			return ShowDialog(parent);
		}
	}
}
