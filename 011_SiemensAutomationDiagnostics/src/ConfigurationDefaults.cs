namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// This class contains default values for configurations
    /// </summary>
    public static class ConfigurationDefaults
    {
        /// <summary>
        /// The reason (comment) when a report is generated on demand
        /// </summary>
        public const string ReasonGeneralSystemReport = "General system report";

        /// <summary>
        /// The reason used if no explicite reason is set by the calling application
        /// </summary>
        public const string ReasonDefault = "Default";

        /// <summary>
        /// Default name of the collected report file
        /// </summary>
        public const string ReportFileNameSave = "ErrorReportCollected.xml";

        /// <summary>
        /// The default name of the output folder for storing report files
        /// </summary>
        public const string ReportFolderDefault = "Siemens\\Automation\\Diagnostics";

        /// <summary>
        /// The default name of the report file to be sent
        /// </summary>
        public const string ReportFileNameSend = "ErrorReport.xml";

        /// <summary>
        /// The default name of the report log file
        /// </summary>
        public const string ReportFileNameLog = "ErrorReportLog.xml";

        /// <summary>
        /// The default name of the HTML report file
        /// </summary>
        public const string HtmlReportName = "Report";

        /// <summary>
        /// The default name of the HTML plug-in file prefix
        /// </summary>
        public const string HtmlPlugInPrefix = "ReportItem";

        /// <summary>
        /// File extension of a HTML file
        /// </summary>
        public const string HtmlExtension = ".html";

        /// <summary>
        /// Folder prefix for report folders
        /// </summary>
        public const string ReportFolderPrefix = "Report_";

        /// <summary>
        /// Default value for "true"
        /// </summary>
        public const string ValueTrue = "true";

        /// <summary>
        /// Default value for "false"
        /// </summary>
        public const string ValueFalse = "false";

        /// <summary>
        /// Default type name for interactive user information instance
        /// </summary>
        public const string ADIAG_InteractiveUserInformation = "InteractiveUserInformation";

        /// <summary>
        /// Default type name for static user information instance
        /// </summary>
        public const string ADIAG_StaticUserInformation = "StaticUserInformation";

        /// <summary>
        /// Default type name for a disabled user information instance
        /// </summary>
        public const string ADIAG_DisabledUserInformation = "DisabledUserInformation";

        /// <summary>
        /// Default location for the data collection policy document in the documentation folder
        /// </summary>
        public const string DataCollectionPolicyLocation = "DataCollectionPolicy.htm";

        /// <summary>
        /// File extension of error report files
        /// </summary>
        public const string AdrFileExtension = ".adr";

        /// <summary>
        /// Folder containing attachments inside a report package
        /// </summary>
        public const string AttachmentFolder = "Attachment";

        /// <summary>
        /// Folder containing temporary files inside a report package
        /// </summary>
        public const string TempFolder = "Temp";

        /// <summary>
        /// Folder containing HTML related files inside a report package
        /// </summary>
        public const string HtmlFolder = "Html";
    }
}
