#define CODE_ANALYSIS
using System;
using Siemens.Automation.Basics.Xml;
using System.Xml;
using System.Xml.XPath;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace Siemens.Automation.Diagnostics.Common.Diagnostics
{
    /// <summary>
    /// Supports special per process configurations.
    /// </summary>
    public class ConfigurationSpecial : ConfigurationBase
    {
        #region Element Access

        /// <summary>
        /// Gets the application name.
        /// </summary>
        /// <value>The application name.</value>
        public string ApplicationName
        {
            get
            {
                // Throws InvalidOperationException when the attribute is missing, unlike
                // ReportFolder, which turns that case into an empty string.
                return GetGlobalAttribute(Application_Name);
            }
        }

        /// <summary>
        /// Gets the report folder.
        /// </summary>
        /// <value>The report folder.</value>
        public string ReportFolder
        {
            get
            {
                // An .adr file without a ReportFolderPath attribute is a normal case, so callers
                // get string.Empty instead of an exception.
                try
                {
                    return GetGlobalAttribute(Report_Folder);
                }
                catch (InvalidOperationException)
                {
                    return string.Empty;
                }
            }
        }

        // When implemented, GetGlobalAttribute shall return null or string.Empty if global attribute is not defined and throw exceptions if a parameter is missing
        // When not implemented, GetGlobalAttribute shall throw InvalidOperationException when the global attribute is not found
        /// <summary>
        /// Gets the global attribute from XML.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>The value of the attribute.</returns>
        protected override string InternalGetGlobalAttributeFromXml(string attributeName)
        {
            // Rejects an invalid attribute name before the node lookup runs.
            CheckString("attributeName", attributeName);
            // Reads from the Report node picked in GetConfiguration, not from the document root,
            // so each reason can carry its own attributes.
            return InternalGetAttributeFromNode(m_ConfigurationRoot, attributeName);
        }

        /// <summary>
        /// Gets the configuration file containing the configuration.
        /// </summary>
        /// <exception cref="InvalidOperationException"><b>Self</b> has not been initialized yet.</exception>
        /// <value>The configuration file.</value>
        public virtual string ConfigurationFile
        {
            get
            {
                CheckValid();
                return m_ConfigurationFile;
            }
        }

        /// <summary>
        /// Gets the configuration root node.
        /// </summary>
        /// <exception cref="InvalidOperationException"><b>Self</b> has not been initialized yet.</exception>
        /// <value>The configuration root node.</value>
        public virtual IXPathNavigable ConfigurationRoot
        {
            get
            {
                CheckValid();
                return m_ConfigurationRoot;
            }
        }
        #endregion Element Access

        /// <summary>
        /// Initializes the specified configuration base.
        /// </summary>
        /// <param name="configurationBase">Base configuration.</param>
        /// <param name="processPath">Process path.</param>
        /// <param name="reason">Reason.</param>
        public void Initialize(ConfigurationBase configurationBase, string processPath, string reason)
        {
            // Starts out invalid so that a failed or missing .adr file leaves the object unusable;
            // ConfigurationFile and ConfigurationRoot then throw through CheckValid.
            Valid = false;
            Previous = configurationBase;
            m_Reason = reason;
            if (processPath != null)
            {
                // The per-process file sits next to the executable with ".adr" appended, for
                // example "C:\App\Tool.exe" becomes "C:\App\Tool.exe.adr".
                m_ConfigurationFile = processPath + @".adr";
                if (!File.Exists(m_ConfigurationFile))
                {
                    // A missing file is not an error; it just means there is no per-process
                    // configuration.
                    m_ConfigurationFile = null;
                }
            }
            // This also holds a file path left over from an earlier Initialize call when
            // processPath is null.
            if (m_ConfigurationFile != null)
            {
                // Cleared first so that a failed reload cannot leave a stale root behind while
                // Valid is set.
                m_ConfigurationRoot = null;
                GetConfiguration(m_Reason);
                if (m_ConfigurationRoot != null)
                {
                    Valid = true;
                }
            }
        }

        private void GetConfiguration(string reason)
        {
            if (m_ConfigurationFile != null)
            {
                XmlNode newConfigurationRoot = null;
                try
                {
                    SecureXmlDocument document = new SecureXmlDocument();
                    bool passed = LoadConfigurationFile(document);
                    // The "adr" prefix must be registered before any XPath query, because both
                    // report expressions use it.
                    m_NamespaceManager = new XmlNamespaceManager(document.NameTable);
                    m_NamespaceManager.AddNamespace(NamespacePrefix, Configuration);
                    if (passed)
                    {
                        string xpath;
                        // A Report element matching the reason is preferred, for example
                        // Reason='Default' matches adr:Report[@Reason='Default'].
                        if (!String.IsNullOrEmpty(reason))
                        { //search report section for reason
                            // The reason is put into the XPath as given, so a reason containing a
                            // single quote makes an invalid expression and ends in the
                            // XmlException handler.
                            xpath = String.Format(CultureInfo.InvariantCulture, ReportConfigurationReason, reason);
                            newConfigurationRoot = document.SelectSingleNode(xpath, m_NamespaceManager);
                        }
                        // Falls back to the Report element that has no Reason attribute when
                        // nothing matches the reason or no reason was given.
                        if (newConfigurationRoot == null)
                        { //reason not found or no specific reason -> search report section without reason
                            xpath = ReportConfigurationDefault;
                            newConfigurationRoot = document.SelectSingleNode(xpath, m_NamespaceManager);
                        }
                    }
                }
                catch (XmlException exception)
                {
                    // A malformed file or XPath is recorded as a validation exception and leaves
                    // the root null, so Initialize does not set Valid.
                    SetValidationException(exception);
                    newConfigurationRoot = null;
                }
                finally
                {
                    // Assigned in finally so that m_ConfigurationRoot always reflects this
                    // attempt, null on any failure.
                    m_ConfigurationRoot = newConfigurationRoot;
                }
            }
        }

        /// <summary>
        /// Loads the configuration file.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>If the file could be loaded.</returns>
        private bool LoadConfigurationFile(SecureXmlDocument document)
        {
            bool passed = true;
            if (m_ConfigurationFile != null)
            {
                try
                {
                    XmlTextReader xmlTextReader = new XmlTextReader(m_ConfigurationFile);
                    // Clearing the resolver stops external entities and DTDs from being fetched
                    // while the file is read.
                    xmlTextReader.XmlResolver = null;
                    XmlReaderSettings readerSetting = SecureXmlReaderSettings.CreateXmlReaderSettings();
                    // Schema validation is turned on, so validation errors raised as XmlException
                    // make the load fail.
                    readerSetting.ValidationType = ValidationType.Schema;
                    XmlReader xmlReader = XmlReader.Create(xmlTextReader, readerSetting);
                    document.Load(xmlReader);
                    // The readers are closed only on success; an exception during Load leaves them
                    // for the garbage collector.
                    xmlReader.Close();
                    xmlTextReader.Close();
                }
                catch (XmlException exception)
                {
                    SetValidationException(exception);
                    passed = false;
                }
            }
            else
            {
                // No file means nothing was loaded, so the caller gets false.
                passed = false;
            }
            return passed;
        }

        #region Private section
        /// <summary>
        /// ApplicationName attribute of global element.
        /// </summary>
        public const string Application_Name = "ApplicationName";

        /// <summary>
        /// ReportFolder attribute of global element.
        /// </summary>
        public const string Report_Folder = "ReportFolderPath";

        /// <summary>
        /// Variable that is replaced by a path from adr file.
        /// </summary>
        public const string Edition_Variable = "*Edition?";

        #region Xml Namespaces
        /// <summary>
        /// Prefix for namespace.
        /// </summary>
        public const string NamespacePrefix = "adr";
        /// <summary>
        /// Namespace for ConfigurationFile.
        /// </summary>
        public const string Configuration = "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportConfiguration";
        /// <summary>
        /// Namespace prefix with colon.
        /// </summary>
        public const string NamespacePrefixColon = NamespacePrefix + @":";
        #endregion Xml Namespaces

        #region Xml Expressions
        /// <summary>
        /// Xpath expression to the default report configuration node.
        /// </summary>
        public const string ReportConfigurationDefault = "adr:Siemens.Automation.Diagnostics/adr:Report[count(attribute::Reason) = 0]";

        /// <summary>
        /// Xpath expression to a report configuration node with a specific reason.
        /// </summary>
        public const string ReportConfigurationReason = "adr:Siemens.Automation.Diagnostics/adr:Report[@Reason='{0}']";
        #endregion Xml Expressions

        /// <summary>
        /// The configuration root node.
        /// </summary>
        private XmlNode m_ConfigurationRoot;
        /// <summary>
        /// The configuration file.
        /// </summary>
        private string m_ConfigurationFile;
        /// <summary>
        /// XML namespace manager for this configuration.
        /// </summary>
        private XmlNamespaceManager m_NamespaceManager;
        /// <summary>
        /// Reason for this configuration.
        /// </summary>
        private string m_Reason;
        /// <summary>
        /// Default reason.
        /// </summary>
        public const string ReasonDefault = @"Default";
        #endregion Private section
    }
}
