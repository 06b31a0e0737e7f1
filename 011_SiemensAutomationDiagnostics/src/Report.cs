using System;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Web;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Configuration;
using System.Collections.Specialized;

namespace Siemens.Automation.Diagnostics
{
  /// <summary>
  /// An error report.
  /// </summary>
  /// <threadsafety static="false" instance="false"/>
  internal class Report
  {
    /// <summary>
    /// Default format for date/time output.
    /// </summary>
    public const string DefaultDateTimeFormat = "yyyyMMddHHmmss";

    private const string m_UserAttachmentPlugInClassName = "Siemens.Automation.Diagnostics.PlugIn.UserAttachment";
    private const string m_UserAttachmentPlugInAssemblyName = "Siemens.Automation.Diagnostics.PlugIn.dll";

    private const string m_ConfigurationAttachmentDynamicPlugInClassName = "Siemens.Automation.Diagnostics.PlugIn.ConfigurationAttachmentDynamic";
    private const string m_ConfigurationAttachmentDynamicPlugInAssemblyName = "Siemens.Automation.Diagnostics.PlugIn.dll";

    private const string m_ConfigurationAttachmentStaticPlugInClassName = "Siemens.Automation.Diagnostics.PlugIn.ConfigurationAttachmentStatic";
    private const string m_ConfigurationAttachmentStaticPlugInAssemblyName = "Siemens.Automation.Diagnostics.PlugIn.dll";

    private const string m_UserAttachmentDataItem = "User Attachment";
    private const string m_ConfigurationAttachmentDataItem = "Configuration Attachment";

    /// <summary>
    /// -1 is used whenever the setting is missing, empty or not an integer.
    /// </summary>
    private const int m_NumberOfReportsToKeepFallback = -1;
    /// <summary>
    /// The rendered pages link to attachments through this URL, relative to the HTML folder.
    /// </summary>
    private const string m_RelativeAttachmentBaseUrl = "../attachment/";

    private ConfigurationSpecial     m_ConfigurationSpecial;
    private GlobalConfiguration      m_GlobalConfiguration;

    private XmlDocument m_ReportCollectDoc;
    private XmlElement m_ReportCollectNode;
    private XmlDocument m_ReportLogDoc;
    private XmlElement m_ReportLogNode;
    private XmlElement m_UserCommentNode;
    private XmlElement m_CustomDataNode;

    private string               m_BaseFolder;
    private string               m_ReportFolder;
    private int                  m_NumberOfReportsToKeep = m_NumberOfReportsToKeepFallback;
    private string               m_AttachmentFolder;
    private string               m_TempFolder;
    private List<string>         m_HtmlReportFiles = new List<string>();
    private string               m_HtmlFolder;
    private string               m_ReportFileSave;
    private string               m_ReportFileSend;
    private string               m_ReportFileLog;

    private bool                 m_Valid;
    private Guid                 m_Guid;
    private Version              m_Version;
    private Collection<IPlugInInfo> m_PlugInInfos;

    private IPlugInInfo m_UserPlugInInfo;
    private IPlugInInfo m_ConfigurationDynamicPlugInInfo;
    private IPlugInInfo m_ConfigurationStaticPlugInInfo;

    private XmlNode m_UserPlugInNode;
    private XmlNode m_ConfigurationDynamicPlugInNode;
    private XmlNode m_ConfigurationStaticPlugInNode;

    private Collection<IAttachmentInfo> m_Attachments;
    private DateTime             m_ReportingTime;

    private bool                 m_IsDirty;

    private IReportRendering m_ReportRenderer;
    private XmlNamespaceManager  m_NamespaceManagerConfig;
    private XmlNamespaceManager  m_NamespaceManagerReport;

    private bool                 m_ReportFoldersCreated;
    private CommandLineParameters  m_CommandLineParameters;

    public CommandLineParameters CommandLineParameters
    {
      get
      {
        return m_CommandLineParameters;
      }
    }

    #region Properties

    public string HtmlParentFile
    {
      get
      {
        if (m_HtmlReportFiles != null && m_HtmlReportFiles.Count > 0)
        {
          // Same rule as in CopyDynamicFiles: render when the document changed or when only the
          // placeholder page from InitHtmlFiles is listed. Before InitReportFilesAndFolders runs,
          // the list is empty and null is returned.
          if (m_IsDirty || m_HtmlReportFiles.Count == 1)
          {
            RenderHtmlFiles();
            CopyDynamicFiles(false);
          }
          return m_HtmlReportFiles[0];
        }
        return null;
      }
    }

    public List<string> HtmlReportFiles
    {
      get
      {
        // Renders again when the document changed or when only the placeholder page from
        // InitHtmlFiles is listed.
        if (m_IsDirty || m_HtmlReportFiles.Count == 1)
        {
          RenderHtmlFiles();
        }
        return m_HtmlReportFiles;
      }
    }

    /// <summary>
    /// Set and get the comment of the user.
    /// </summary>
    public string CommentText
    {
      get
      {
        string comment = string.Empty;

        if (m_UserCommentNode != null)
        {
          // The setter stores HTML-encoded text, and this undoes it. For example, "a<b" is set as
          // "a&lt;b", comes back from InnerXml as "a&lt;b", and decodes to "a<b".
          comment = HttpUtility.HtmlDecode(m_UserCommentNode.InnerXml);
        }
        return comment;
      }
      set
      {
        if (m_UserCommentNode == null)
        {
          m_UserCommentNode = m_ReportCollectDoc.CreateElement("UserComment", XmlNamespaces.ReportNamespace);
          m_ReportCollectNode.AppendChild(m_UserCommentNode);
        }
        // Encode potential script!
        string encodedValue = HttpUtility.HtmlEncode(value);
        // Assigning InnerXml parses the encoded string as markup. HtmlEncode leaves no unescaped
        // markup characters, so the result is a single text node.
        m_UserCommentNode.InnerXml = encodedValue;
      }
    }

    /// <summary>
    /// Set and gets the custom data node.
    /// </summary>
    public IXPathNavigable CustomData
    {
      get
      {
        return m_CustomDataNode;
      }
      set
      {
        if (m_CustomDataNode != null)
        {
          // At most one custom data element exists, and setting a new one replaces the earlier
          // one.
          m_ReportCollectNode.RemoveChild(m_CustomDataNode);
        }

        // A null value throws here, after any earlier custom data has already been removed.
        XPathNavigator customDataNavigator = value.CreateNavigator();

        XmlNode node = m_ReportCollectDoc.CreateElement(customDataNavigator.Name, customDataNavigator.NamespaceURI);
        node.InnerText = customDataNavigator.Value;

        if (customDataNavigator.MoveToFirstAttribute())
        {
          do
          {
            // Attributes are recreated by name only, without a namespace URI.
            XmlAttribute attribute = m_ReportCollectDoc.CreateAttribute(customDataNavigator.Name);
            attribute.Value = customDataNavigator.Value;
            node.Attributes.Append(attribute);
          } while (customDataNavigator.MoveToNextAttribute());
        }

        // The children are copied as markup from a fresh navigator, because the first navigator
        // was moved onto the attributes.
        node.InnerXml = value.CreateNavigator().InnerXml;
        m_ReportCollectNode.AppendChild(node);
        m_CustomDataNode = (XmlElement)node;
      }
    }

    /// <summary>
    /// Gets the user comment upon system error.
    /// </summary>
    public XmlElement Comment
    {
      get 
      {
        return m_UserCommentNode;
      }
      set
      {
        m_UserCommentNode = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the report has been successfully initialized.
    /// </summary>
    public bool IsValid
    {
      get
      {
        return m_Valid;
      }
    }

    public Collection<IPlugInInfo> PlugInInfos
    {
      get
      {
        return m_PlugInInfos;
      }
      set
      {
        m_PlugInInfos = value;
      }
    }

    /// <summary>
    /// Gets the attachments for the error report.
    /// </summary>
    public Collection<IAttachmentInfo> Attachments
    {
      get
      {
        return m_Attachments;
      }
    }

    /// <summary>
    /// Gets the reference to the report XML collect part.
    /// </summary>
    public XmlNode ReportCollectNode
    {
      get
      {
        return m_ReportCollectNode;
      }
    }

    /// <summary>
    /// Gets the reference to the report XML log part.
    /// </summary>
    public XmlNode ReportLogNode
    {
      get
      {
        return m_ReportLogNode;
      }
    }

    /// <summary>
    /// Gets the time stamp of the error report regarding UTC.
    /// </summary>
    public DateTime ReportingTime
    {
      get
      {
        return m_ReportingTime;
      }
    }

    /// <summary>
    /// Gets the report base folder.
    /// </summary>
    public string BaseFolder
    {
      get
      {
        return m_BaseFolder;
      }
    }

    /// <summary>
    /// Gets the error report folder.
    /// </summary>
    public string ReportFolder
    {
      get
      {
        return m_ReportFolder;
      }
    }

    /// <summary>
    /// Gets the number of reports to keep in the system
    /// </summary>
    public int NumberOfReportsToKeep
    {
      get
      {
        return m_NumberOfReportsToKeep;
      }
    }

    /// <summary>
    /// Gets the error report attachment folder.
    /// </summary>
    public string AttachmentFolder
    {
      get
      {
        return m_AttachmentFolder;
      }
    }

    /// <summary>
    /// Gets the error report temporary folder.
    /// </summary>
    public string TempFolder
    {
      get
      {
        return m_TempFolder;
      }
    }

    /// <summary>
    /// Gets the error report html folder.
    /// </summary>
    public string HtmlFolder
    {
      get
      {
        return m_HtmlFolder;
      }
    }

    /// <summary>
    /// Gets the file name for the error report file to save on hard disk.
    /// </summary>
    public string ReportFileSave
    {
      get
      {
        return m_ReportFileSave;
      }
    }

    /// <summary>
    /// Gets the file name for the error report file to be send.
    /// </summary>
    public string ReportFileSend
    {
      get
      {
        return m_ReportFileSend;
      }
    }

    /// <summary>
    /// Gets the file name for the error report file for logging purposes.
    /// </summary>
    public string ReportFileLog
    {
      get
      {
        return m_ReportFileLog;
      }
    }

    /// <summary>
    /// Gets the error report ID as a Guid.
    /// </summary>
    public Guid Guid
    {
      get
      {
        return m_Guid;
      }
    }

    /// <summary>
    /// Gets the tool version.
    /// </summary>
    public Version Version
    {
      get
      {
        return m_Version;
      }
    }

    /// <summary>
    /// Gets the reference to the configuration namespace manager.
    /// </summary>
    public XmlNamespaceManager XmlNamespaceManagerConfig
    {
      get
      {
        // Created on first use. The prefix "adr" is bound to the namespace of the configuration
        // root.
        if (m_NamespaceManagerConfig == null && m_ConfigurationSpecial.ConfigurationRoot != null)
        {
          m_NamespaceManagerConfig = new XmlNamespaceManager(m_ConfigurationSpecial.ConfigurationRoot.CreateNavigator().NameTable);
          m_NamespaceManagerConfig.AddNamespace("adr", m_ConfigurationSpecial.ConfigurationRoot.CreateNavigator().NamespaceURI);
        }
        return m_NamespaceManagerConfig;
      }
    }

    /// <summary>
    /// Gets the reference to the report namespace manager.
    /// </summary>
    public XmlNamespaceManager XmlNamespaceManagerReport
    {
      get
      {
        if (m_NamespaceManagerReport == null && m_ReportCollectDoc != null)
        {
          m_NamespaceManagerReport = new XmlNamespaceManager(m_ReportCollectDoc.NameTable);
          // Every XPath in this class uses the "adr" prefix through this manager.
          m_NamespaceManagerReport.AddNamespace("adr", XmlNamespaces.ReportNamespace);
        }
        return m_NamespaceManagerReport;
      }
    }
    #endregion Properties

    #region Special properties
    public ConfigurationSpecial ConfigurationSpecial
    {
      get
      {
        return m_ConfigurationSpecial;
      }
      set
      {
        m_ConfigurationSpecial = value;
      }
    }

    public GlobalConfiguration GlobalConfiguration
    {
      get
      {
        return m_GlobalConfiguration;
      }
      set
      {
        m_GlobalConfiguration = value;
      }
    }

    public string AttachmentBaseUrl
    {
      get
      {
        return m_RelativeAttachmentBaseUrl;
      }
    }

    /// <summary>
    /// Gets the product edition that the deployment file named in the report path settings
    /// (ReportPathHelper) gives, or null if it names none.
    /// </summary>
    public string ProductEdition
    {
      get
      {
        string edition = null;
        try
        {
          Common.Diagnostics.ReportPathHelper.GetPath(m_GlobalConfiguration.FileVersion, m_CommandLineParameters.Reason, m_ConfigurationSpecial.ConfigurationFile, out edition);
        }
        catch (ConfigurationException ex)
        {
          EventLogHelper.WriteWarning("Reading the product edition failed! " + ex.Message);
        }
        return string.IsNullOrEmpty(edition) ? null : edition;
      }
    }
    #endregion Special properties

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="Report"/> class.
    /// </summary>
    /// <param name="commandLine">The command line arguments which where passed by the calling process.</param>
    /// <param name="configurationSpecial">The reference to the factory configuration data.</param>
    /// <param name="globalConfiguration">The reference to the global configuration data.</param>
    public Report(CommandLineParameters commandLine, ConfigurationSpecial configurationSpecial, GlobalConfiguration globalConfiguration)
    {
      m_Valid = false;

      m_ConfigurationSpecial = configurationSpecial;
      m_GlobalConfiguration = globalConfiguration;

      if (m_ConfigurationSpecial == null)
      {
        throw new ArgumentNullException("ConfigurationSpecial", "Reference is null");
      }
      if (!m_ConfigurationSpecial.IsValid)
      {
        throw new ArgumentException("Instance not initialized correctly", "Configuration");
      }

      if (commandLine == null)
      {
        throw new ArgumentNullException("CommandLineParameters", "Reference is null");
      }
      if (!commandLine.IsValid)
      {
        throw new ArgumentException("Instance not initialized correctly", "CommandLineParameters");
      }

      m_CommandLineParameters = commandLine;

      // A GUID passed on the command line lets the caller refer to this report by an id it already
      // knows.
      if (commandLine.HasGuid)
      {
        m_Guid = commandLine.Guid;
      }
      else
      {
        m_Guid = Guid.NewGuid();
      }

      // Must run after m_Guid is set, because the GUID becomes the last folder level. A report
      // folder from the command line then overrides the result.
      GetAppConfigData();

      // Override the report folder with the command line input
      if (commandLine.HasReportFolder)
      {
        m_ReportFolder = commandLine.ReportFolder;
      }

      if (commandLine.HasReportFileNameSend)
      {
        m_ReportFileSend = commandLine.ReportFileNameSend;
      }
      else
      {
        m_ReportFileSend = Path.Combine(m_ReportFolder, m_ConfigurationSpecial.ReportFileNameSend);
      }
      m_ReportFileSave = Path.Combine(m_ReportFolder, m_ConfigurationSpecial.ReportFileNameSave);
      m_ReportFileLog = Path.Combine(m_ReportFolder, m_ConfigurationSpecial.ReportFileNameLog);

      //Compute the correct attachment folder.
      m_AttachmentFolder = Path.Combine(m_ReportFolder, m_ConfigurationSpecial.AttachmentFolder);
      // Only the attachment folder is created here. The temporary and HTML folders are created in
      // InitReportFilesAndFolders.
      Directory.CreateDirectory(m_AttachmentFolder);

      // Compute the correct temporary folder
      m_TempFolder = Path.Combine(m_ReportFolder, m_ConfigurationSpecial.TempFolder);

      // Computes the correct Html folder
      m_HtmlFolder = Path.Combine(m_ReportFolder, m_ConfigurationSpecial.HtmlFolder);

      // Stores the time when the report is created reagrding UTC
      m_ReportingTime = DateTime.UtcNow;

      // Gets the tool version from executing assembly
      Assembly a = Assembly.GetExecutingAssembly();
      m_Version = a.GetName().Version;

      // Creates an empty report logging document.
      CreateReportLogDocument(a);

      // Creates an empty report document.
      CreateReportDocument(a);

      // Initialize the plugin data.
      m_PlugInInfos = new Collection<IPlugInInfo>();
      m_Attachments = new Collection<IAttachmentInfo>();
      // m_Valid becomes true only if the constructor runs to the end.
      m_Valid = true;
    }
    #endregion Constructors

    private void InitHtmlFiles()
    {
      m_HtmlReportFiles = new List<string>();
      string fileName = Path.ChangeExtension(m_ConfigurationSpecial.ReportFileNameSend, ".html");
      string filePath = Path.Combine(HtmlFolder, fileName);
      m_HtmlReportFiles.Add(filePath);
    }

    #region Report creation

    /// <summary>
    /// Creates a new ErrorReport document.
    /// </summary>
    private void CreateReportDocument(Assembly assembly)
    {
      m_ReportCollectDoc = new XmlDocument();
      XmlElement root = m_ReportCollectDoc.CreateElement("ErrorReport", XmlNamespaces.ReportNamespace);
      m_ReportCollectDoc.AppendChild(root);
      root.SetAttribute("xmlns", XmlNamespaces.ReportNamespace);
      root.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
      root.SetAttribute("Version", m_Version.ToString());
      m_ReportCollectNode = m_ReportCollectDoc.CreateElement("Report", XmlNamespaces.ReportNamespace);
      root.AppendChild(m_ReportCollectNode);
      GetReportData(m_ReportCollectNode);
      GetProductData(m_ReportCollectNode);
      GetToolData(m_ReportCollectNode, assembly);
    }

    /// <summary>
    /// Creates a new ErrorReport log document.
    /// </summary>
    private void CreateReportLogDocument(Assembly assembly)
    {
      m_ReportLogDoc = new XmlDocument();
      XmlElement root = m_ReportLogDoc.CreateElement("ErrorReport", XmlNamespaces.ReportNamespace);
      m_ReportLogDoc.AppendChild(root);
      root.SetAttribute("xmlns", XmlNamespaces.ReportNamespace);
      root.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
      root.SetAttribute("Version", m_Version.ToString());
      m_ReportLogNode = m_ReportLogDoc.CreateElement("Report", XmlNamespaces.ReportNamespace);
      root.AppendChild(m_ReportLogNode);
      GetReportData(m_ReportLogNode);
      GetProductData(m_ReportLogNode);
      GetToolData(m_ReportLogNode, assembly);
    }

    /// <summary>
    /// Gets the report collector node attributes.
    /// </summary>
    /// <param name="reportCollectNode">Collector node of the report.</param>
    private void GetReportData(XmlElement reportCollectNode)
    {
      try
      {
        reportCollectNode.SetAttribute("Reason", m_CommandLineParameters.Reason);
        // The "s" format with the invariant culture gives the sortable pattern
        // yyyy-MM-ddTHH:mm:ss, without a zone. The local and UTC values come from the same
        // instant.
        reportCollectNode.SetAttribute("ReportID", Guid.ToString("D", CultureInfo.InvariantCulture));
        reportCollectNode.SetAttribute("DateTimeLocal", m_ReportingTime.ToLocalTime().ToString("s", CultureInfo.InvariantCulture));
        reportCollectNode.SetAttribute("DateTimeUTC", m_ReportingTime.ToString("s", CultureInfo.InvariantCulture));

        string fileName = m_ConfigurationSpecial.ReportRenderClass;
        if (fileName == null || fileName.Length == 0)
        {
          fileName = "Siemens.Automation.Diagnostics.DefaultReportRenderer";
        }
        reportCollectNode.SetAttribute("RenderClassName", fileName);

        fileName = m_ConfigurationSpecial.ReportRenderAssembly;
        if (fileName == null || fileName.Length == 0)
        {
          fileName = "Siemens.Automation.Diagnostics.Implementation.dll";
        }
        // GetFullPath resolves a relative name against the current directory, not the application
        // folder.
        reportCollectNode.SetAttribute("RenderAssemblyName", Path.GetFullPath(fileName));

      }
      catch (Exception ex)
      {
        EventLogHelper.WriteError("Cannot create report node!", ex);
      }
    }
    
    /// <summary>
    /// Appends a product collector node at the end of the report collection node.
    /// </summary>
    /// <param name="reportCollectNode">Collector node of the report.</param>
    private void GetProductData(XmlElement reportCollectNode)
    {
      try
      {
        XmlElement productNode = reportCollectNode.OwnerDocument.CreateElement("Product", XmlNamespaces.ReportNamespace);
        reportCollectNode.AppendChild(productNode);
        productNode.SetAttribute("Name", m_GlobalConfiguration.ProductName);
        productNode.SetAttribute("Version", m_GlobalConfiguration.ProductVersion);
        productNode.SetAttribute("File", m_GlobalConfiguration.FileVersionInfo.FileName);
        productNode.SetAttribute("FileVersion", m_GlobalConfiguration.FileVersion);
      }
      catch (Exception ex)
      {
        EventLogHelper.WriteError("Cannot create product node!", ex);
      }
    }

    /// <summary>
    /// Appends a tool collector node at the end of the report collection node.
    /// </summary>
    /// <param name="reportCollectNode">Collector node of the report.</param>
    private void GetToolData(XmlElement reportCollectNode, Assembly assembly)
    {
      try
      {
        XmlElement toolNode = reportCollectNode.OwnerDocument.CreateElement("Tool", XmlNamespaces.ReportNamespace);
        reportCollectNode.AppendChild(toolNode);
        toolNode.SetAttribute("Name", assembly.GetName().Name);
        toolNode.SetAttribute("Version", assembly.GetName().Version.ToString());
        toolNode.SetAttribute("Culture", assembly.GetName().CultureInfo.NativeName);

        StringBuilder publicTokenText = new StringBuilder();
        // Each token byte is written as a decimal number followed by "|", and the last "|" is
        // dropped. For example, bytes 1, 2, 3 give "{1|2|3}". An unsigned assembly gives "null".
        if (assembly.GetName().GetPublicKeyToken() != null && assembly.GetName().GetPublicKeyToken().Length != 0)
        {
          publicTokenText.Append("{");
          foreach (byte this_byte in assembly.GetName().GetPublicKeyToken())
          {
            publicTokenText.Append(this_byte);
            publicTokenText.Append("|");
          }
          publicTokenText.Remove(publicTokenText.Length - 1, 1);
          publicTokenText.Append("}");
        }
        else
        {
          publicTokenText.Append("null");
        }
        toolNode.SetAttribute("PublicKeyToken", publicTokenText.ToString());
      }
      catch (Exception ex)
      {
        EventLogHelper.WriteError("Cannot create too node!", ex);
      }
    }
    #endregion Report creation

    /// <summary>
    /// Create the instance of report renderer.
    /// </summary>
    private void GetRenderClasses()
    {
      // get report renderer instance
      m_ReportRenderer = m_ConfigurationSpecial.ReportRenderer;
      if (m_ReportRenderer == null)
      {
        m_ReportRenderer = new DefaultReportRenderer();
      }
    }

    private void GetAppConfigData()
    {
      NameValueCollection appConfigData = ConfigurationManager.GetSection("Siemens.Automation.Diagnostics") as NameValueCollection;

      if (appConfigData != null)
      {
        string numberOfReports = appConfigData.Get("NumberOfReportsToKeep");
        if (numberOfReports != null && numberOfReports.Length > 0)
        {
          // TryParse sets the out value to 0 when parsing fails, so the fallback has to be
          // assigned again.
          if (!int.TryParse(numberOfReports, NumberStyles.Integer, CultureInfo.InvariantCulture, out m_NumberOfReportsToKeep))
          {
            m_NumberOfReportsToKeep = m_NumberOfReportsToKeepFallback;
          }
        }
        else
        {
          m_NumberOfReportsToKeep = m_NumberOfReportsToKeepFallback;
        }
      }
      else
      {
        m_NumberOfReportsToKeep = m_NumberOfReportsToKeepFallback;
      }

      // Compute the correct report folder
      if (m_ReportFolder == null || m_ReportFolder.Length == 0)
      {
        bool valueSet = false;

        if (appConfigData != null)
        {
          string reportPath = appConfigData.Get("ReportFolder");
          if (reportPath != null && reportPath.Length > 0)
          {
            //Compute correct folder hierarchy
            m_BaseFolder = appConfigData.Get("SpecialFolderBase");
            if (m_BaseFolder != null && m_BaseFolder.Length > 0)
            {
              try
              {
                // The name is parsed without regard to case. An unknown name throws
                // ArgumentException, which falls through to the EnvironmentBase setting.
                Environment.SpecialFolder baseFolder = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), m_BaseFolder, true);
                m_BaseFolder = Environment.GetFolderPath(baseFolder);
                m_BaseFolder = Path.Combine(m_BaseFolder, reportPath);
                m_BaseFolder = Path.Combine(m_BaseFolder, Assembly.GetExecutingAssembly().GetName().Version.ToString());

                //create GUID folder
                m_ReportFolder = Path.Combine(m_BaseFolder, Guid.ToString("D", CultureInfo.InvariantCulture));
                valueSet = true;
              }
              catch (FormatException)
              {
                //ignore and check the next one
                valueSet = false;
              }
              catch (ArgumentException)
              {
                //ignore and check the next one
                valueSet = false;
              }
            }
            else
            {
              valueSet = false;
            }

            if (!valueSet)
            {
              m_BaseFolder = appConfigData.Get("EnvironmentBase");
              if (m_BaseFolder != null && m_BaseFolder.Length > 0)
              {
                m_BaseFolder = Environment.GetEnvironmentVariable(m_BaseFolder);
                if (m_BaseFolder != null && m_BaseFolder.Length > 0)
                {
                  m_BaseFolder = Path.Combine(m_BaseFolder, Assembly.GetExecutingAssembly().GetName().Version.ToString());
                  reportPath = Path.Combine(m_BaseFolder, Guid.ToString("D", CultureInfo.InvariantCulture));
                  //create GUID folder
                  m_ReportFolder = Path.Combine(m_BaseFolder, reportPath);
                  valueSet = true;
                }
              }
            }
          }
          else
          {
            valueSet = false;
          }
        }

        if (valueSet == false)
        {
          //Default
          m_BaseFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
          m_BaseFolder = Path.Combine(m_BaseFolder, "Siemens", "Automation", "Diagnostics");
          m_BaseFolder = Path.Combine(m_BaseFolder, Assembly.GetExecutingAssembly().GetName().Version.ToString());

          //create GUID folder
          m_ReportFolder = Path.Combine(m_BaseFolder, Guid.ToString("D", CultureInfo.InvariantCulture));
        }
      }
    }

    /// <summary>
    /// Check if the report folder needs to be created.
    /// </summary>
    /// <returns>True if the folder was successfully created, otherwise false.</returns>
    public bool InitReportFilesAndFolders()
    {
      // Can be called again safely. After the first success it returns true and changes nothing.
      if (m_ReportFoldersCreated)
      {
        return true;
      }

      // set ReportFolder attribute in report to tell user where to find the error report files
      m_ReportCollectNode.SetAttribute("ReportFolderPath", m_ReportFolder);
      m_ReportLogNode.SetAttribute("ReportFolderPath", m_ReportFolder);

      // Reports success whenever a folder path exists. A failure creating a directory throws
      // instead of returning false.
      m_ReportFoldersCreated = (m_ReportFolder != null);

      if (m_ReportFoldersCreated)
      {
        Directory.CreateDirectory(m_TempFolder);
        Directory.CreateDirectory(m_HtmlFolder);
        // Lists the placeholder main page and selects the renderer. Until this runs,
        // HtmlParentFile returns null.
        InitHtmlFiles();
        GetRenderClasses();
      }

      return m_ReportFoldersCreated;
    }

    /// <summary>
    /// Sets the report dirty flag.
    /// </summary>
    public void SetDirtyFlag()
    {
      m_IsDirty = true;
    }

    /// <summary>
    /// Hooks the User Changes events to exclude certain elements from rendering and saving.
    /// </summary>
    /// <param name="handle">If a handle is needed or not.</param>
    public void HandleUserChanges(bool handle)
    {
      if (handle)
      {
        // NodeChanging and NodeRemoving mark the report dirty, so the next page access renders
        // again. Inserted nodes are not watched.
        m_ReportCollectDoc.NodeChanging += new XmlNodeChangedEventHandler(ReportCollectDoc_DomChanged);
        m_ReportCollectDoc.NodeRemoving += new XmlNodeChangedEventHandler(ReportCollectDoc_DomChanged);
      }
      else
      {
        // Removal with a new delegate works because delegates compare equal by target and method.
        m_ReportCollectDoc.NodeChanging -= new XmlNodeChangedEventHandler(ReportCollectDoc_DomChanged);
        m_ReportCollectDoc.NodeRemoving -= new XmlNodeChangedEventHandler(ReportCollectDoc_DomChanged);
      }
    }
    #region Save

    /// <summary>
    /// Saves the collected data into xml file.
    /// </summary>
    public void SaveCollectedData()
    {
      try
      {
        StreamWriter swSave = new StreamWriter(m_ReportFileSave, false, Encoding.UTF8);
        m_ReportCollectDoc.Save(swSave);
        swSave.Close();
      }
      catch (Exception ex)
      {
        EventLogHelper.WriteError("Error saving the collected data!", ex);
      }
    }

    /// <summary>
    /// Saves the collected data into xml error report file.
    /// </summary>
    public void SaveErrorReport()
    {
      try
      {
        // Works on a clone, so stripping excluded plug-ins affects only the sendable file. The
        // in-memory document and the full saved copy keep everything.
        XmlDocument send = (XmlDocument)m_ReportCollectDoc.Clone();
        RemoveExcludedNodes(send);

        StreamWriter swSend = new StreamWriter(m_ReportFileSend, false, Encoding.UTF8);
        send.Save(swSend);
        swSend.Close();
      }
      catch (Exception ex)
      {
        EventLogHelper.WriteError("Error saving the collected data!", ex);
      }
    }

    /// <summary>
    /// Saves the collected data into xml error log file.
    /// </summary>
    public void SaveLogFile()
    {
      try
      {
        StreamWriter swLog = new StreamWriter(m_ReportFileLog, false, Encoding.UTF8);
        // Syncs the plug-in nodes into the log document before it is written. Moving this after
        // Save would write stale plug-in data.
        CheckLogFile();
        m_ReportLogDoc.Save(swLog);
        swLog.Close();
      }
      catch (Exception ex)
      {
        EventLogHelper.WriteError("Error saving the collected data!", ex);
      }
    }
    #endregion Save

    #region UserAttachmentPlugIn processing
    /// <summary>
    /// Stores one file in <see cref="AttachmentFolder"/> and returns it.
    /// </summary>
    /// <param name="file">Absolute path to file. Must not be null. </param>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="file"/> is null.</exception>
    /// <exception cref="ArgumentException">Parameter <paramref name="file"/> is empty.</exception>      
    public void AddAttachment(string file)
    {
      if (file == null)   throw new ArgumentNullException("file", "Value must not be null");
      if (file.Length == 0) throw new ArgumentException("String must not be empty", "file");

      AddAttachment(new string[] { file });
    }

    /// <summary>
    /// Stores files in <see cref="AttachmentFolder"/> and returns them all.
    /// </summary>
    /// <param name="fileNames">Values must not be null or contain null values and must also not be of length 0 </param>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="fileNames"/> is null.</exception>
    public void AddAttachment(string[] fileNames)
    {
      if (fileNames == null) throw new ArgumentNullException("files", "Value must not be null");

      //Attachment already there?
      CheckUserAttachmentPlugIn();

      if (m_UserPlugInNode != null)
      {
        Hashtable p = CheckFiles(fileNames);
        CreateChildNodes(p, m_UserPlugInNode, m_UserAttachmentDataItem, "User attached", false);

        //Remove old Plugin info as it may not contain the correct attachments any more.
        m_PlugInInfos.Remove(m_UserPlugInInfo);
        m_UserPlugInInfo = new PlugInInfo(m_UserPlugInNode);

        IPlugInDescription plugInDescription = null;

        try
        {
          // Load the assembly explicitly from the currently executing assembly.
          Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(m_UserAttachmentPlugInAssemblyName));

          // Get an instance of the plug in description.
          plugInDescription = assembly.CreateInstance(m_UserAttachmentPlugInClassName) as IPlugInDescription;
        }
        catch (FileNotFoundException)
        {
          // Ignore plug in not found because would not be a critical error but need to remark
          // that something went wrong.
        }

        if (plugInDescription != null)
        {
          m_UserPlugInInfo.PlugInDescription = plugInDescription;
        }

        m_PlugInInfos.Add(m_UserPlugInInfo);

        // Each change is written to disk at once, so the saved files match the document even if
        // the process stops afterwards.
        SaveErrorReport();  // new plugin with attachment
        SaveCollectedData();
        AddAttachment(m_UserPlugInInfo.Attachments);
        SetDirtyFlag();
      }
    }

    /// <summary>
    /// Adds the dynamically attached files to all attachments of the report.
    /// </summary>
    /// <param name="attachment">The attachments to add.</param>
    private void AddAttachment(IAttachmentInfo attachment)
    {
      if (attachment != null)
      {
        m_Attachments.Add(attachment);
      }
    }

    /// <summary>
    /// Adds the dynamically attached files to all attachments of the report.
    /// </summary>
    /// <param name="attachments">The attachments to add.</param>
    public void AddAttachment(Collection<IAttachmentInfo> attachments)
    {
      if (attachments != null)
      {
        foreach (IAttachmentInfo info in attachments)
        {
          m_Attachments.Add(info);
        }
      }
    }
    #endregion UserAttachmentPlugIn

    #region ConfigurationDynamicAttachmentPlugIn processing

    /// <summary>
    /// Stores one file in <see cref="AttachmentFolder"/> and returns it.
    /// </summary>
    /// <param name="file">Absolute path to file. Must not be null. </param>
    /// <param name="excluded">Specifies if the file will be send or not.</param>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="file"/> is null.</exception>
    /// <exception cref="ArgumentException">Parameter <paramref name="file"/> is empty.</exception>      
    public void AddConfiguredAttachmentDynamic(string file, bool excluded)
    {
      if (file == null) throw new ArgumentNullException("file", "Value must not be null");
      if (file.Length == 0) throw new ArgumentException("String must not be empty", "file");

      List<string> fileNames = new List<string>(1);
      fileNames.Add(file);
      AddConfiguredAttachmentDynamic(fileNames, excluded);
    }

    /// <summary>
    /// Stores files in <see cref="AttachmentFolder"/> and returns them all.
    /// </summary>
    /// <param name="fileNames">Values must not be null or contain null values and must also not be of length 0 </param>
    /// <param name="excluded">Specifies if the file will be send or not.</param>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="fileNames"/> is null.</exception>
    public void AddConfiguredAttachmentDynamic(List<string> fileNames, bool excluded)
    {
      if (fileNames == null) throw new ArgumentNullException("files", "Value must not be null");

      //Attachment already there?
      CheckConfigurationDynamicPlugIn();

      if (m_ConfigurationDynamicPlugInNode != null)
      {
        XmlNodeList attachments = m_ConfigurationDynamicPlugInNode.SelectNodes("adr:Attachments/adr:Attachment", XmlNamespaceManagerReport);
        XmlNodeList dataItems = m_ConfigurationDynamicPlugInNode.SelectNodes("adr:Data/adr:Item/adr:Property", XmlNamespaceManagerReport);
        List<XmlElement> oldAttachments = new List<XmlElement>(attachments.Cast<XmlElement>());
        List<XmlElement> oldDataItems = new List<XmlElement>(dataItems.Cast<XmlElement>());

        // The dynamic set is replaced as a whole, not extended. Each earlier copy in the
        // attachment folder is deleted and its Attachment node and matching Property node are
        // removed before the new list is added.
        foreach (XmlElement attachment in oldAttachments)
        {
          // Remove attachment file first
          string fileName = attachment.GetAttribute("FileName");
          string filePath = attachment.GetAttribute("FilePath");
          string shortFileName = Path.Combine(filePath, fileName);
          // File.Delete does not throw when the file does not exist, so an attachment that was
          // never copied is harmless here.
          File.Delete(shortFileName);

          // Remove attachment node
          attachment.ParentNode.RemoveChild(attachment);

          // Remove data node
          fileName = attachment.GetAttribute("FileName");
          filePath = attachment.GetAttribute("FilePath");
          shortFileName = Path.Combine(filePath, fileName);

          foreach (XmlElement dataItem in oldDataItems)
          {
            string dataItemValue = dataItem.GetAttribute("Value");

            // A Property node matches when its Value equals the combined path. Only the first
            // match is removed.
            if (dataItemValue == shortFileName)
            {
              dataItem.ParentNode.RemoveChild(dataItem);
              break;
            }
          }
        }

        // Unlike CheckFiles, this only reserves unique target names and copies nothing. The files
        // reach the attachment folder later, in CopyDynamicFiles.
        Hashtable p = CheckDynamicFileNames(fileNames);
        CreateChildNodes(p, m_ConfigurationDynamicPlugInNode, m_ConfigurationAttachmentDataItem, "configured attachment dynamic", excluded);

        //Remove old Plugin info as it may not contain the correct attachments any more.
        m_PlugInInfos.Remove(m_ConfigurationDynamicPlugInInfo);
        m_ConfigurationDynamicPlugInInfo = new PlugInInfo(m_ConfigurationDynamicPlugInNode);

        IPlugInDescription plugInDescription = null;

        try
        {
          // Load the assembly explicitly from the currently executing assembly.
          Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(m_ConfigurationAttachmentDynamicPlugInAssemblyName));

          // Get an instance of the plug in description.
          plugInDescription = assembly.CreateInstance(m_ConfigurationAttachmentDynamicPlugInClassName) as IPlugInDescription;
        }
        catch (FileNotFoundException)
        {
          // Ignore plug in not found because would not be a critical error but need to remark
          // that something went wrong.
        }

        if (plugInDescription != null)
        {
          m_ConfigurationDynamicPlugInInfo.PlugInDescription = plugInDescription;
        }

        m_PlugInInfos.Add(m_ConfigurationDynamicPlugInInfo);

        SaveErrorReport();  // new plugin with attachment
        SaveCollectedData();
        SaveLogFile();

        AddAttachment(m_ConfigurationDynamicPlugInInfo.Attachments);
      }
    }
    #endregion ConfigurationDynamicAttachmentPlugIn processing

    #region ConfigurationStaticAttachmentPlugIn processing
    /// <summary>
    /// Stores one file in <see cref="AttachmentFolder"/> and returns it.
    /// </summary>
    /// <param name="file">Absolute path to file. Must not be null. </param>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="file"/> is null.</exception>
    /// <exception cref="ArgumentException">Parameter <paramref name="file"/> is empty.</exception>          
    public void AddConfiguredAttachmentStatic(string file)
    {
      if (file == null) throw new ArgumentNullException("file", "Value must not be null");
      if (file.Length == 0) throw new ArgumentException("String must not be empty", "file");

      AddConfiguredAttachmentStatic(new string[] { file });
    }

    /// <summary>
    /// Stores files in <see cref="AttachmentFolder"/> and returns them all.
    /// </summary>
    /// <param name="fileNames">Values must not be null or contain null values and must also not be of length 0 </param>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="fileNames"/> is null.</exception>
    public void AddConfiguredAttachmentStatic(string[] fileNames)
    {
      if (fileNames == null) throw new ArgumentNullException("files", "Value must not be null");

      //Attachment already there?
      CheckConfigurationStaticPlugIn();

      if (m_ConfigurationStaticPlugInNode != null)
      {
        Hashtable p = CheckFiles(fileNames);
        CreateChildNodes(p, m_ConfigurationStaticPlugInNode, m_ConfigurationAttachmentDataItem, "configured attachment static", false);

        //Remove old Plugin info as it may not contain the correct attachments any more.
        m_PlugInInfos.Remove(m_ConfigurationStaticPlugInInfo);
        m_ConfigurationStaticPlugInInfo = new PlugInInfo(m_ConfigurationStaticPlugInNode);

        IPlugInDescription plugInDescription = null;

        try
        {
          // Load the assembly explicitly from the currently executing assembly.
          Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(m_ConfigurationAttachmentStaticPlugInAssemblyName));

          // Get an instance of the plug in description.
          plugInDescription = assembly.CreateInstance(m_ConfigurationAttachmentStaticPlugInClassName) as IPlugInDescription;
        }
        catch (FileNotFoundException)
        {
          // Ignore plug in not found because would not be a critical error but need to remark
          // that something went wrong.
        }

        if (plugInDescription != null)
        {
          m_ConfigurationStaticPlugInInfo.PlugInDescription = plugInDescription;
        }

        m_PlugInInfos.Add(m_ConfigurationStaticPlugInInfo);

        SaveErrorReport();  // new plugin with attachment
        SaveCollectedData();
        SaveLogFile();

        AddAttachment(m_ConfigurationStaticPlugInInfo.Attachments);
      }
    }
    #endregion ConfigurationStaticAttachmentPlugIn processing

    #region HTML Rendering

    public void CopyDynamicFiles(bool excluded)
    {
      if (m_ConfigurationDynamicPlugInNode != null)
      {
        // Needed for later report files iteration
        if (m_IsDirty || m_HtmlReportFiles.Count == 1)
        {
          RenderHtmlFiles();
        }

        XmlNodeList attachments = m_ConfigurationDynamicPlugInNode.SelectNodes("adr:Attachments/adr:Attachment", XmlNamespaceManagerReport);
        // When the number of rendered pages differs from the number of dynamic attachments, every
        // file now in the HTML folder is registered again as a dynamic attachment. The attachment
        // list is then read again, because that call replaces the attachment nodes.
        if (m_HtmlReportFiles.Count != attachments.Count)
        {
          List<string> reportFiles = FileHelper.GetFiles(HtmlFolder);
          AddConfiguredAttachmentDynamic(reportFiles, excluded);

          attachments = m_ConfigurationDynamicPlugInNode.SelectNodes("adr:Attachments/adr:Attachment", XmlNamespaceManagerReport);
        }

        foreach (XmlElement attachment in attachments)
        {
          string fileNameOriginal = attachment.GetAttribute("OriginalName");
          string filePathOriginal = attachment.GetAttribute("OriginalPath");

          string shortFileNameOriginal = Path.Combine(filePathOriginal, fileNameOriginal);

          // Remove destination report (send) file first
          string fileNameDestination = attachment.GetAttribute("FileName");
          string filePathDestination = attachment.GetAttribute("FilePath");
          string shortFileNameDestination = Path.Combine(filePathDestination, fileNameDestination);

          File.Delete(shortFileNameDestination);

          // Copy render output to destination folder
          string attachmentExcluded = attachment.GetAttribute("Excluded");
          // Excluded files are not copied, but their destination was already deleted above. An
          // excluded attachment therefore never remains in the attachment folder.
          bool excludedFromSending = String.Equals(attachmentExcluded, "true", StringComparison.InvariantCultureIgnoreCase);
          if (!excludedFromSending && File.Exists(shortFileNameOriginal))
          {
            File.Copy(shortFileNameOriginal, shortFileNameDestination, true);
          }
        }
      }
    }

    public string[] GetHtmlFileNames()
    {
      // Index 0 is the main page and the plug-in pages follow by position. For example, two
      // plug-ins give the main page, PlugIn0.html and PlugIn1.html. This needs InitHtmlFiles to
      // have run.
      string[] fileArray = new string[m_PlugInInfos.Count + 1];

      fileArray[0] = m_HtmlReportFiles[0];
      for (int i = 0; i < m_PlugInInfos.Count; i++)
      {
        string fileName = "PlugIn" + (i).ToString() + ".html";
        string filePath = Path.Combine(HtmlFolder, fileName);
        fileArray[i + 1] = filePath;
      }
      return fileArray;
    }
    #endregion HTML Rendering

    #region Helpers

    private void ReportCollectDoc_DomChanged(object sender, XmlNodeChangedEventArgs e)
    {
      SetDirtyFlag();
    }

    /// <summary>
    /// Removes all XML nodes of plug ins which are declared as excluded.
    /// </summary>
    /// <param name="document">The report document to clean up.</param>
    private void RemoveExcludedNodes(XmlDocument document)
    {
      // Only excluded plug-ins are stripped, and they lose Data, Attachments, Warning, Error and
      // Custom. The PlugIn element, its attributes and its Name child remain.
      XmlNode plugIns = document.SelectSingleNode("adr:ErrorReport/adr:Report/adr:PlugIns", XmlNamespaceManagerReport);
      if (plugIns != null)
      {
        foreach (XmlNode plugIn in plugIns.ChildNodes)
        {
          string excluded = ((XmlElement)plugIn).GetAttribute("Excluded");
          if (excluded != null)
          {
            bool success = string.Equals(excluded, "true", StringComparison.InvariantCultureIgnoreCase);
            if (success)
            {
              XmlNode toBeRemoved = null;

              toBeRemoved = plugIn.SelectSingleNode("adr:Data", XmlNamespaceManagerReport);
              if (toBeRemoved != null)
              {
                plugIn.RemoveChild(toBeRemoved);
              }

              toBeRemoved = plugIn.SelectSingleNode("adr:Attachments", XmlNamespaceManagerReport);
              if (toBeRemoved != null)
              {
                plugIn.RemoveChild(toBeRemoved);
              }

              toBeRemoved = plugIn.SelectSingleNode("adr:Warning", XmlNamespaceManagerReport);
              if (toBeRemoved != null)
              {
                plugIn.RemoveChild(toBeRemoved);
              }

              toBeRemoved = plugIn.SelectSingleNode("adr:Error", XmlNamespaceManagerReport);
              if (toBeRemoved != null)
              {
                plugIn.RemoveChild(toBeRemoved);
              }

              toBeRemoved = plugIn.SelectSingleNode("adr:Custom", XmlNamespaceManagerReport);
              if (toBeRemoved != null)
              {
                plugIn.RemoveChild(toBeRemoved);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks if the given files names are valid and creates a new hash table containing the actual
    /// file path at the files location and the requested files path as value to be later stored in 
    /// report.
    /// </summary>
    /// <param name="fileNames">The selected files.</param>
    /// <returns>Hashtable with existing files.</returns>
    private Hashtable CheckFiles(string[] fileNames)
    {
      Hashtable files = new Hashtable(fileNames.Length);

      foreach (string oneFile in fileNames)
      {
        // Files that do not exist are skipped without a log entry. A failed copy is logged, and
        // that file is left out of the result.
        if (File.Exists(oneFile))
        {
          try
          {
            // The copy keeps only the file name. Two sources with the same name, such as two
            // "log.txt" from different folders, would collide without the unique-name step below.
            string destFile = Path.Combine(AttachmentFolder, Path.GetFileName(oneFile));

            // Reason for double entries: Sometimes there was a file copy error/exception due
            // to mulitple threads of remote file watcher verifying in parallel if new files 
            // exist. As a result, each file was uploaded multiple times to the server.
            destFile = FileHelper.GetUniqueFileName(destFile, AttachmentFolder);

            File.Copy(oneFile, destFile);
            // The key is the copy in the attachment folder and the value is the original path.
            // CreateChildNodes writes the value as the data Property and as
            // OriginalName/OriginalPath.
            files.Add(destFile, oneFile);
          }
          catch (Exception writeEx)
          {
            EventLogHelper.WriteError("AddAttachment " + oneFile, writeEx);
          }
        }
      }
      return files;
    }

    /// <summary>
    /// Checks if the given files names are valid and creates a new hash table containing the actual
    /// file path at the files location and the requested files path as value to be later stored in 
    /// report.
    /// </summary>
    /// <param name="fileNames">The selected dynamic generated files.</param>
    /// <returns>Hashtable with dynamically generated files.</returns>
    private Hashtable CheckDynamicFileNames(List<string> fileNames)
    {
      Hashtable files = new Hashtable(fileNames.Count);

      foreach (string fileName in fileNames)
      {
        try
        {
          string destFile = Path.Combine(AttachmentFolder, Path.GetFileName(fileName));

          // Reason for double entries: Sometimes there was a file copy error/exception due
          // to mulitple threads of remote file watcher verifying in parallel if new files 
          // exist. As a result, each file was uploaded multiple times to the server.
          destFile = FileHelper.GetUniqueFileName(destFile, AttachmentFolder);
          // Hashtable.Add throws on a duplicate key. This is caught and logged, so that file is
          // left out.
          files.Add(destFile, fileName);
        }
        catch (Exception writeEx)
        {
          EventLogHelper.WriteError("CheckDynamicFileNames " + fileName, writeEx);
        }
      }
      return files;
    }

    /// <summary>
    /// Checks if the user PlugIn node already exists inside the report and if its Plugin 
    /// information is set correctly. 
    /// </summary>
    private void CheckUserAttachmentPlugIn()
    {
      if (m_UserPlugInNode == null)
      {
        m_UserPlugInNode = CreatePlugInNode(m_UserAttachmentPlugInClassName, m_UserAttachmentPlugInAssemblyName, m_UserAttachmentDataItem, Path.GetFileName(m_ConfigurationSpecial.ConfigurationFile));
      }
      else
      {
        if (m_UserPlugInInfo != null)
        {
          // Removes the earlier attachments of this plug-in from the report list before the
          // rebuilt info adds them again, so no attachment is listed twice.
          foreach (IAttachmentInfo info in m_UserPlugInInfo.Attachments)
          {
            // Do not allow attachment duplication of the same attachment.
            if (m_Attachments.Contains(info))
            {
              m_Attachments.Remove(info);
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks if the configured attachment dynamic PlugIn node already exists inside the report and if its Plugin 
    /// information is set correctly. 
    /// </summary>
    private void CheckConfigurationDynamicPlugIn()
    {
      if (m_ConfigurationDynamicPlugInNode == null)
      {
        m_ConfigurationDynamicPlugInNode = CreatePlugInNode(m_ConfigurationAttachmentDynamicPlugInClassName, m_ConfigurationAttachmentDynamicPlugInAssemblyName, m_ConfigurationAttachmentDataItem, Path.GetFileName(m_ConfigurationSpecial.ConfigurationFile));
      }
      else
      {
        if (m_ConfigurationDynamicPlugInInfo != null)
        {
          foreach (IAttachmentInfo info in m_ConfigurationDynamicPlugInInfo.Attachments)
          {
            // Do not allow attachment duplication of the same attachment.
            if (m_Attachments.Contains(info))
            {
              m_Attachments.Remove(info);
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks if the configured attachment static PlugIn node already exists inside the report and if its Plugin 
    /// information is set correctly. 
    /// </summary>
    private void CheckConfigurationStaticPlugIn()
    {
      if (m_ConfigurationStaticPlugInNode == null)
      {
        m_ConfigurationStaticPlugInNode = CreatePlugInNode(m_ConfigurationAttachmentStaticPlugInClassName, m_ConfigurationAttachmentStaticPlugInAssemblyName, m_ConfigurationAttachmentDataItem, Path.GetFileName(m_ConfigurationSpecial.ConfigurationFile));
      }
      else
      {
        if (m_ConfigurationStaticPlugInInfo != null)
        {
          foreach (IAttachmentInfo info in m_ConfigurationStaticPlugInInfo.Attachments)
          {
            // Do not allow attachment duplication of the same attachment.
            if (m_Attachments.Contains(info))
            {
              m_Attachments.Remove(info);
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks if the all chosen PlugIns are stored inside report log.
    /// </summary>
    private void CheckLogFile()
    {
      string search = null;
      XmlNode xmlPlugIn = null;

      // The log document must already contain PlugIns/Collect under Report for the lookups below
      // to find a parent.
      XmlNode plugInNode = m_ReportLogNode.SelectSingleNode("adr:PlugIns/adr:Collect", XmlNamespaceManagerReport);
      // clear user attachment plug in
      if (m_UserPlugInNode != null)
      {
        // Removes any earlier copy of this plug-in from the log so repeated saves do not add
        // duplicates.
        search = string.Format(CultureInfo.InvariantCulture, "adr:PlugIn[@ClassName='{0}']", m_UserAttachmentPlugInClassName);
        xmlPlugIn = plugInNode.SelectSingleNode(search, XmlNamespaceManagerReport);
        if (xmlPlugIn != null)
        {
          plugInNode.RemoveChild(xmlPlugIn);
        }
        // The node belongs to the collect document, so it has to be imported before it can be
        // appended to the log document. The user plug-in is copied in full, with its data and
        // attachments.
        XmlNode importedUserPlugInNode = m_ReportLogDoc.ImportNode(m_UserPlugInNode, true);
        plugInNode.AppendChild(importedUserPlugInNode);
        xmlPlugIn = null;
      }

      // clear configured attachment dynamic plug in
      if (m_ConfigurationDynamicPlugInNode != null)
      {
        search = string.Format(CultureInfo.InvariantCulture, "adr:PlugIn[@ClassName='{0}']", m_ConfigurationAttachmentDynamicPlugInClassName);
        xmlPlugIn = plugInNode.SelectSingleNode(search, XmlNamespaceManagerReport);
        if (xmlPlugIn != null)
        {
          plugInNode.RemoveChild(xmlPlugIn);
        }

        XmlNode importedConfigurationDynamicPlugInNode = m_ReportLogDoc.ImportNode(m_ConfigurationDynamicPlugInNode, true);
        // For configured plug-ins, the log copy keeps the plug-in description but drops the Data
        // and Attachments children.
        xmlPlugIn = importedConfigurationDynamicPlugInNode.SelectSingleNode("adr:Data", XmlNamespaceManagerReport);
        if (xmlPlugIn != null)
        {
          importedConfigurationDynamicPlugInNode.RemoveChild(xmlPlugIn);
        }
        xmlPlugIn = importedConfigurationDynamicPlugInNode.SelectSingleNode("adr:Attachments", XmlNamespaceManagerReport);
        if (xmlPlugIn != null)
        {
          importedConfigurationDynamicPlugInNode.RemoveChild(xmlPlugIn);
        }

        plugInNode.AppendChild(importedConfigurationDynamicPlugInNode);
        xmlPlugIn = null;
      }

      // clear configured attachment static plug in
      if (m_ConfigurationStaticPlugInNode != null)
      {
        search = string.Format(CultureInfo.InvariantCulture, "adr:PlugIn[@ClassName='{0}']", m_ConfigurationAttachmentStaticPlugInClassName);
        xmlPlugIn = plugInNode.SelectSingleNode(search, XmlNamespaceManagerReport);
        if (xmlPlugIn != null)
        {
          plugInNode.RemoveChild(xmlPlugIn);
        }

        XmlNode importedConfigurationStaticPlugInNode = m_ReportLogDoc.ImportNode(m_ConfigurationStaticPlugInNode, true);
        xmlPlugIn = importedConfigurationStaticPlugInNode.SelectSingleNode("adr:Data", XmlNamespaceManagerReport);
        if (xmlPlugIn != null)
        {
          importedConfigurationStaticPlugInNode.RemoveChild(xmlPlugIn);
        }
        xmlPlugIn = importedConfigurationStaticPlugInNode.SelectSingleNode("adr:Attachments", XmlNamespaceManagerReport);
        if (xmlPlugIn != null)
        {
          importedConfigurationStaticPlugInNode.RemoveChild(xmlPlugIn);
        }

        plugInNode.AppendChild(importedConfigurationStaticPlugInNode);
        xmlPlugIn = null;
      }
    }

    /// <summary>
    /// Creates the PlugIn node.
    /// </summary>
    /// <param name="className">Name of the PlugIn class.</param>
    /// <param name="assemblyName">The assembly name.</param>
    /// <param name="nameOfDataItem">The name of the data item.</param>
    /// <param name="origin">Where the plugin info was originated</param>
    /// <returns>The created PlugIn node.</returns>
    private XmlNode CreatePlugInNode(string className, string assemblyName, string nameOfDataItem, string origin)
    {
      XmlNode plugIns = m_ReportCollectNode.SelectSingleNode("adr:PlugIns", XmlNamespaceManagerReport);
      XmlElement plugInNode = null;

      if (plugIns == null)
      {
        plugIns = m_ReportCollectDoc.CreateElement("PlugIns", XmlNamespaces.ReportNamespace);
        m_ReportCollectNode.AppendChild(plugIns);
      }

      plugInNode = m_ReportCollectDoc.CreateElement("PlugIn", XmlNamespaces.ReportNamespace);
      plugIns.AppendChild(plugInNode);
      plugInNode.SetAttribute("ClassName", className);
      plugInNode.SetAttribute("AssemblyName", assemblyName);
      // The PlugIn element starts with Excluded "false" in lower case. RemoveExcludedNodes strips
      // only plug-ins whose value equals "true", ignoring case.
      plugInNode.SetAttribute("Excluded", bool.FalseString.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
      plugInNode.SetAttribute("Origin", origin);

      XmlElement pluginName = m_ReportCollectDoc.CreateElement("Name", XmlNamespaces.ReportNamespace);
      plugInNode.AppendChild(pluginName);

      try
      {
        // The name is resolved against the current directory. If the assembly is missing, the Name
        // element stays without attributes and the plug-in is still added.
        Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyName));
        string pluginNameValue = assembly.GetName().Name;
        pluginName.SetAttribute("Name", pluginNameValue);

        string versionValue = null;
        if (assembly.GetName().Version != null)
        {
          versionValue = assembly.GetName().Version.ToString();
        }
        pluginName.SetAttribute("Version", versionValue);

        string culture = assembly.GetName().CultureInfo.NativeName;
        pluginName.SetAttribute("Culture", culture);

        string publicTokenValue = null;
        if (assembly.GetName().GetPublicKeyToken() != null)
        {
          publicTokenValue = assembly.GetName().GetPublicKeyToken().ToString();
        }
        else
        {
          publicTokenValue = "null";
        }

        pluginName.SetAttribute("PublicKeyToken", publicTokenValue);
      }
      catch (FileNotFoundException)
      {
        /*!
         * Ignore plug in not found because would not be a critical error but need to remark
         * that something went wrong.
         */
      }

      // Data/Item and Attachments are created empty here because CreateChildNodes looks them up by
      // these paths.
      XmlNode data = m_ReportCollectDoc.CreateElement("Data", XmlNamespaces.ReportNamespace);
      plugInNode.AppendChild(data);

      XmlElement dataItem = m_ReportCollectDoc.CreateElement("Item", XmlNamespaces.ReportNamespace);
      data.AppendChild(dataItem);
      dataItem.SetAttribute("Name", nameOfDataItem);

      XmlNode attachments = m_ReportCollectDoc.CreateElement("Attachments", XmlNamespaces.ReportNamespace);
      plugInNode.AppendChild(attachments);

      return plugInNode;
    }

    /// <summary>
    /// Creates the index node with all files of a plugin.
    /// </summary>
    /// <param name="files">The FileCollection containing the actual pathname and the filename</param>
    /// <param name="parent">The plugin root node.</param>
    /// <param name="itemName">The name of the data node.</param>
    /// <param name="purpose">The purpose of the plugin.</param>
    /// <param name="excluded">Specifies if the file will be send or not.</param>
    private void CreateChildNodes(Hashtable files, XmlNode parent, string itemName, string purpose, bool excluded)
    {
      // Relies on the structure built by CreatePlugInNode. Without it, the lookups return null.
      XmlNode data = parent.SelectSingleNode("adr:Data/adr:Item", XmlNamespaceManagerReport);
      XmlNode attachments = parent.SelectSingleNode("adr:Attachments", XmlNamespaceManagerReport);

      foreach (string s in files.Keys)
      {
        XmlElement dataProperty = m_ReportCollectDoc.CreateElement("Property", XmlNamespaces.ReportNamespace);
        data.AppendChild(dataProperty);
        dataProperty.SetAttribute("Name", itemName);
        dataProperty.SetAttribute("Value", (string)files[s]);

        XmlElement attachment = m_ReportCollectDoc.CreateElement("Attachment", XmlNamespaces.ReportNamespace);
        attachments.AppendChild(attachment);
        string fileName = Path.GetFileName(s);
        string filePath = Path.GetDirectoryName(s);
        attachment.SetAttribute("FileName", fileName);
        attachment.SetAttribute("FilePath", filePath);

        // Set original name/path, if original file available
        if (files[s] != null)
        {
          string originalFileName = Path.GetFileName((string)files[s]);
          string originalFilePath = Path.GetDirectoryName((string)files[s]);
          attachment.SetAttribute("OriginalName", originalFileName);
          attachment.SetAttribute("OriginalPath", originalFilePath);
        }
        // Writes "true" or "false" in lower case. CopyDynamicFiles compares this attribute without
        // regard to case.
        attachment.SetAttribute("Excluded", excluded.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
        attachment.SetAttribute("Purpose", purpose);
      }
    }

    private List<string> RenderHtmlFiles()
    {
      InitHtmlFiles();

      if (m_PlugInInfos != null)
      {
        // Renders from a clone with excluded plug-ins removed, so the pages show what would be
        // sent. The live document is left untouched.
        XmlDocument tempDoc = (XmlDocument)m_ReportCollectNode.OwnerDocument.Clone();
        RemoveExcludedNodes(tempDoc);

        XmlNamespaceManager namespaceManager = new XmlNamespaceManager(tempDoc.NameTable);
        namespaceManager.AddNamespace("adr", XmlNamespaces.ReportNamespace);

        XmlElement reportElement = (XmlElement)tempDoc.SelectSingleNode("adr:ErrorReport/adr:Report", namespaceManager);

        // The first list entry, set by InitHtmlFiles, names the main page. The renderer returns
        // the complete list of pages it wrote, and that list replaces the current one.
        string[] newFiles = ReportRendering.InternalCreateHtmlFiles(HtmlFolder, AttachmentBaseUrl, reportElement, m_HtmlReportFiles[0], false);

        m_HtmlReportFiles.Clear();
        m_HtmlReportFiles.AddRange(newFiles);
        // The dirty flag is cleared only after a successful render. If m_PlugInInfos is null, the
        // list keeps just the placeholder, so the next access tries again.
        m_IsDirty = false;
      }
      return m_HtmlReportFiles;
    }
    #endregion Helpers
  }
}
