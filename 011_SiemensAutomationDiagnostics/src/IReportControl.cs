using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    #region IReportControl

    /// <summary>
    /// This interface descibes all methods supported by the error reporting component (e.g. shell)
    /// to control plug-ins
    /// </summary>
    public interface IReportControl
    {
        /// <summary>
        /// Getter for information about loaded plug-ins
        /// </summary>
        Collection<IPlugInInfo> PlugInInfos { get; }

        /// <summary>
        /// Returns true if the UI is silent, i.e. no UI is shown.
        /// </summary>
        bool Silent { get; }

        /// <summary>
        /// Returns true if the user used the custom UI to select silent repair and restart.
        /// Should by checked before Report() is called and a silent report is generated in case
        /// restart is selected.
        /// </summary>
        bool Restart { get; }

        /// <summary>
        /// Returns true if the UI has been invoked from additional component (e.g. DoD component).
        /// </summary>
        bool DirectInvocation { get; }

        /// <summary>
        /// Getter for the read-only global configuration object.
        /// </summary>
        IGlobalConfiguration GlobalConfiguration { get; }

        /// <summary>
        /// Getter for the read-only report configuration object.
        /// </summary>
        IReportConfiguration ReportConfiguration { get; }

        /// <summary>
        /// Getter and setter for user comment
        /// </summary>
        string UserComment { get; set; }

        /// <summary>
        /// Getter for the full path of a log file if the reporting
        /// component supports error reporting to file.
        /// Has to return null otherwise.
        /// </summary>
        string LogFile { get; }

        /// <summary>
        /// Getter for the full path of a HTML file if the reporting
        /// component supports to store error reports as HTML file.
        /// Has to return null otherwise.
        /// </summary>
        string HtmlFile { get; }

        /// <summary>
        /// Getter for the UI Culture
        /// </summary>
        CultureInfo UICulture { get; }

        /// <summary>
        /// Returns true if there are configured merge plug-ins
        /// </summary>
        bool HasMergePlugIns { get; }

        /// <summary>
        /// Returns true if there are configured collect plug-ins
        /// </summary>
        bool HasCollectPlugIns { get; }

        /// <summary>
        /// Returns true if there are configured send plug-ins
        /// </summary>
        bool HasSendPlugIns { get; }

        /// <summary>
        /// Returns true if there are configured postprocess plug-ins
        /// </summary>
        bool HasPostprocessPlugIns { get; }

        /// <summary>
        /// Returns true if there are configured preprocess plug-ins
        /// </summary>
        bool HasPreprocessPlugIns { get; }

        /// <summary>
        /// Returns true if the reporting component can be extended by
        /// user data and attachments, i.e. there are send plug-ins
        /// which support these features.
        /// </summary>
        bool CanSend { get; }

        /// <summary>
        /// Add an additional attachment file to the error report.
        /// </summary>
        /// <param name="fileName"></param>
        void AddAttachmentFile(string fileName);

        /// <summary>
        /// Add multiple additional attachment files to the error report.
        /// </summary>
        /// <param name="fileNames"></param>
        void AddAttachmentFiles(string[] fileNames);

        /// <summary>
        /// Returns the current reporting phase for monitoring
        /// and event communication
        /// </summary>
        ReportingPhase CurrentReportingPhase { get; }

        /// <summary>
        /// This method calls all plug-in components which will create a new merged
        /// plug-in configuration.
        /// </summary>
        bool MergeConfiguration();

        /// <summary>
        /// This function collects data with all registered plug-ins and stores their
        /// information in an intermediate configuration file.
        /// </summary>
        bool CollectData();

        /// <summary>
        /// This method calls all plug-in components which will preprocess the
        /// collected report data.
        /// </summary>
        bool PreprocessData();

        /// <summary>
        /// This function generates a report with all registered plug-ins and sends
        /// the report including the attachments with the send plug-in.
        /// </summary>
        bool SendReport();

        /// <summary>
        /// This method calls all plug-in components which will postprocess the
        /// collected report data.
        /// </summary>
        bool PostprocessData();

        /// <summary>
        /// This function generates an error report with all plug-ins,
        /// the user comment and the attachments from the same session.
        /// All report media are directly reported in this function, 
        /// separate function call e.g. SentReport() are not needed
        /// This function only generates one ADR report at minimum, but
        /// could generate one or more ADR reports additionally.
        /// </summary>
        bool Report();

        /// <summary>
        /// This function cleans up the current reporting session
        /// </summary>
        void Close();

        /// <summary>
        /// This function cancels the current reporting session
        /// </summary>
        void Cancel();

        /// <summary>
        /// Set the value of a global ADIAG attribute.
        /// 
        /// Note: This interface does not provide access to
        /// plug-in attributes.
        /// </summary>
        /// <param name="name">Name of the global attribute</param>
        /// <param name="value">Value of the global attribute</param>
        /// <returns>true if value has been set, otherwise false</returns>
        bool SetGlobalAttribute(string name, string value);

        /// <summary>
        /// Returns the custom UI for direct calles of
        /// the reporting component.
        /// </summary>
        ICustomUI GetCustomUIDirect();

        /// <summary>
        /// Returns the custom UI for indirect calls of 
        /// the reporting component.
        /// </summary>
        ICustomUI GetCustomUIIndirect();

        /// <summary>
        /// Returns the current custom data which is passed
        /// in as XML document (XPathDocument).
        /// Note: This data can be non existing (return null).
        /// </summary>
        IXPathNavigable GetCustomData();

        /// <summary>
        /// Sets the current custom data at one point in the
        /// reporting process which is passed in as XML document
        /// (XPathDocument).
        /// 
        /// It can be set at any point in the event processing.
        /// </summary>
        /// <param name="customData"></param>
        bool SetCustomData(IXPathNavigable customData);

        /// <summary>
        /// This function sets all attachments of all plug-ins to include or exclude.
        /// </summary>
        /// <param name="exclude">If true, all attachments are excluded</param>
        void SetAllAttachments(bool exclude);

        /// <summary>
        /// This function will re-render and overwrite the HTML files if plug-ins have been in- or excluded.
        /// </summary>
        void RenderHtmlFiles();

        /// <summary>
        /// Get occurring when a reporting phase has been started.
        /// </summary>
        event EventHandler<ReportingPhaseStartedEventArgs> ReportingPhaseStarted;

        /// <summary>
        /// Event will be raised to inform that a plug-in will be called.
        /// </summary>
        event EventHandler<PlugInProcessingEventArgs> PlugInProcessing;
        
        /// <summary>
        /// Event will be raised to inform that a plug-in returned.
        /// </summary>
        event EventHandler<PlugInProcessedEventArgs> PlugInProcessed;

        /// <summary>
        /// Get occuring when a reporting phase (e.g. collecting data)
        /// has finished.
        /// </summary>
        event EventHandler<ReportingPhaseFinishedEventArgs> ReportingPhaseFinished;
    }

    #endregion // IReportControl

    #region ICustomUI

    /// <summary>
    /// This interface should be implemented by an application to customize the UI for
    /// a single error reporting session.
    /// </summary>
    public interface ICustomUI
    {
        /// <summary>
        /// This function is called directly after each session to give the customer UI 
        /// the chance to react on events.
        /// </summary>
        /// <param name="control">The reporting component controller object</param>
        /// <returns></returns>
        bool Initialize(IReportControl control);

        /// <summary>
        /// Run is called to launch the custom UI. This call will not return
        /// until the report GUI dialog is closed by the user.
        /// </summary>
        void Run();
    }
    #endregion // ICustomUI
}
