/*
 * Works out the folder where diagnostic reports are written. GetPath rebuilds the shared
 * ConfigurationSpecial from the process's .adr file for the given reason, then reads the
 * name/value section "Siemens.Automation.Diagnostics" from the executing assembly's .config file.
 * A ReportFolder value containing *Edition? is filled from the .adr ReportFolderPath attribute or
 * else from a deployment XML file, then anchored under a special folder or environment base. When
 * no base is found, CommonApplicationData\Siemens\Automation\Diagnostics\<assembly version> is
 * used.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using Siemens.Automation.Basics.Xml;


namespace Siemens.Automation.Diagnostics.Common.Diagnostics 
{
    /// <summary>
    /// The static configuration field is replaced on every GetPath call, and the placeholder
    /// helpers read it later, so they only see the .adr data of the most recent call.
    /// </summary>
    public static class ReportPathHelper
    {

        #region fields

        /// <summary>
        /// Section for runtime adr
        /// </summary>
        private const string ReportSection = "Siemens.Automation.Diagnostics";

        /// <summary>
        /// ReportFolder key in the config file
        /// </summary>
        private const string ReportFolderKey = "ReportFolder";

        /// <summary>
        /// Variable that is replaced by a path from adr file
        /// </summary>
        private const string EditionVariable = "*Edition?";

        /// <summary>
        /// Section for deployment adr
        /// </summary>        
        private const string DeploymentSection = "Siemens.Automation.Diagnostics.Deployment";

        /// <summary>
        /// SpecialFolderBase key in the config file
        /// </summary>
        private const string SpecialFolderKey = "SpecialFolderBase";

        /// <summary>
        /// EnvironmentBase key in the config file
        /// </summary>
        private const string EnvironmentKey = "EnvironmentBase";

        /// <summary>
        /// XPathExpression key in the config file
        /// </summary>
        private const string XPathExpression = "XPathExpression";

        /// <summary>
        /// DeploymentFilePath key in the config file
        /// </summary>
        private const string DeploymentFilePath = "DeploymentFilePath";

        /// <summary>
        /// NamespacePrefix key in the config file
        /// </summary>
        private const string NamespacePrefix = "NamespacePrefix";

        /// <summary>
        /// Default report folder
        /// </summary>
        private const string ReportFolderDefault = @"Siemens\Automation\Diagnostics";

        /// <summary>
        /// Configuration 
        /// </summary>
        private static ConfigurationSpecial configuration;

        #endregion fields


        /// <summary>
        /// Retrieves you the report path
        /// </summary>
        /// <returns>The report path = ReportFolder\version</returns>
        public static string GetPath(string fileVersion, string reason, string adrPath, out string editionName)
        {
            editionName = null;
            // Must run before the app config is evaluated, because the placeholder replacement
            // reads the configuration set here; a null adrPath or a missing <adrPath>.adr leaves
            // it without a loaded report node.
            InitializeConfig(reason, adrPath);

            string reportFolder;
            // Null when the section is absent or empty, in which case the default folder is
            // returned and editionName stays null.
            NameValueCollection serviceSection = ReadNameValueSectionFromConfig(ReportSection);

            if (serviceSection != null)
            {
                reportFolder = GetReportFolderFromAppConfig(serviceSection, fileVersion, out editionName);
            }
            else
            {
                reportFolder = GetDefaultReportFolder();
            }
            return reportFolder;
        }

        /// <summary>
        /// Retrieves you the report path
        /// </summary>
        /// <returns>The report path = ReportFolder\version</returns>
        public static string GetPath(string fileVersion, string reason, string adrPath)
        {
            string editionName = null;
            InitializeConfig(reason, adrPath);
            // Delegates to the four-argument overload and drops the edition name it reports.
            return GetPath(fileVersion, reason, adrPath, out editionName);
        }


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Siemens.Design", "DES1002:Static fields must be immutable", Justification = "FieldStaticUsedOutsideStaticConstructor")]
        private static void InitializeConfig(string reason, string adrPath)
        {
            configuration = new ConfigurationSpecial();
            configuration.Initialize(null, adrPath, reason);
        }

        private static NameValueCollection ReadNameValueSectionFromConfig(string sectionName)
        {
            // OpenExeConfiguration receives the assembly's own path, so the section comes from
            // that assembly's <location>.config rather than the host process's configuration.
            ConfigurationSection configurationSection = ConfigurationManager
                            .OpenExeConfiguration(Assembly.GetExecutingAssembly().Location)
                            .GetSection(sectionName);
            if (configurationSection == null)
            {
                return null;
            }

            string sectionXml = configurationSection
                            .SectionInformation
                            .GetRawXml();
            if (string.IsNullOrEmpty(sectionXml))
            {
                return null;
            }

            SecureXmlDocument section = new SecureXmlDocument();
            section.Load(new StringReader(sectionXml));

            // The handler turns the section's <add key value> children into a NameValueCollection;
            // with no parent passed, only this section's entries are returned.
            NameValueSectionHandler handler = new NameValueSectionHandler();
            return handler.Create(null, null, section.DocumentElement) as NameValueCollection;
        }


        /// <summary>
        /// GetReportFolder - Retrieves you the ReportFolder variable from the config file of this assembly.
        /// </summary>
        /// <returns>The ReportFolder</returns>
        private static string GetReportFolderFromAppConfig(NameValueCollection serviceSection, string fileVersion, out string editionName)
        {
            editionName = string.Empty;
            string reportFolder = string.Empty;
            string adrReportFolder = serviceSection.Get(ReportFolderKey);
            
            if (!string.IsNullOrEmpty(adrReportFolder))
            {
                // Only a folder containing *Edition? is resolved; a plain value such as
                // "Diag\Logs" is used as is.
                if (ReportFolderContainsXPath(adrReportFolder))
                {
                    // The .adr file takes precedence: with ReportFolderPath "Pro" the value
                    // "Diag\*Edition?" becomes "Diag\Pro" and the deployment file is not read.
                    if (AdrContainsPath())
                    {
                        adrReportFolder = ReplaceVariableByPathFromAdrFile(adrReportFolder);
                    }
                    else
                    {
                        // May return null when the deployment section, file or node is missing or
                        // unreadable; that null skips both base lookups and leads to the default
                        // folder.
                        adrReportFolder = DetermineReportFolderFromDeploymentFile(adrReportFolder, out editionName);
                    }

                }

                string baseFolder = string.Empty;
                // reportFolder is still empty here, so this runs whenever a folder value remains;
                // on success GetSpecialFolderBase writes the full path to both its result and
                // reportFolder.
                if (!string.IsNullOrEmpty(adrReportFolder) && string.IsNullOrEmpty(reportFolder))
                {
                    baseFolder = GetSpecialFolderBase(serviceSection, adrReportFolder, fileVersion, out reportFolder);
                }
                // Reached when no SpecialFolderBase key is set or it failed to parse; the
                // environment base ignores the folder value and fileVersion and appends the
                // assembly version.
                if (!string.IsNullOrEmpty(adrReportFolder) && string.IsNullOrEmpty(reportFolder))
                {
                    baseFolder = GetEnvironmentBase(serviceSection, out reportFolder);
                }
                if (string.IsNullOrEmpty(baseFolder))
                {   // no BaseFolder, use default/fallback
                    baseFolder = GetDefaultReportFolder();
                }
                return baseFolder;
            }

            return GetDefaultReportFolder();
        }



        /// <summary>
        /// To get the report Folder the variable *Edition? will be replaced by the path stated within the deployment XML file.
        /// </summary>
        /// <param name="reportFolder">Report folder path.</param>
        /// <param name="editionName">Provided by Deployment XML file (XPathExpression).</param>
        /// <returns>The report path.</returns>
        private static string DetermineReportFolderFromDeploymentFile(string reportFolder, out string editionName)
        {
            editionName = string.Empty;
            string reportFolderFromDeployment = null;
            NameValueCollection deploymentSection = ReadNameValueSectionFromConfig(DeploymentSection);

            if (deploymentSection != null)
            {
                try
                {
                    string path = deploymentSection.Get(DeploymentFilePath);
                    string xpath = deploymentSection.Get(XPathExpression);
                    string ns = deploymentSection.Get(NamespacePrefix);

                    // All three keys must be non-empty and the file must exist; otherwise null is
                    // returned without reading any XML.
                    if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(xpath) && !string.IsNullOrEmpty(ns) && File.Exists(path))
                    {
                        SecureXmlDocument document = new SecureXmlDocument();
                        document.Load(path);
                        XmlNamespaceManager manager = new XmlNamespaceManager(document.NameTable);
                        // Binding the configured prefix to the root element's namespace lets the
                        // XPath expression address the document without knowing its URI.
                        string namespaceURI = document.DocumentElement.NamespaceURI;
                        manager.AddNamespace(ns, namespaceURI);

                        XmlNode node = document.SelectSingleNode(xpath, manager);
                        if (node != null)
                        {
                            // The node's whole inner text becomes the edition name and replaces
                            // every occurrence of *Edition? in the folder.
                            string editionNameFromXmlFile = node.InnerText;
                            editionName = editionNameFromXmlFile;
                            reportFolderFromDeployment = reportFolder.Replace(EditionVariable, editionNameFromXmlFile);
                        }
                    }
                }
                catch (XmlException)
                {
                    // Malformed XML, a bad XPath expression or an I/O failure yields null for both
                    // outputs, whereas a missing node leaves the edition name empty.
                    reportFolderFromDeployment = null;
                    editionName = null;
                }
                catch (XPathException)
                {
                    reportFolderFromDeployment = null;
                    editionName = null;
                }
                catch (IOException)
                {
                    reportFolderFromDeployment = null;
                    editionName = null;
                }
            }
            return reportFolderFromDeployment;
        }



        private static bool ReportFolderContainsXPath(string reportFolder)
        {
            // string.Contains compares ordinally, so the placeholder must match *Edition? exactly,
            // including case.
            if (reportFolder.Contains(EditionVariable))
            {
                return true;
            }
            return false;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Siemens.Usage", "USA1026", Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        private static string GetSpecialFolderBase(NameValueCollection serviceSection, string reportFolder, string fileVersion, out string baseFolder)
        {
            // The out value starts as the config value and ends as the full path on success, null
            // after a parse failure, or the raw null or empty value when the key is absent.
            baseFolder = serviceSection.Get(SpecialFolderKey);
            if (baseFolder != null && baseFolder.Length > 0)
            {
                try
                {
                    // Parsing ignores case, so "commonapplicationdata" selects
                    // SpecialFolder.CommonApplicationData; an unknown name throws
                    // ArgumentException, caught below.
                    Environment.SpecialFolder e = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), baseFolder, true);
                    baseFolder = Environment.GetFolderPath(e);
                    // Path.Combine drops the special folder when the report folder is itself
                    // rooted, for example "D:\Reports".
                    baseFolder = Path.Combine(baseFolder, reportFolder);

                    // Example: base "CommonApplicationData", folder "Diag\Pro" and fileVersion
                    // "2.1" give "<CommonApplicationData path>\Diag\Pro\2.1"; a null fileVersion
                    // uses the assembly version instead.
                    if (fileVersion == null)
                    {
                        baseFolder = Path.Combine(baseFolder, Assembly.GetExecutingAssembly().GetName().Version.ToString());
                    }
                    else
                    {
                        baseFolder = Path.Combine(baseFolder, fileVersion);
                    }
                    return baseFolder;
                }
                catch (FormatException)
                {
                    // Returning empty with a null out value lets the caller try the environment
                    // base next.
                    baseFolder = null;
                    return string.Empty;
                }
                catch (ArgumentException)
                {
                    baseFolder = null;
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        // Gets value of BaseFolder
        // can be empty string or null
        private static string GetEnvironmentBase(NameValueCollection serviceSection, out string baseFolder)
        {
            // The key names an environment variable, not a path; an unset or empty variable makes
            // this return empty.
            baseFolder = serviceSection.Get(EnvironmentKey);
            if (baseFolder != null && baseFolder.Length > 0)
            {
                baseFolder = Environment.GetEnvironmentVariable(baseFolder);
                if (baseFolder != null && baseFolder.Length > 0)
                {
                    baseFolder = Path.Combine(baseFolder, Assembly.GetExecutingAssembly().GetName().Version.ToString());
                    return baseFolder;
                }
            }
            return string.Empty;
        }



        /// <summary>
        /// GetDefaultReportFolder - Retrieves you the Default ReportFolder variable.
        /// </summary>
        /// <returns>The default ReportFolder</returns>    
        public static string GetDefaultReportFolder()
        {
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ReportFolderDefault),
                Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        /// <summary>
        /// Determines whether the Adr has a Path.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the Adr has a Path; otherwise, <c>false</c>.
        /// </returns>
        private static bool AdrContainsPath()
        {
            // ReportFolder returns empty when its attribute lookup raises
            // InvalidOperationException, so a missing attribute counts as no path.
            if (!string.IsNullOrEmpty(configuration.ReportFolder))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the report folder replacing the variable by a path from the Adr.
        /// </summary>
        /// <param name="reportFolder">The report folder.</param>
        /// <returns>The report folder variable</returns>
        private static string ReplaceVariableByPathFromAdrFile(string reportFolder)
        {
            return reportFolder.Replace(EditionVariable, configuration.ReportFolder);
        }
    }
}
