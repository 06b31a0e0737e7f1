#region using directives

using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Xml;

using Siemens.Automation.Diagnostics.Common;
using Siemens.Automation.Diagnostics.Implementation;
using Siemens.Automation.Diagnostics.PlugIn.Mail.Private;
using ZipHelper = Siemens.Automation.Diagnostics.Implementation.ZipHelper;

#endregion

namespace Siemens.Automation.Diagnostics.PlugIn
{
  /// <summary>
  /// Implements the plug-in 'MailSender'.
  /// </summary>
  /// <example>
  /// <strong>Usage</strong>
  /// 
  /// <para>
  /// The following samples demonstrate use cases for mail creation. 
  /// </para>
  /// 
  /// <para>
  /// Create mail with zipped attachments using the user's email client:
  /// </para>
  /// <code>
  /// &lt;PlugIn Enable="yes" ClassType="Siemens.Automation.Diagnostics.PlugIn.MailSender"&gt;
  ///   &lt;Name Index="de"&gt;Mail-Senden&lt;/Name&gt;
  ///   &lt;Name Index="en"&gt;SendMail&lt;/Name&gt;
  ///   &lt;Command TimeOut="0"&gt;notepad.exe&lt;/Command&gt;
  ///   &lt;Initialization&gt;
  ///      &lt;adr:MailTo&gt;&lt;/adr:MailTo&gt;
  ///      &lt;adr:Subject&gt;Diagnosis with SendMail plug-in&lt;/adr:Subject&gt;
  ///   &lt;/Initialization&gt;
  /// &lt;/PlugIn&gt;
  /// </code>
  /// 
  /// <para>
  /// Create mail with zipped report:
  /// </para>
  /// <code>
  /// &lt;PlugIn Enable="yes" ClassType="Siemens.Automation.Diagnostics.PlugIn.MailSender"&gt;
  ///   &lt;Name Index="de"&gt;Mail-Senden&lt;/Name&gt;
  ///   &lt;Name Index="en"&gt;SendMail&lt;/Name&gt;
  ///   &lt;Initialization&gt;
  ///     &lt;adr:MailTo&gt;&lt;/adr:MailTo&gt;
  ///     &lt;adr:Subject&gt;Diagnosis with SendMail plug-in&lt;/adr:Subject&gt;
  ///     &lt;adr:ZipSettings ZipAttachments="true"&gt;&lt;/adr:ZipSettings&gt;
  ///   &lt;/Initialization&gt;
  /// &lt;/PlugIn&gt;
  /// </code>
  /// 
  /// <para>
  /// Send all attachments as separate attachments:
  /// </para>
  /// <code>
  /// &lt;PlugIn Enable="yes" ClassType="Siemens.Automation.Diagnostics.PlugIn.MailSender"&gt;
  ///   &lt;Name Index="de"&gt;Mail-Senden&lt;/Name&gt;
  ///   &lt;Name Index="en"&gt;SendMail&lt;/Name&gt;
  ///   &lt;Initialization&gt;
  ///     &lt;adr:MailTo&gt;&lt;/adr:MailTo&gt;
  ///     &lt;adr:Subject&gt;Diagnosis with SendMail plug-in&lt;/adr:Subject&gt;
  ///     &lt;adr:ZipSettings ZipAttachments="false"&gt;&lt;/adr:ZipSettings&gt;
  ///   &lt;/Initialization&gt;
  /// &lt;/PlugIn&gt;
  /// </code>
  /// 
  /// <para>
  /// Create mail with zipped report and filters applied:
  /// </para>
  /// <code>
  /// &lt;PlugIn ClassType="Siemens.Automation.Diagnostics.PlugIn.MailSender" Name="SendMail" Enable="yes"&gt;
  ///   &lt;Initialization&gt;
  ///     &lt;adr:MailTo&gt;&lt;/adr:MailTo&gt;
  ///     &lt;adr:Subject&gt;Diagnosis with SendMail plug-in&lt;/adr:Subject&gt;
  ///     &lt;adr:ZipSettings ZipAttachments="true"&gt;
  ///     &lt;/adr:ZipSettings&gt;
  ///   &lt;/Initialization&gt;
  ///   &lt;ReportConfiguration&gt;&lt;X xmlns=""&gt; meta\diagnostics\reportsettings\reportconfigurationxpath.xml&lt;/X&gt;&lt;/ReportConfiguration&gt;
  /// &lt;/PlugIn&gt;
  /// </code>
  /// </example>
  /// 
  /// <remarks>
  /// <para>
  /// The 'MailSender' plug-in supports email creation. The advantage of the integration into Diagnostics MiniTool resides
  /// in the easy attachment of all Diagnostics report artifacts.
  /// </para>
  /// 
  /// <para>
  /// Email address properties will be filled with all MailTo, CC and BCC addresses (no additional routing manipulation done)
  /// </para>
  /// 
  /// <para>
  /// Resulting warnings will be written to the warnings report. 
  /// </para>
  /// </remarks>
  public class MailSender : PlugInBaseReport, ISend
  {
    /// <summary>
    /// Used as the item name in the warnings report for failures raised while handing the mail to
    /// the client.
    /// </summary>
    private const string Name = "MailSender";
    private const string ZipFileExtension = "zip";

    private const string TagMailTo = "adr:MailTo";
    private const string TagCc = "adr:CC";
    private const string TagBcc = "adr:BCC";
    private const string TagSubject = "adr:Subject";
    private const string TagBody = "adr:BodyText";
    private const string TagZipSettings = "adr:ZipSettings";
    /// <summary>
    /// Attribute names are matched case-sensitively by XmlElement.GetAttribute, so the
    /// configuration must spell them exactly.
    /// </summary>
    private const string AttributeZiped = "ZipAttachments";
    private const string AttributeIncludeReport = "IncludeReport";

    private const string InitNodeFails = "MailSender: Cannot mail report due to missing initialization node";
    private const string Exception = "Exception";
    private const string Warning = "Warning";

    /// <summary>
    /// Fallback for the Capacity property when the plug-in attribute is absent or not a valid
    /// integer.
    /// </summary>
    private const int DefaultCapacity = 4096;

    private XmlNamespaceManager m_NamespaceManager;
    private ArrayList m_FilesToSend;
    private string m_ZipFileName = string.Empty;

    /// <summary>
    /// Constructor of class MailSender.
    /// </summary>
    public MailSender()
    {
    }

    #region Dispatch

    /// <summary>
    /// Create Data of plug-in MailSender.
        /// </summary>
        /// <param name="warnings">
        /// warnings
        /// </param>
        /// <param name="attachments">
        /// attachments
        /// </param>
    protected virtual void SendData(IReportWriter warnings, IAttachmentReader attachments)
    {
      // Without both configurations nothing is sent and no warning is written; the call silently
      // does nothing.
      if (IsPlugInConfigurationPresent && IsReportConfigurationPresent)
      {
        try
        {
          var root = (XmlNode) PlugInConfiguration.Initialization;
          // Zipping is the default: with no ZipSettings element the attachments are packed into
          // one archive.
          bool zipAttachments = true;
          bool includeReport = false;
          if (root != null)
          {
            // The "adr" prefix is bound to the namespace of the Initialization node itself, so the
            // adr:* tags resolve whatever URI that node carries.
            m_NamespaceManager = new XmlNamespaceManager ( root.OwnerDocument.NameTable );
            m_NamespaceManager.AddNamespace("adr", root.NamespaceURI);
            var zipSettings = root.SelectSingleNode ( TagZipSettings, m_NamespaceManager );
            if ( null != zipSettings )
            {
              string value = ((XmlElement) zipSettings).GetAttribute ( AttributeZiped );
              // A missing attribute yields an empty string, which compares unequal to "True", so
              // an element without ZipAttachments turns zipping off. Comparison ignores case, so
              // "true" and "TRUE" both enable it.
              zipAttachments = string.Compare(value, bool.TrueString, true, CultureInfo.InvariantCulture) == 0;
              value = ((XmlElement) zipSettings).GetAttribute(AttributeIncludeReport);
              // GetAttribute returns an empty string rather than null when absent, so the empty
              // value simply leaves includeReport false.
              if (value != null)
              {
                includeReport = string.Compare(value, bool.TrueString, true, CultureInfo.InvariantCulture) == 0;
              }

              // The report file is only sent when zipping; in separate-attachment mode
              // IncludeReport is forced off.
              if (!zipAttachments & includeReport)
              {
                includeReport = false;
              }
            }
          }

          m_FilesToSend = new ArrayList();
          if ( zipAttachments )
          {
            // On failure CreateZipFile only writes a warning, so the zip path is still added below
            // even if no archive was created.
            CreateZipFile ( warnings, includeReport, attachments );
            m_FilesToSend.Add ( m_ZipFileName );
          }
          else if ( null != attachments )
          {
            // Each attachment is sent by its full path, built from its folder and file name.
            foreach ( IAttachmentDescriptor attachment in attachments.Attachments )
            {
              m_FilesToSend.Add(Path.Combine(attachment.FilePath, attachment.FileName));
            }
          } 
          if (includeReport)
          {
            // This adds ReportFileSend as given, without the report folder, whereas CreateZipFile
            // combines it with ReportFolder.
            m_FilesToSend.Add(ReportConfiguration.ReportFileSend);
          }

          SendMailMapi ( warnings );

          // The temporary archive is removed after the mail client call returns, so it must not be
          // needed afterwards.
          if ( File.Exists ( m_ZipFileName ) )
          {
            File.Delete ( m_ZipFileName );
          }
        }
        finally
        {
          // Resetting state here keeps a later call from reusing the previous file list or zip
          // path, even after an exception.
          m_FilesToSend = null;
          m_ZipFileName = string.Empty;
        }
      }
    }

    /// <summary>
    /// Gets the capacity the resulting output shall have.
    /// </summary>
    protected virtual int Capacity
    {
      get
      {
        string capacityValue = PlugInConfiguration.GetPlugInAttribute ( "Capacity" );
        int capacity = DefaultCapacity;
        if (capacityValue != null)
        {
          try
          {
            // Only FormatException falls back to the default; an out-of-range number raises
            // OverflowException to the caller.
            capacity = int.Parse ( capacityValue, CultureInfo.InvariantCulture );
          }
          catch (FormatException)
          {
            capacity = DefaultCapacity;
          }
        }

        return capacity;
      }
    }

    #endregion

    #region ISend implementation

    void ISend.SendData(IReportWriter warnings, IAttachmentReader attachments)
    {
            // The explicit interface entry rejects null arguments before delegating to the
            // overridable SendData.
            if (warnings == null)
            {
                throw new ArgumentNullException("warnings", "Value must not be null");
            }

            if (attachments == null)
            {
                throw new ArgumentNullException("attachments", "Value must not be null");
            }

      SendData(warnings, attachments);
    }

    int ISend.Capacity
    {
      get
      {
        return Capacity;
      }
    }

    protected override ResourceManager ResourceManager => Properties.MailSender.ResourceManager;

    #endregion

    #region Private methods

    private void CreateZipFile(IReportWriter warnings, bool includeReportFile, IAttachmentReader attachments)
    {
      try
      {
        // The archive is named after the last segment of the report folder, e.g. folder
        // "C:\Reports\Run1" gives "Run1.zip" in the plug-in temp folder.
        m_ZipFileName = Path.Combine(PlugInConfiguration.TempFolder, Path.GetFileName(GlobalConfiguration.ReportFolder) + "." + ZipFileExtension);
        var files = new ArrayList(); 
        if (includeReportFile)
        {
          files.Add(Path.Combine(GlobalConfiguration.ReportFolder, ReportConfiguration.ReportFileSend));
        }

        foreach (IAttachmentDescriptor att in attachments.Attachments)
        {
          files.Add(Path.Combine(att.FilePath, att.FileName));
        }

        // Using the report folder's parent as root keeps the report folder name as the top level
        // inside the archive.
        string rootPath = Path.GetDirectoryName(GlobalConfiguration.ReportFolder);
        ZipHelper.CreateZip(m_ZipFileName, rootPath, (string[]) files.ToArray(typeof (string)));
      }
      catch (Exception e)
      {
        // Errors are reported as warnings rather than thrown, so sending continues without a valid
        // archive.
        warnings.CreateItem(Exception).CreateProperty(Warning, e.Message);
      }
    }

    private void SendMailMapi(IReportWriter warnings)
    {
      try
      {
        var configXml = (XmlNode) PlugInConfiguration.Initialization;

        if (configXml != null)
        {
          var mapi = new Mapi();
          XmlNodeList adresses = configXml.SelectNodes(TagMailTo, m_NamespaceManager);
          if (adresses != null)
          {
            foreach (XmlNode node in adresses)
            {
              // Every MailTo node becomes a recipient; an empty element still adds a recipient
              // with empty text.
              mapi.AddRecipientTo(node.InnerText);
            }
          }

          adresses = configXml.SelectNodes(TagCc, m_NamespaceManager);
          if (adresses != null && adresses.Count > 0)
          {
            foreach (XmlNode node in adresses)
            {
              mapi.AddRecipientCc ( node.InnerText );
            }
          }

          adresses = configXml.SelectNodes(TagBcc, m_NamespaceManager);
          if (adresses != null && adresses.Count > 0)
          {
            foreach (XmlNode node in adresses)
            {
              mapi.AddRecipientBcc ( node.InnerText );
            }
          }

          foreach (string file in m_FilesToSend)
          {
            mapi.AddAttachment(file);
          }

          string subject = string.Empty;
          XmlNodeList subjectNode = configXml.SelectNodes(TagSubject, m_NamespaceManager);
          if (subjectNode != null)
          {
            // When several Subject nodes exist, the last one wins.
            foreach (XmlNode node in subjectNode)
            {
              subject = node.InnerText;
            }
          }
          // With a product edition known, the subject gets it and the version appended, e.g. "Diag
          // - ProductFamily:X - BuildNr:1.0".
          if ( null != GlobalConfiguration.ProductEdition )
          {
            subject = string.Format ( "{0} - ProductFamily:{1} - BuildNr:{2}", subject, GlobalConfiguration.ProductEdition, GlobalConfiguration.ProductVersion );
          }

          string body = string.Empty;
          XmlNode bodyNode = configXml.SelectSingleNode(TagBody, m_NamespaceManager);
          if (bodyNode != null)
          {
            body = bodyNode.InnerText;
          }

          // The mail is shown to the user in the mail client, not sent silently.
          mapi.SendMailPopup(subject, body);
        }
        else
        {
          warnings.CreateItem(Name).CreateProperty(Warning, InitNodeFails);
        }
      }
      catch (Exception e)
      {
        // Any MAPI or XML failure ends up in the warnings report instead of propagating.
        warnings.CreateItem(Name).CreateProperty(Exception, e.Message);
      }
    }

    #endregion
  }
}
