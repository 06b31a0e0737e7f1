using System.Xml.XPath;
using System.Collections.ObjectModel;

namespace Siemens.Automation.Diagnostics
{
    #region IPlugInMetaData

    /// <summary>
    /// Interface to query and modify meta data about plug-in
    /// for user representation.
    /// </summary>
    public interface IPlugInDescription
    {
        /// <summary>
        /// Name to be displayed for end user in place of
        /// the English class name in order to identify
        /// this plug-in in report information.
        /// If the plug-in does not provide this display name
        /// the report UI has to display the English class name.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Detailed natural language description of the
        /// observation and report performed by this plug-in.
        /// For more details, see help documentation.
        /// If the plug-in does not provide this description
        /// it should be skipped in the report UI.
        /// If the plug-in does not provide an explicite short
        /// description it should be replaced by this detailed description.
        /// </summary>
        string DetailedDescription { get; }

        /// <summary>
        /// Short natural language description of the
        /// observation and report performed by this plug-in.
        /// For more details, see help documentation.
        /// If the plug-in does not provide this short description
        /// it has to be replaced by the detailed description.
        /// </summary>
        string ShortDescription { get; }

        /// <summary>
        /// Short text to be presented as tool tip text in the
        /// report UI for this plug-in. This is in general for
        /// use with lists of plug-ins.
        /// If the plug-in does not provide an explicite tool tip text
        /// it has to be replaced by the information of the
        /// ShortDescription property.
        /// </summary>
        string TooltipText { get; }
    }

    #endregion // IPlugInMetaData

    #region IPlugInInfo

    /// <summary>
    /// This interface descibes information about a plug-in.
    /// </summary>
    public interface IPlugInInfo
    {
        /// <summary>
        /// Getter for attachments linked to this plug-in
        /// </summary>
        Collection<IAttachmentInfo> Attachments { get; }

        /// <summary>
        /// Get or set additional description of this plug-in
        /// </summary>
        IPlugInDescription PlugInDescription { get; set; }

        /// <summary>
        /// This property specifies if this plug-in is excluded
        /// from rendering and sending.
        /// </summary>
        bool Exclude { get; set; }

        /// <summary>
        /// This property is true if an error occured while
        /// processing this plug-in.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// If HasError is true, this property holds the error
        /// message. Otherwise it is an empty string.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// This property is true if this plug-in has data
        /// collected with warnings.
        /// </summary>
        bool HasWarnings { get; }

        /// <summary>
        /// The relative path and filename of the individual
        /// plug-in report HTML file.
        /// </summary>
        string HtmlFile { get; }

        /// <summary>
        /// The load path of the plug-in
        /// </summary>
        string LoadPath { get; }

        /// <summary>
        /// type name
        /// </summary>
        string TypeName { get; }
    }

    #endregion // IPlugInInfo

    #region ReportingPhasePlugIns

    /// <summary>
    /// This interface is implemented by plug-ins that collect data,
    /// warnings, attachments and generic data for a report.
    /// </summary>
    public interface ICollect
    {
        /// <summary>
        /// Collects the diagnostic data of the plug-in.
        /// </summary>
        void CollectData(IReportWriter data, IReportWriter warnings,
            IAttachmentWriter attachments, IXPathNavigable customData,
            IGenericPlugInData genericData);
    }

    /// <summary>
    /// This interface is implemented by plug-ins taking part in the merge phase.
    /// Via this interface the configuration of plug-ins can be modified in order
    /// to adapt to special requirements.
    /// </summary>
    public interface IMerge
    {
        /// <summary>
        /// Runs in the Merge phase, which is the first value of ReportingPhase. collectPlugIns
        /// holds the configuration of the collect plug-ins, and a merge plug-in modifies it to
        /// adapt them to special requirements. Only a warnings writer is passed, so this phase has
        /// no data, attachment or custom-data writer.
        /// </summary>
        void MergeConfiguration(IXPathNavigable collectPlugIns, IReportWriter warnings);
    }

    /// <summary>
    /// This interface is implemented by plug-ins that postprocess the collected data.
    /// </summary>
    public interface IPostprocess
    {
        /// <summary>
        /// Postprocess is declared after Send in ReportingPhase. The reader exposes
        /// IAttachmentDescriptor items whose Exclude is settable, so attachments can still be
        /// switched on or off here. CanModify reports whether modification is allowed. No data
        /// writer or custom data is passed, so collected data cannot be extended in this phase.
        /// </summary>
        void PostprocessData(IReportWriter warnings, IAttachmentReader attachments);
    }

    /// <summary>
    /// This interface is implemented by plug-ins that preprocess the collected data.
    /// </summary>
    public interface IPreprocess
    {
        /// <summary>
        /// This runs on data that has already been collected: Preprocess is declared after Collect
        /// and before Send in ReportingPhase. It has the same limits as PostprocessData: it can
        /// only write warnings and change attachment exclusion.
        /// </summary>
        void PreprocessData(IReportWriter warnings, IAttachmentReader attachments);
    }

    #endregion // ReportingPhasePlugIns

    #region IPlugInConfiguration

    /// <summary>
    /// This interface provides access to all configuration information of plug-ins.
    /// </summary>
    public interface IPlugInConfiguration
    {
        /// <summary>
        /// Getter for the Initialization parameter of a plug-in, which
        /// is handed over to the IPlugIn.Initialize method.
        /// </summary>
        IXPathNavigable Initialization { get; }

        /// <summary>
        /// Getter for the plug-in data temporary folder to write files.
        /// </summary>
        string TempFolder { get; }

        /// <summary>
        /// Get the value of a plug-in attribute.
        /// 
        /// Note: This interface does not provide access to
        /// global attributes which must be implemented
        /// at an upper location.
        /// </summary>
        /// <param name="name">Name of the plug-in attribute</param>
        /// <returns>Value of the plug-in attribute</returns>
        string GetPlugInAttribute(string name);
    }
    #endregion // IPlugInConfiguration

    #region IPlugIn

    /// <summary>
    /// This interface descibes all members that must be provided by a plug-in
    /// </summary>
    public interface IPlugIn
    {
        /// <summary>
        /// This method allows the plug-in to read its
        /// attributes and initialize its internal state.
        /// </summary>
        /// <param name="plugInConfiguration">The plug-in configuration</param>
        /// <param name="globalConfiguration">The global configuration</param>
        /// <param name="reportConfiguration">The report configuration</param>
        void Initialize(IPlugInConfiguration plugInConfiguration, IGlobalConfiguration globalConfiguration, IReportConfiguration reportConfiguration);

        /// <summary>
        /// This method allows the plug-in to clean up its
        /// resources, before the plug-in is unloaded.
        /// </summary>
        void Close();
    }


    #endregion // IPlugin

    #region IPlugInRendering

    /// <summary>
    /// This interface descibes all methods for rendering of plug-in specific data to HTML.
    /// </summary>
    public interface IPlugInRendering
    {
        #region Properties

        /// <summary>
        /// returns true if plugin supplies stylesheets
        /// </summary>
        bool HasStyle { get; }

        /// <summary>
        /// returns true if plugin supplies scripts
        /// </summary>
        bool HasScript { get; }

        #endregion

        #region Methods

        /// <summary>
        /// returns CSS style for this plugin
        /// </summary>
        /// <returns></returns>
        string GetCssStyles();

        /// <summary>
        /// returns JavaScript for this plugin
        /// </summary>
        /// <returns></returns>
        string GetScripts();

        /// <summary>
        /// Get plug-in header.
        /// </summary>
        /// <param name="navigator"></param>
        /// <returns></returns>
        string GetHtmlHeader(XPathNavigator navigator);

        /// <summary>
        /// Get plug-in footer.
        /// </summary>
        /// <returns></returns>
        string GetHtmlFooter();

        /// <summary>
        /// This method renders collected data of the plug-in
        /// </summary>
        /// <param name="navigator"></param>
        /// <returns></returns>
        string RenderData(XPathNavigator navigator);

        /// <summary>
        /// This method renders warnings of the plug-in
        /// </summary>
        /// <param name="navigator"></param>
        /// <returns></returns>
        string RenderWarnings(XPathNavigator navigator);

        /// <summary>
        /// This method renders plug-in defined XML data
        /// </summary>
        /// <param name="navigator"></param>
        /// <returns></returns>
        string RenderCustomXml(XPathNavigator navigator);

        /// <summary>
        /// This method renders the plug-in error message
        /// </summary>
        /// <param name="navigator"></param>
        /// <returns></returns>
        string RenderError(XPathNavigator navigator);

        /// <summary>
        /// This method renders the plug-in data section.
        /// </summary>
        /// <param name="navigator"></param>
        /// <returns></returns>
        string RenderPlugInData(XPathNavigator navigator);

        /// <summary>
        /// This method renders links section.
        /// </summary>
        /// <param name="navigator"></param>
        /// <param name="mainUrl"></param>
        /// <param name="previousUrl"></param>
        /// <param name="nextUrl"></param>
        /// <param name="renderInternalLinks"></param>
        /// <returns></returns>
        string RenderLinks(XPathNavigator navigator, string mainUrl, string previousUrl, string nextUrl, bool renderInternalLinks);

        /// <summary>
        /// Renders the report portion of a single plug-in.
        /// </summary>
        /// <param name="navigator"></param>
        /// <param name="mainUrl"></param>
        /// <param name="displayName"></param>
        /// <param name="previousUrl"></param>
        /// <param name="nextUrl"></param>
        /// <param name="attachmentBaseDirUrl"></param>
        /// <param name="createUpperLinkSection"></param>
        /// <param name="createLowerLinkSection"></param>
        /// <param name="renderInternalLinks"></param>
        /// <param name="linkNewWindow"></param>
        /// <returns></returns>
        string RenderPlugIn(XPathNavigator navigator, string mainUrl, string displayName, string previousUrl, string nextUrl, string attachmentBaseDirUrl, bool createUpperLinkSection, bool createLowerLinkSection, bool renderInternalLinks, bool linkNewWindow);


        /// <summary>
        /// This method renders the plug-in's attachments and links.
        /// </summary>
        /// <param name="navigator"></param>
        /// <param name="attachmentBaseDirUrl"></param>
        /// <param name="linkNewWindow"></param>
        /// <returns></returns>
        string RenderAttachments(XPathNavigator navigator, string attachmentBaseDirUrl, bool linkNewWindow);

        #endregion

    }
    #endregion // IPlugInRendering
}
