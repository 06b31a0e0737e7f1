/*
 * Wraps a diagnostic report run behind a single controller that a client creates with Initialize,
 * drives through the merge, collect, preprocess, send and postprocess phases, and ends with Close
 * or Cancel. Initialize parses the command line and loads the global and special configuration.
 * Only if all of them are valid does it build the Report and store the instance in a static slot,
 * so just one controller is live at a time. Each phase method checks the report and the current
 * phase, then switches the thread culture, UI culture and current directory for the call. It runs
 * a plug-in proxy set whose events are relayed to the client, saves the log file, and advances the
 * phase only on success. Dispose removes the working folders, deletes or keeps the report folder,
 * prunes older report folders and frees the static slot.
 */
namespace Siemens.Automation.Diagnostics
{
    using System;
    using System.Xml;
    using System.Xml.XPath;
    using System.IO;
    using System.Collections;
    using System.Globalization;
    using System.Threading;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Reflection;
    using System.Text;

    #region ReportManager

    /// <summary>
    /// Public class providing a simplified interface for clients.
    /// </summary>
    public sealed class ReportManager : IReportControl, IDisposable
    {
        #region private fields

        /// <summary>
        /// Privilege name handed to the native helper during Initialize; if it cannot be enabled, a
        /// warning is logged and initialization carries on.
        /// </summary>
        private const string m_SeDebugPrivilege = "SeDebugPrivilege";

        /// <summary>
        /// Proxy set of the phase that is running right now. Each phase method assigns it and
        /// resets it to null in its finally block, so Cancel only finds it while a phase is in
        /// progress and can set its Cancel flag.
        /// </summary>
        private PlugInProxies m_CurrentPlugInProxies;

        /// <summary>
        /// Last value given to SetAllAttachments; SendReport passes it to CopyDynamicFiles, so the
        /// exclusion choice reaches the copy step.
        /// </summary>
        private bool m_AllAttachmentsExcluded;

        /// <summary>
        /// Phase state machine. Initialize sets Initialized, each phase method moves it forward
        /// only on success, and Close and Cancel set Closed and Canceled. The guards at the top of
        /// the public methods read it.
        /// </summary>
        private ReportingPhase m_CurrentReportingPhase;

        /// <summary>
        /// Single live controller. Initialize throws while it is set and Dispose clears it, so a
        /// new controller can be created only after the previous one was closed, cancelled or
        /// finalized.
        /// </summary>
        private static ReportManager s_ReportManager;

        /// <summary>
        /// Set by Cancel before it disposes; Dispose then deletes the report folder even when the
        /// configuration asks to keep it.
        /// </summary>
        private bool m_ReportingCancelled = false;

        /// <summary>
        /// Report model that every property and phase works on. Dispose sets it to null; after
        /// that, members that dereference it throw, and the phase methods fail in
        /// ValidateCurrentState.
        /// </summary>
        private Report m_Report;

        /// <summary>
        /// Working directory captured when Initialize ran. The phase and attachment methods switch
        /// to it, so relative file and assembly paths resolve as they did at start, whatever the
        /// caller's current directory is later.
        /// </summary>
        private string m_ProcessDirectory;

        /// <summary>
        /// Object returned by both the GlobalConfiguration and the ReportConfiguration properties;
        /// Initialize builds it from the report.
        /// </summary>
        private ReportConfiguration m_ReportConfiguration;

        #endregion

        #region NDPR methods
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="report">Report object.</param>
        /// <param name="processDirectory">Process directory.</param>
        ReportManager(Report report, string processDirectory)
        {
            // Only Initialize calls this private constructor, and it fills in
            // m_ReportConfiguration and the phase right after.
            m_Report = report;
            m_ProcessDirectory = processDirectory;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ReportManager()
        {
            // The finalizer runs the same cleanup as Dispose, so the working folders are removed
            // even if Close was never called; the false argument only skips SuppressFinalize.
            Dispose(false);
        }

        /// <summary>
        /// Static method to initialize the Report Controller. Invalid configurations or parameters are
        /// ignored. The controller does not evaluate the result of the collection. 
        /// </summary>
        /// <param name="args">From the command line.</param>
        /// <returns>Instance of the Report Controler.</returns>
        static public IReportControl Initialize(string[] args)
        {
            // Declared outside the try so the finally can restore the caller's culture on every
            // path, including the exception thrown when a controller is already live.
            CultureInfo currentCulture = null;
            try
            {
                currentCulture = Thread.CurrentThread.CurrentCulture;

                // Bug 220493, start
                Thread.Sleep(1000);
                // Bug 220493, end

                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // Becomes true only when the command line, the global configuration and the
                // special configuration are all valid; any other outcome makes Initialize return
                // null.
                bool bIsValid = false;
                // This check sits outside the inner try, so its exception reaches the caller
                // instead of being logged; the outer finally still restores the culture.
                if (s_ReportManager != null)
                {
                    throw new InvalidOperationException("Current ReportController not closed before!");
                }
                // Parsed outside the inner try, so an exception from parsing propagates rather
                // than being logged.
                CommandLineParameters commandLine = new CommandLineParameters(args);
                GlobalConfiguration globalConfiguration = null;
                ConfigurationSpecial config = null;
                try
                {
                    // SE_DEBUG_PRIVILEGE has to be set for several functions like the Siemens.Automation.Diagnostics.Report
                    if (!UnsafeNativeMethods.EnablePrivilege(m_SeDebugPrivilege))
                    {
                        EventLogHelper.WriteWarning("SE_DEBUG_PRIVILEGE not set!" + System.Environment.NewLine + "The program may not work as expected!");
                    }
                    // An invalid command line, or one with neither a process id nor HasAdrFile,
                    // leaves bIsValid false and returns null without an error entry.
                    if (commandLine.IsValid)
                    {
                        if (commandLine.HasProcessId || commandLine.HasAdrFile)
                        {
                            globalConfiguration = new GlobalConfiguration(commandLine);
                            if (globalConfiguration.IsValid)
                            {
                                // The programmatic configuration is the base that
                                // ConfigurationSpecial builds on, together with the process path
                                // from the global configuration.
                                ConfigurationProgrammatic configurationProgrammatic = new ConfigurationProgrammatic();
                                ConfigurationBase configurationBase = configurationProgrammatic;
                                try
                                {
                                    config = new ConfigurationSpecial(configurationBase, 
                                    globalConfiguration.ProcessPath, commandLine);
                                }
                                catch
                                {
                                    // A constructor failure is treated like an invalid
                                    // configuration: config stays null and the generic load error
                                    // below is logged.
                                    config = null;
                                }
                                if (config != null && config.IsValid)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    // A validation exception means the file was read but did not
                                    // validate, so its message is logged; otherwise only a generic
                                    // load failure is logged.
                                    if (config != null && config.ValidationException != null)
                                    {
                                        string message = "Configuration file not well formed! " + config.ValidationException.Message;
                                        EventLogHelper.WriteError(message);
                                    }
                                    else
                                    {
                                        EventLogHelper.WriteError("Loading of configuration file failed!");
                                    }
                                    // Cleared so that nothing partly valid is passed on; bIsValid
                                    // is still false here.
                                    config = null;
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Any exception from the steps above is logged with every command-line
                    // argument, one per line. Initialization then falls through with bIsValid
                    // false and returns null.
                    StringBuilder commandLineString = new StringBuilder();
                    commandLineString.Append("Error during initialization\r\n");
                    commandLineString.Append("Command line arguments:\r\n");
                    foreach (string var in args)
                    {
                        commandLineString.Append(var);
                        commandLineString.Append("\r\n");
                    }
                    EventLogHelper.WriteError(commandLineString.ToString(),ex);
                }
                if (bIsValid)
                {
                    // Captured here and kept as the directory that later phases switch back to.
                    string processDirectory = System.Environment.CurrentDirectory;
                    // now create the report object for this instance
                    Report report = new Report(commandLine, config, globalConfiguration);
                    ReportManager dispatcher = new ReportManager(report, processDirectory);
                    // The configuration wrapper and the phase are set before the instance is
                    // published and returned.
                    dispatcher.m_ReportConfiguration = new ReportConfiguration(report);
                    dispatcher.m_CurrentReportingPhase = ReportingPhase.Initialized;
                    // Publishing the instance blocks further Initialize calls until Dispose clears
                    // it.
                    s_ReportManager = dispatcher;
                    // A log entry for this report is appended only on the success path.
                    LogFileWriter.AppendLogFileEntry(report);
                    return dispatcher;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                // Null only if reading the culture itself failed; otherwise the caller's culture
                // is put back, even after an exception.
                if (currentCulture != null)
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                }
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Dispose the report controller.
        /// </summary>
        public void Dispose()
        {
            // Explicit disposal; afterwards m_Report is null and the controller cannot run phases.
            Dispose(true);
        }

        /// <summary>
        /// Dispose all managed resources owned.
        /// </summary>
        /// <param name="disposing">
        /// True if called from Dispose (from IDisposable) explicit.
        /// False if called from destructor.
        /// </param>
        private void Dispose(bool disposing)
        {
            // The guard makes repeated calls harmless: after a first disposal, a later call such
            // as Close after Cancel only clears the static slot. When a report exists, its HTML
            // and temp folders are deleted on every disposal.
            if (m_Report != null)
            {
                // Remove the report directories
                FileHelper.DeleteDirectory(m_Report.HtmlFolder, true);
                FileHelper.DeleteDirectory(m_Report.TempFolder,true);
                // handle report folder
                // clean up report folder unless it is to be kept
                if (m_Report.ConfigurationSpecial != null && m_Report.ConfigurationSpecial.IsValid)
                {
                    // The report folder is deleted when the configuration does not ask to keep it,
                    // or when the run was cancelled; a cancel overrides Keep.
                    if (m_Report.ConfigurationSpecial.Keep == false || m_ReportingCancelled)
                    {
                        try
                        {
                            if (m_Report != null && m_Report.IsValid &&
                                Directory.Exists(m_Report.ReportFolder) == true)
                            {
                                // Attributes are reset to Normal recursively first, because
                                // Directory.Delete fails on read-only files; any failure is logged
                                // and disposal carries on.
                                FileHelper.SetFileAttributes(m_Report.ReportFolder, FileAttributes.Normal, true);
                                Directory.Delete(m_Report.ReportFolder, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            EventLogHelper.WriteError("Deleting of report folder failed!", ex);
                        }
                    }
                }
                // Pruning looks at the report folder's parent. If the report folder was just
                // deleted, DeleteOldReports finds it missing and prunes nothing.
                DeleteOldReports();
                // The configuration references are dropped before the report itself. The resulting
                // null m_Report is what ValidateCurrentState reports for any later phase call.
                m_Report.ConfigurationSpecial = null;
                m_Report.GlobalConfiguration = null;
                m_Report = null;
            }
            // Cleared on every path, including from the finalizer, so Initialize can create a new
            // controller.
            s_ReportManager = null;

            if (disposing)
            {
                // Only the explicit path suppresses finalization; on the finalizer path the object
                // is already being finalized.
                System.GC.SuppressFinalize(this);
            }
        }
        #endregion // IDisposable Members

        #region public properties
        /// <summary>
        /// Gets or sets a value indicating the UserComment.
        /// </summary>
        public string UserComment
        {
            get
            {
                // The members below follow one pattern: save the thread's culture and UI culture,
                // and switch to the invariant culture and the command-line UI culture for the
                // call. Both are restored in finally. The invariant culture keeps number and date
                // formatting independent of user settings, and the UI culture selects resource
                // language. A value that was never captured is not restored.
                CultureInfo currentCulture = null;
                CultureInfo currentUICulture = null;
                string comment = null;
                try
                {
                    currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                    currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                    comment = m_Report.CommentText;
                }
                finally
                {
                    if (currentUICulture != null)
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                    }
                    if (currentCulture != null)
                    {
                        System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                    }
                }
                return comment;
            }

            set
            {
                CultureInfo currentCulture = null;
                CultureInfo currentUICulture = null;
                try
                {
                    currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                    currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;

                    // The value is handed to the report unchanged; only the thread culture around
                    // the call differs.
                    m_Report.CommentText = value;
                }
                finally
                {
                    if (currentUICulture != null)
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                    }
                    if (currentCulture != null)
                    {
                        System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating the reportfile name.
        /// </summary>
        public string LogFile
        {
            get
            {
                return m_Report.ReportFileLog;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the report must be silent. Fires a message box otherwise.
        /// </summary>
        public bool Silent
        {
             get
             {
                // Reads straight from the special configuration without a culture switch, like the
                // two properties below; it works only while the controller is undisposed.
                return m_Report.ConfigurationSpecial.Silent;
             }
        }

        public bool IsGuiDisabled
        {
            get
            {
                return m_Report.ConfigurationSpecial.IsGuiDisabled;
            }
        }

        public bool Restart
        {
            get { return m_Report.ConfigurationSpecial.Restart; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance was called from IPC or not.
        /// </summary>
        public bool DirectInvocation
        {
            get
            {
                // Taken from the global configuration built from the command line in Initialize.
                return this.m_Report.GlobalConfiguration.DirectInvocation;
            }
        }

        /// <summary>
        /// The GlobalConfiguration object of the ReportCollect object.
        /// </summary>
        public IGlobalConfiguration GlobalConfiguration
        {
            get
            {
                // Returns the same object as ReportConfiguration; only the interface type differs.
                return m_ReportConfiguration;
            }
        }

        /// <summary>
        /// The IReportConfiguration object of the ReportCollect object.
        /// </summary>
        public IReportConfiguration ReportConfiguration
        {
            get
            {
                return m_ReportConfiguration;
            }
        }

        /// <summary>
        /// Returns the information about the PlugInt loaded
        /// </summary>
        public Collection<IPlugInInfo> PlugInInfos
        {
            get
            {
                // Filled by CollectData through CreateUIObjects.
                return this.m_Report.PlugInInfos;
            }
        }

        /// <summary>
        /// Returns the current reporting phase
        /// </summary>
        public ReportingPhase CurrentReportingPhase
        {
            get
            {
                return m_CurrentReportingPhase;
            }
        }


        /// <summary>
        /// Returns the name of the parent html file of the report.
        /// </summary>
        public string HtmlFile
        {
            get
            {
                return m_Report.HtmlParentFile;
            }
        }

        /// <summary>
        /// Returns the UI culture given on the command line.
        /// </summary>
        public CultureInfo UICulture
        {
            get
            {
                return m_Report.CommandLineParameters.UICulture;
            }
        }

        /// <summary>
        /// Gets a value indicating whether merge plugins are configured.
        /// </summary>
        public bool HasMergePlugIns
        {
            get
            {
                // Each of these properties asks the special configuration whether its XPath,
                // written with the adr prefix, selects any plug-in entry; the paths differ only in
                // the phase element names.
                return m_Report.ConfigurationSpecial.HasPlugIns("adr:MergePlugIns/adr:MergePlugIn");
            }
        }

        /// <summary>
        /// Gets a value indicating whether collect plugins are configured.
        /// </summary>
        public bool HasCollectPlugIns
        {
            get
            {
                return m_Report.ConfigurationSpecial.HasPlugIns("adr:CollectPlugIns/adr:CollectPlugIn");
            }
        }

        /// <summary>
        /// Gets a value indicating whether send plugins are configured.
        /// </summary>
        public bool HasSendPlugIns
        {
            get
            {
                return m_Report.ConfigurationSpecial.HasPlugIns("adr:SendPlugIns/adr:SendPlugIn");
            }
        }

        /// <summary>
        /// Gets a value indicating whether postprocess plugins are configured.
        /// </summary>
        public bool HasPostprocessPlugIns
        {
            get
            {
                return m_Report.ConfigurationSpecial.HasPlugIns("adr:PostProcessPlugIns/adr:PostProcessPlugIn");
            }
        }

        /// <summary>
        /// Gets a value indicating whether preprocess plugins are configured.
        /// </summary>
        public bool HasPreprocessPlugIns
        {
            get
            {
                return m_Report.ConfigurationSpecial.HasPlugIns("adr:PreProcessPlugIns/adr:PreProcessPlugIn");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the report can be sent.
        /// </summary>
        public bool CanSend
        {
            get
            {
                // A fresh send proxy set is built on every read. It has no event relay and is not
                // stored as the current proxies, so Cancel cannot reach it.
                PlugInProxiesSend plugIns = new PlugInProxiesSend(m_Report);
                return plugIns.CanSend();
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Adds a new attachment file
        /// </summary>
        /// <param name="fileName">Name of the attachment file</param>
        public void AddAttachmentFile(string fileName)
        {
            // Besides the culture switch, the current directory is set to the process directory,
            // so a relative fileName resolves against the directory active at Initialize; the
            // caller's directory is restored in finally.
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            string currentDir = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                currentDir = System.Environment.CurrentDirectory;
                System.Environment.CurrentDirectory = m_ProcessDirectory;
                m_Report.AddAttachment(fileName);
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                System.Environment.CurrentDirectory = currentDir; 
            }
        }

        /// <summary>
        /// Adds a list of new attachment files
        /// </summary>
        /// <param name="fileNames">List of  names of the attachment files</param>
        public void AddAttachmentFiles(string[] fileNames)
        {
            // Same steps as AddAttachmentFile, passing the whole array to the report in one call.
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            string currentDir = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                currentDir = System.Environment.CurrentDirectory;
                System.Environment.CurrentDirectory = m_ProcessDirectory;
                m_Report.AddAttachment(fileNames);
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                System.Environment.CurrentDirectory = currentDir;
            }
        }

        /// <summary>
        /// Method to add configured files to the report.
        /// </summary>
        /// <returns>True if merge succeded.</returns>
        public bool MergeConfiguration()
        {
            // Returns false when any merge step throws; the error is logged instead of rethrown.
            bool ret = false;
            // Throws before any culture or directory change if the report was disposed or is
            // invalid.
            ValidateCurrentState();
            // Merge is allowed only directly after Initialize. Once it succeeds the phase is Merge
            // and a second call throws; a failed merge leaves Initialized, so it can be retried.
            if (ReportingPhase.Initialized != m_CurrentReportingPhase)
            {
                throw new InvalidOperationException("Initialization has to be done successful before calling MergeConfiguration"); 
            }
            PlugInProxiesMerge plugIns = null;
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            string currentDir = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                currentDir = System.Environment.CurrentDirectory;
                System.Environment.CurrentDirectory = m_ProcessDirectory;
                try
                {
                    // Report files and folders are prepared before the proxies are built;
                    // CollectData calls the same method again before collecting.
                    m_Report.InitReportFilesAndFolders();
                    plugIns = new PlugInProxiesMerge(m_Report);
                    // Stored before MergeReport runs, so a Cancel issued during the merge can set
                    // the proxies' Cancel flag.
                    m_CurrentPlugInProxies = plugIns;
                    // The event relay is hooked up before MergeReport, so the client sees the
                    // phase and per-plug-in events.
                    RegisterEventHandlers(plugIns);
                    plugIns.MergeReport();
                    ret = true;
                }
                catch (Exception ex)
                {
                    EventLogHelper.WriteError("Merging of the report failed!", ex);
                    ret = false;
                }
                finally
                {
                    {
                        // Unregistering tolerates a null plugIns, which is the case when the proxy
                        // constructor threw.
                        UnRegisterEventHandlers(plugIns);
                        m_CurrentPlugInProxies = null;
                        // The log file is saved whether the phase succeeded or not, unless a Cancel
                        // during the phase has disposed the report. The phase only advances on
                        // success, so a failed phase can be retried.
                        m_Report?.SaveLogFile();
                        if (ret)
                        {
                            m_CurrentReportingPhase = ReportingPhase.Merge;
                        }
                    }
                }

            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                System.Environment.CurrentDirectory = currentDir;
            }
            return ret;
        }

        /// <summary>
        /// Method to collect the already configured files.
        /// </summary>
        /// <returns>True if collect succeded.</returns>
        public bool CollectData()
        {
            ValidateCurrentState();
            // Collect accepts Initialized or Merge, so merge is optional. After a successful
            // collect this guard throws, so collect succeeds at most once per controller.
            if (ReportingPhase.Initialized != m_CurrentReportingPhase && ReportingPhase.Merge != m_CurrentReportingPhase)
            {
                throw new InvalidOperationException("Initialization and / or merge phase have to be perofrmed successful before calling CollectData"); 
            }
            bool ret = false;
            PlugInProxiesCollect plugIns = null;
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            string currentDir = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                currentDir = System.Environment.CurrentDirectory;
                System.Environment.CurrentDirectory = m_ProcessDirectory;
                try
                {
                    m_Report.InitReportFilesAndFolders();
                    plugIns = new PlugInProxiesCollect(m_Report);
                    m_CurrentPlugInProxies = plugIns;
                    RegisterEventHandlers(plugIns);
                    plugIns.GenerateReport();
                    // The collected data and the error report are saved before CreateUIObjects
                    // reads the plug-in nodes from the report's collect node.
                    m_Report.SaveCollectedData();
                    m_Report.SaveErrorReport();
                    {
                        // CreateUIObjects must run before SetAttachments, which walks the
                        // PlugInInfos list that it builds.
                        CreateUIObjects();
                        SetAttachments();
                        // Add the config file to the report if configured
                        if (m_Report.ConfigurationSpecial.IncludeConfigFile)
                        {
                            m_Report.AddConfiguredAttachmentStatic(m_Report.ConfigurationSpecial.ConfigurationFile);
                        }
                        if (m_Report.ConfigurationSpecial.IncludeHtml )
                        {
                            // The first name from GetHtmlFileNames is the page rendered into
                            // HtmlFolder, so the list must not be empty. Every file then in
                            // HtmlFolder becomes a dynamic attachment and is copied, with false as
                            // the exclusion flag.
                            string[] htmlFileNames = m_Report.GetHtmlFileNames();
                            List<string> fileNames = new List<string>();
                            ReportRendering.CreateHtmlFiles(m_Report.HtmlFolder,
                                    m_Report.AttachmentBaseUrl, m_Report.ReportFileSave, htmlFileNames[0], false);
                            fileNames.AddRange(Directory.GetFiles(m_Report.HtmlFolder));
                            m_Report.AddConfiguredAttachmentDynamic(fileNames, false);
                            m_Report.CopyDynamicFiles(false);
                        }
                        // Renders a second time, to the command-line output path, passing true
                        // where the in-folder rendering passed false.
                        if (m_Report.CommandLineParameters.HasOutput)
                        {
                            // after GUI was called so that e.g. the comments are already included
                            ReportRendering.CreateHtmlFiles(m_Report.HtmlFolder, m_Report.AttachmentBaseUrl, 
                                m_Report.ReportFileSave, m_Report.CommandLineParameters.OutputPath, 
                                true);
                        }
                        // Runs after all attachments are in place; SendReport later calls the same
                        // method with false.
                        m_Report.HandleUserChanges(true);
                        // Success here means at least one plug-in description was created. A
                        // collect that threw nothing but built no PlugInInfos still returns false
                        // and leaves the phase unchanged.
                        if (m_Report.PlugInInfos != null && m_Report.PlugInInfos.Count > 0)
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
                catch(Exception ex)
                {
                    EventLogHelper.WriteError("Generating of the report failed!", ex);
                    ret = false;
                }
                finally
                {
                    {
                        UnRegisterEventHandlers(plugIns);
                        // Clearing the current proxies ends the window in which Cancel can reach
                        // them.
                        m_CurrentPlugInProxies = null;
                        m_Report?.SaveLogFile();
                        if (ret)
                        {
                            m_CurrentReportingPhase = ReportingPhase.Collect;
                        }
                    }
                }

            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                System.Environment.CurrentDirectory = currentDir;
            }
            return ret;
        }

        /// <summary>
        /// Method to call the preprocess plugins.
        /// </summary>
        /// <returns>True if preprocessing succeded.</returns>
        public bool PreprocessData()
        {
            ValidateCurrentState();
            // Preprocess, send and postprocess share this guard: any phase from Collect onward is
            // accepted. After a successful collect they can be called in any order and repeated.
            if (ReportingPhase.Collect != m_CurrentReportingPhase && ReportingPhase.Preprocess != m_CurrentReportingPhase && 
                ReportingPhase.Send != m_CurrentReportingPhase && ReportingPhase.Postprocess != m_CurrentReportingPhase)
            {
                throw new InvalidOperationException("Initialization and / or merge phase have to be performed successful before calling CollectData"); 
            }
            bool ret = false;
            PlugInProxiesPreprocess plugIns = null;
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            string currentDir = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                currentDir = System.Environment.CurrentDirectory;
                System.Environment.CurrentDirectory = m_ProcessDirectory;
                try
                {
                    // Unlike merge and collect, report files are not initialized again here; the
                    // phase works on what collect produced.
                    plugIns = new PlugInProxiesPreprocess(m_Report);
                    RegisterEventHandlers(plugIns);
                    m_CurrentPlugInProxies = plugIns;
                    plugIns.PreProcessReport();
                    // The error report is saved again once the preprocess plug-ins have run.
                    m_Report.SaveErrorReport();
                    ret = true;
                }
                catch (Exception ex)
                {
                    EventLogHelper.WriteError("Preprocessing of the report failed!", ex);
                    ret = false;
                }
                finally
                {
                    m_CurrentPlugInProxies = null;
                    UnRegisterEventHandlers(plugIns);
                    m_Report?.SaveLogFile();
                    if (ret)
                    {
                        m_CurrentReportingPhase = ReportingPhase.Preprocess;
                    }
                }
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                System.Environment.CurrentDirectory = currentDir;
            }
            return ret;
        }

        /// <summary>
        /// Method to send the report.
        /// </summary>
        /// <returns>True if sending succeded.</returns>
        public bool SendReport()
        {
            ValidateCurrentState();
            // Same guard as PreprocessData, so a send can be repeated; each successful call sets
            // the phase to Send.
            if (ReportingPhase.Collect != m_CurrentReportingPhase && ReportingPhase.Preprocess != m_CurrentReportingPhase &&
                ReportingPhase.Send != m_CurrentReportingPhase && ReportingPhase.Postprocess != m_CurrentReportingPhase)
            {
                throw new InvalidOperationException("Initialization and / or merge phase have to be performed successful before calling CollectData"); 
            }
            bool ret = false;
            PlugInProxiesSend plugIns = null;
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            string currentDir = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                currentDir = System.Environment.CurrentDirectory;
                System.Environment.CurrentDirectory = m_ProcessDirectory;
                try
                {
                    // User changes are applied and the dynamic files copied with the
                    // m_AllAttachmentsExcluded flag before the send proxies are created, so the
                    // send plug-ins run on the updated report.
                    m_Report.HandleUserChanges(false);
                    m_Report.CopyDynamicFiles(m_AllAttachmentsExcluded);
                    m_Report.SaveErrorReport();
                    plugIns = new PlugInProxiesSend(m_Report);
                    RegisterEventHandlers(plugIns);
                    m_CurrentPlugInProxies = plugIns;
                    plugIns.SendReport();
                    ret = true;
                }
                catch (Exception ex)
                {
                    EventLogHelper.WriteError("(ReportDispatcher.SendReport): Sending the report failed!", ex);
                    ret = false;
                }
                finally
                {
                    m_CurrentPlugInProxies = null;
                    UnRegisterEventHandlers(plugIns);
                    m_Report?.SaveLogFile();
                    if (ret)
                    {
                        m_CurrentReportingPhase = ReportingPhase.Send;
                    }
                }
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                System.Environment.CurrentDirectory = currentDir;
            }
            return ret;
        }

        /// <summary>
        /// Method to call the postprocess plugins.
        /// </summary>
        /// <returns>True if postprocessing succeded.</returns>
        public bool PostprocessData()
        {
            ValidateCurrentState();
            // Same phase guard as preprocess and send.
            if (ReportingPhase.Collect != m_CurrentReportingPhase && ReportingPhase.Preprocess != m_CurrentReportingPhase &&
                ReportingPhase.Send != m_CurrentReportingPhase && ReportingPhase.Postprocess != m_CurrentReportingPhase)
            {
                throw new InvalidOperationException("Initialization and / or merge phase have to be performed successful before calling CollectData"); 
            }
            bool ret = false;
            PlugInProxiesPostprocess plugIns = null;
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            string currentDir = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                currentDir = System.Environment.CurrentDirectory;
                System.Environment.CurrentDirectory = m_ProcessDirectory;
                try
                {
                    // Postprocessing only runs the plug-ins; unlike preprocess and send, it
                    // neither saves the error report nor copies files.
                    plugIns = new PlugInProxiesPostprocess(m_Report);
                    RegisterEventHandlers(plugIns);
                    m_CurrentPlugInProxies = plugIns;
                    plugIns.PostProcessReport();
                    ret = true;
                }
                catch (Exception ex)
                {
                    EventLogHelper.WriteError("Postprocessing of the report failed!", ex);
                    ret = false;
                }
                finally
                {
                    m_CurrentPlugInProxies = null;
                    UnRegisterEventHandlers(plugIns);
                    m_Report?.SaveLogFile();
                    if (ret)
                    {
                        m_CurrentReportingPhase = ReportingPhase.Postprocess;
                    }
                }
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                System.Environment.CurrentDirectory = currentDir;
            }
            return ret;
        }

        /// <summary>
        /// Method to call all plugins for merge, collect, preprocess, send and  postprocess 
        /// </summary>
        /// <returns>True if collect, preprocess, send and  postprocess  succeded.</returns>
        public bool Report()
        {
            // Each step after merge runs only if the one before returned true, and the first false
            // is returned.
            bool ret = false;

            // The merge result is ignored: collect accepts the Initialized phase, so a failed
            // merge still lets collect run. Because MergeConfiguration throws unless the phase is
            // Initialized, Report must be the first phase call on a controller.
            MergeConfiguration();
            ret = CollectData();
            if (!ret)
            {
                return ret;
            }
            ret = PreprocessData();
            if (!ret)
            {
                return ret;
            }
            ret = SendReport();
            if (!ret)
            {
                return ret;
            }
            ret = PostprocessData();
            return ret;
        }

        /// <summary>
        /// Closes the controller. The last call of each instance. Releases 
        /// all resources. Dispose is called implicite.
        /// </summary>
        public void Close()
        {
            // Close is rejected when the phase is Unknown or already Closed, but accepted after
            // Cancel. In that case Dispose finds m_Report null and only clears the static slot,
            // and the phase becomes Closed.
            if ((ReportingPhase.Unknown == m_CurrentReportingPhase)
                || (ReportingPhase.Closed == m_CurrentReportingPhase))
            {
                throw new InvalidOperationException("Close can be called only once after Initialization!"); 
            }
            Dispose(true);
            m_CurrentReportingPhase = ReportingPhase.Closed;
        }

        /// <summary>
        /// Cancels the complete reporting process.
        /// </summary>
        public void Cancel()
        {
            // Cancel is allowed once, from any phase after Initialize and before Close, including
            // while a phase method is running.
            if ((ReportingPhase.Closed == m_CurrentReportingPhase)
                || (ReportingPhase.Canceled == m_CurrentReportingPhase)
                || (ReportingPhase.Unknown == m_CurrentReportingPhase))
            {
                throw new InvalidOperationException("Call to Cancel() is allowed only once after Initialize() and prior to a call to Close()");
            }
            // Only a phase in progress has stored proxies; setting their Cancel flag lets the
            // running plug-ins see the cancel through the proxies.
            if (m_CurrentPlugInProxies != null)
            {
                m_CurrentPlugInProxies.Cancel = true;
            }
            EventLogHelper.WriteInformation("Report canceled by user.");
            // Must be set before Dispose, which reads it to delete the report folder even when
            // Keep is set.
            m_ReportingCancelled = true;
            m_CurrentReportingPhase = ReportingPhase.Canceled;
            Dispose(true);
        }

        /// <summary>
        /// Handles a the setting of a global flag to the plugins.
        /// </summary>
        /// <param name="name">Key. Unambigous in the whole report.</param>
        /// <param name="value">Value to set.</param>
        /// <returns>False if no value was set.</returns>
        public bool SetGlobalAttribute(String name, String value)
        {
            // Passed straight to the special configuration without a culture switch; the result
            // tells whether a value was set.
            return m_Report.ConfigurationSpecial.SetGlobalAttribute(name,value);
        }

        /// <summary>
        /// Handle user comment and user modified files.
        /// </summary>
        /// <returns>Null if error occured.</returns>
        public IXPathNavigable GetCustomData()
        {
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            // The report's data is never returned itself. An existing node is serialized and
            // reparsed into a new XmlDocument, so changes to the returned copy reach the report
            // only through SetCustomData.
            IXPathNavigable node = m_Report.CustomData;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                XmlDocument doc = new XmlDocument();
                if (node == null)
                {
                    // With no custom data, an empty Custom element in the namespace given here is
                    // created; it belongs to the new document but is not appended to it.
                    node = doc.CreateElement("Custom", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                }
                else
                {
                    // The navigator's OuterXml is reparsed through InnerXml, and the copy's
                    // document element becomes the returned node.
                    doc.InnerXml = node.CreateNavigator().OuterXml;
                    node = doc.DocumentElement;
                }
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
            }
            return node;
        }

        /// <summary>
        /// Handles returned user data of AI.
        /// </summary>
        /// <param name="customData">Data from AI.</param>
        /// <returns>False if AI data was not accepted.</returns>
        public bool SetCustomData(IXPathNavigable customData)
        {
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            bool success = true;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                // Only an XmlException from the report's setter turns into a false return; any
                // other exception propagates after the cultures are restored.
                m_Report.CustomData = customData;
            }
            catch (XmlException )
            {
                success = false;
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
            }
            return success;
        }

        /// <summary>
        /// Returns the GUI in direct invocation mode.
        /// </summary>
        /// <returns>A custom user interface.</returns>
        public ICustomUI GetCustomUIDirect()
        {
            return m_Report.ConfigurationSpecial.CustomUIDirect;
        }

        /// <summary>
        /// Returns the custom user interface in indirect call mode.
        /// </summary>
        /// <returns>A custom user interface.</returns>
        public ICustomUI GetCustomUIIndirect()
        {
            return m_Report.ConfigurationSpecial.CustomUIIndirect;
        }

        /// <summary>
        /// Method to set exclude or not all optional attachmenst of the analysis.
        /// </summary>
        /// <param name="exclude">True if all attachments should be ignored.</param>
        public void SetAllAttachments(bool exclude)
        {
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                // Walks the PlugInInfos list that CollectData built and casts each entry to
                // PlugInInfo. Every attachment's Exclude flag is overwritten, including those
                // CreateUIObjects set for excluded plug-ins.
                foreach (PlugInInfo info in m_Report.PlugInInfos)
                {
                    if (info.Attachments != null)
                    {
                        foreach (AttachmentInfo attachment in info.Attachments)
                        {
                            attachment.Exclude = exclude;
                        }
                    }
                }
                m_AllAttachmentsExcluded = exclude;
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
            }
        }
        /// <summary>
        /// Renders the html files from the report.
        /// </summary>
        public void RenderHtmlFiles()
        {
            CultureInfo currentCulture = null;
            CultureInfo currentUICulture = null;
            string currentDir = null;
            try
            {
                currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = m_Report.CommandLineParameters.UICulture;
                currentDir = System.Environment.CurrentDirectory;
                System.Environment.CurrentDirectory = m_ProcessDirectory;
                string htmlFile = this.HtmlFile;
            }
            finally
            {
                if (currentUICulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
                if (currentCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                System.Environment.CurrentDirectory = currentDir;
            }
        }
        #endregion public methods

        #region events
        /// <summary>
        /// Event raised if plugIn processing is starting.
        /// </summary>
        public event EventHandler<ReportingPhaseStartedEventArgs> ReportingPhaseStarted;

        /// <summary>
        /// Event rasied if plugIn processing of a distinct PlugIn is starting.
        /// </summary>
        public event EventHandler<PlugInProcessingEventArgs> PlugInProcessing;

        /// <summary>
        /// Event rasied if plugIn processing of a distinct PlugIn is finished.
        /// </summary>
        public event EventHandler<PlugInProcessedEventArgs> PlugInProcessed;

        /// <summary>
        /// Event raised if plugIn processing is finished
        /// </summary>
        public event EventHandler<ReportingPhaseFinishedEventArgs> ReportingPhaseFinished;

        #endregion
        #region private methods
        /// <summary>
        /// Validation of the object model
        /// </summary>
        private void ValidateCurrentState()
        {
            // Checks run from the outermost object inward, so the first missing or invalid piece
            // decides the message; after Dispose the first check fires.
            if (m_Report == null)
            {
                throw new InvalidOperationException("Report object must not be null");
            }
            if (!m_Report.IsValid)
            {
                throw new InvalidOperationException("The report is not initialized correctly");
            }
            if (m_Report.ConfigurationSpecial == null)
            {
                throw new InvalidOperationException("Configuration object must not be null");
            }
            if (!m_Report.ConfigurationSpecial.IsValid)
            {
                throw new InvalidOperationException("Configuration is not initialized correctly");
            }
        }

        /// <summary>
        /// Method to delete the oldest reports created
        /// </summary>
        private void DeleteOldReports()
        {
            // A value of -1 disables pruning.
            int numberOfReportsToKeep = m_Report.NumberOfReportsToKeep;
            string directory = m_Report.ReportFolder;
            if (numberOfReportsToKeep != -1 && directory != null && Directory.Exists(directory))
            {
                // Every subfolder of the report folder's parent counts, including the current
                // report; pruning starts only when there are more than numberOfReportsToKeep of
                // them.
                string[] reportFolders = Directory.GetDirectories(Path.GetDirectoryName(directory));
                if (reportFolders != null && reportFolders.Length > numberOfReportsToKeep)
                {
                    ArrayList reportDates = new ArrayList();
                    DateTime currentDate = DateTime.UtcNow;
                    DateTime folderDate = DateTime.UtcNow;
                    // Builds an ascending list of creation times by insertion: each date goes
                    // before the first stored date that is equal or later, or at the end.
                    foreach (string folder in reportFolders)
                    {
                        folderDate = Directory.GetCreationTimeUtc(folder);
                        int count = 0;
                        for (; count < reportDates.Count; count++)
                        {
                            currentDate = (DateTime)reportDates[count];
                            if (currentDate >= folderDate)
                            {
                                reportDates.Insert(count, folderDate);
                                break;
                            }
                        }
                        if (count == reportDates.Count)
                        {
                            reportDates.Add(folderDate);
                        }
                    }
                    // The cutoff is the numberOfReportsToKeep-th newest date. For example, 5
                    // folders created at t1 to t5 with 3 to keep give index 5 - 3 = 2 and cutoff
                    // t3, so t1 and t2 are deleted. Folders sharing the cutoff date all survive,
                    // so more than the limit can remain.
                    DateTime cutOffDate = (DateTime)reportDates[reportDates.Count - numberOfReportsToKeep];
                    foreach (string folder in reportFolders)
                    {
                        // Creation times are read again rather than matched to the sorted list, so
                        // folders are deleted by date alone.
                        folderDate = Directory.GetCreationTimeUtc(folder);
                        if (folderDate < cutOffDate)
                        {
                            FileHelper.DeleteDirectory(folder, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to create the PlugInInfo objects
        /// </summary>
        private void CreateUIObjects()
        {
            // Builds PlugInInfos from the PlugIn nodes under the report's collect node, queried
            // with the report's namespace manager; each node needs non-empty ClassName and
            // AssemblyName attributes.
            Collection<IPlugInInfo> plugInInfos = new Collection<IPlugInInfo>();
            XmlNode plugInsNode = m_Report.ReportCollectNode.SelectSingleNode("adr:PlugIns", 
                m_Report.XmlNamespaceManagerReport);
            if (plugInsNode != null)
            {
                XmlNodeList plugInNodes = plugInsNode.SelectNodes("adr:PlugIn",
                    m_Report.XmlNamespaceManagerReport);
                if (plugInNodes != null)
                {
                    plugInInfos = new Collection<IPlugInInfo>();
                    string typeName = String.Empty;
                    string assemblyPath = String.Empty;
                    IPlugInDescription plugIn = null;
                    IPlugInInfo info = null;
                    foreach (XmlElement plugInNode in plugInNodes)
                    {
                        if (plugInNode.Attributes["ClassName"] != null)
                        {
                            typeName = plugInNode.Attributes["ClassName"].Value.ToString(
                                CultureInfo.InvariantCulture);
                        }
                        if (plugInNode.Attributes["AssemblyName"] != null)
                        {
                            assemblyPath = plugInNode.Attributes["AssemblyName"].Value.ToString(
                                CultureInfo.InvariantCulture);
                        }
                        // Nodes missing either attribute are skipped without a log entry.
                        if (typeName != null && typeName.Length > 0 && assemblyPath != null && assemblyPath.Length > 0)
                        {
                            try
                            {
                                // The assembly path is made absolute against the current
                                // directory, which CollectData has set to the process directory.
                                Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
                                // A type that does not implement IPlugInDescription gives null
                                // from the as cast and is skipped; load and creation exceptions
                                // are logged as warnings and the node is skipped.
                                plugIn = assembly.CreateInstance(typeName) as IPlugInDescription;
                                if (plugIn != null)
                                {
                                    info = new PlugInInfo(plugInNode);
                                    info.PlugInDescription = plugIn;
                                    plugInInfos.Add(info);
                                }
                            }
                            catch (Exception)
                            {
                                Siemens.Automation.Diagnostics.EventLogHelper.WriteWarning("(ReportRenderer Path = " + assemblyPath + ", Type = " + typeName + "): Creation of IReportRendering failed!");
                            }
                        }
                        // Resetting per node stops a node without an attribute from reusing the
                        // value of the node before it.
                        typeName = String.Empty;
                        assemblyPath = String.Empty;
                        plugIn = null;
                        info = null;
                    }
                }
            }
            // A plug-in marked Exclude has all of its attachments excluded as well.
            foreach (PlugInInfo info in plugInInfos)
            {
                if (info.Exclude)
                {
                    foreach (AttachmentInfo attachment in info.Attachments)
                    {
                        attachment.Exclude = true;
                    }
                }
            }
            // The list is replaced even when empty, which makes CollectData return false.
            m_Report.PlugInInfos = plugInInfos;
        }

        /// <summary>
        /// Method to register relay events from plugins to outside
        /// </summary>
        /// <param name="plugIns">The PlugIns to raise the events</param>
        private void RegisterEventHandlers(PlugInProxies plugIns)
        {
            // Each proxy event is forwarded through the matching On method, and the proxies
            // object, not the controller, stays the sender.
            plugIns.PlugInProcessing += new EventHandler<PlugInProcessingEventArgs>(OnPlugInProcessing);
            plugIns.PlugInProcessed += new EventHandler<PlugInProcessedEventArgs>(OnPlugInProcessed);
            plugIns.ReportingPhaseStarted += new EventHandler<ReportingPhaseStartedEventArgs>(OnReportingPhaseStarted);
            plugIns.ReportingPhaseFinished += new EventHandler<ReportingPhaseFinishedEventArgs>(OnReportingPhaseFinished);
        }

        /// <summary>
        ///  Method to unregister relay events from plugins to outside
        /// </summary>
        /// <param name="plugIns">The PlugIns to raise the events</param>
        private void UnRegisterEventHandlers(PlugInProxies plugIns)
        {
            // plugIns is null when a phase threw while constructing its proxies; the finally
            // blocks still call this method.
            if (plugIns == null)
            {
                return;
            }
            // A new delegate removes the earlier one because delegates to the same method on the
            // same instance compare equal.
            plugIns.PlugInProcessing -= new EventHandler<PlugInProcessingEventArgs>(OnPlugInProcessing);
            plugIns.PlugInProcessed -= new EventHandler<PlugInProcessedEventArgs>(OnPlugInProcessed);
            plugIns.ReportingPhaseStarted -= new EventHandler<ReportingPhaseStartedEventArgs>(OnReportingPhaseStarted);
            plugIns.ReportingPhaseFinished -= new EventHandler<ReportingPhaseFinishedEventArgs>(OnReportingPhaseFinished);
        }

        /// <summary>
        /// Method solely for setting the attachments into report.
        /// </summary>
        private void SetAttachments()
        {
            // Adds each plug-in's attachment list to the report; without PlugInInfos nothing is
            // added.
            Collection<IPlugInInfo> plugInInfos = m_Report.PlugInInfos;
            if (plugInInfos != null)
            {
                foreach (IPlugInInfo info in plugInInfos)
                {
                    m_Report.AddAttachment(info.Attachments);
                }
            }
        }
        /// <summary>
        /// Method to be used for raising a ReportingPhaseFinished event by PlugIn collect or preprocess.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event args.</param>
        private void OnReportingPhaseFinished(object sender, ReportingPhaseFinishedEventArgs args)
        {
            // Raised only when a client has subscribed; sender and args come through unchanged
            // from the proxies, as in the three relays below.
            if (ReportingPhaseFinished != null)
            {
                this.ReportingPhaseFinished(sender, args);
            }
        }

        /// <summary>
        /// Method to be used for raising a ReportingPhaseStarted event by PlugIn collect or preprocess.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event args.</param>
        private void OnReportingPhaseStarted(object sender, ReportingPhaseStartedEventArgs args)
        {
            if (ReportingPhaseStarted != null)
            {
                this.ReportingPhaseStarted(sender, args);
            }
        }

        /// <summary>
        /// Method to be used for raising a PlugInProcessing event by PlugIn collect or preprocess.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event args.</param>
        private void OnPlugInProcessing(object sender, PlugInProcessingEventArgs args)
        {
            if (PlugInProcessing != null)
            {
                this.PlugInProcessing(sender, args);
            }
        }
        /// <summary>
        /// Method to be used for raising a PlugInProcessed event by PlugIn collect or preprocess.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event args.</param>
        private void OnPlugInProcessed(object sender, PlugInProcessedEventArgs args)
        {
            if (PlugInProcessed != null)
            {
                this.PlugInProcessed(sender, args);
            }
        }
        #endregion private methods

    }
    #endregion ReportManager
}
