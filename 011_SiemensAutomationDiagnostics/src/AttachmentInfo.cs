using System;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Web;


namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Attachment information class wrapping and XML node in an XML document.
    /// </summary>
    internal class AttachmentInfo : IAttachmentInfo
    {
        #region Properties (internal)
        /// <summary>
        /// Gets the node data of the attachment.
        /// </summary>
        internal XmlNode AttachmentNode
        {
            get
            {
                return m_AttachmentNode;
            }
        }
        #endregion
        #region ctor, dtor

        /// <summary>
        /// Constructor of an attachment info instance.
        /// </summary>
        /// <param name="attachmentNode">XML node that shall be wrapped</param>
        /// <param name="plugInInfo">PlugInInfo the attachment belongs to.</param>
        internal AttachmentInfo(XmlNode attachmentNode, IPlugInInfo plugInInfo)
        {
            if (attachmentNode == null)
                throw new ArgumentNullException("attachmentNode", "Value must not be null!");

            if (plugInInfo == null)
                throw new ArgumentNullException("plugInInfo", "Value must not be null!");

            m_PlugInInfo = plugInInfo;

            m_AttachmentNode = attachmentNode;

            if (attachmentNode.Attributes["FileName"] != null)
                m_FileName = attachmentNode.Attributes["FileName"].Value;

            if (attachmentNode.Attributes["FilePath"] != null)
                m_FilePath = attachmentNode.Attributes["FilePath"].Value;

            // Add Attachment size
            if ((m_FileName != null && m_FileName.Length > 0) && (m_FilePath != null && m_FilePath.Length > 0))
            {
                string fullName = Path.Combine(m_FilePath, m_FileName);
                // Size stays zero when either name part is empty or the file does not exist.
                if (File.Exists(fullName))
                {
                    FileInfo fInfo = null;
                    FileHelper.GetFileInfo(fullName, out fInfo);
                    m_Size = fInfo.Length;
                }
            }

            if (attachmentNode.Attributes["OriginalName"] != null)
                m_OriginalFileName = attachmentNode.Attributes["OriginalName"].Value;

            if (attachmentNode.Attributes["OriginalPath"] != null)
                m_OriginalFilePath = attachmentNode.Attributes["OriginalPath"].Value;

            if (attachmentNode.Attributes["Purpose"] != null)
                m_Purpose = attachmentNode.Attributes["Purpose"].Value;

            // Must run after the node is stored; the namespace lookup assumes the attachment node
            // belongs to a document.
            this.CheckError(attachmentNode);
        }

        /// <summary>
        /// Checks for attachment error and collects error data
        /// </summary>
        private void CheckError(XmlNode attachmentNode)
        {
            XmlNamespaceManager xmlNsMgr = new
                XmlNamespaceManager(attachmentNode.OwnerDocument.NameTable);
            // The "adr" prefix is bound to the root element's namespace, so Error and Message
            // nodes are found only if they share that namespace.
            xmlNsMgr.AddNamespace("adr", attachmentNode.OwnerDocument.DocumentElement.NamespaceURI);

            //Error information
            XmlNode errorInfoNode =
                attachmentNode.SelectSingleNode("adr:Error", xmlNsMgr);
            if (errorInfoNode != null)
            {
                // An Error node without a Message child still counts as an error, with an empty
                // message.
                m_HasErrors = true;

                // Error message
                XmlNode errMessageNode =
                    errorInfoNode.SelectSingleNode("adr:Message", xmlNsMgr);
                if (errMessageNode != null)
                {
                    // The writer HTML-encodes the message when storing it, so it is decoded here.
                    m_ErrorString = HttpUtility.HtmlDecode(errMessageNode.InnerText);
                }
            }
            else
            {
                m_HasErrors = false;
            }

        }

        /// <summary>
        /// Determines the path represented by a XmlElement
        /// </summary>
        public override string ToString()
        {
            // Without both name and folder the type name is returned instead of a path.
            if ((m_FileName != null && m_FileName.Length > 0) &&
                (m_FilePath != null && m_FilePath.Length > 0))
            {
                return Path.Combine(m_FilePath, m_FileName);
            }
            else
            {
                return base.ToString();
            }
        }
        #endregion

        #region Fields
        private bool m_HasErrors;
        private IPlugInInfo m_PlugInInfo;
        private long m_Size;
        private XmlNode m_AttachmentNode;
        private string m_FileName = string.Empty;
        private string m_FilePath = string.Empty;
        private string m_OriginalFileName = string.Empty;
        private string m_OriginalFilePath = string.Empty;
        private string m_ErrorString = string.Empty;
        private string m_Purpose = string.Empty;
        #endregion

        #region Properties (general) (IAttachmentInfo)
        /// <summary>
        /// Gets the plug-in info the attachment belongs to.
        /// </summary>
        public IPlugInInfo PlugInInfo
        {
            get { return m_PlugInInfo; }
        }

        /// <summary>
        /// Gets the file name of the attachment.
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// Gets the folder of the attachment.
        /// </summary>
        public string FilePath
        {
            get { return m_FilePath; }
        }

        /// <summary>
        /// Returns the original file name of the attachment.
        /// </summary>
        public string OriginalFileName
        {
            get { return m_OriginalFileName; }
        }

        /// <summary>
        /// Gets the original folder of the attachment.
        /// </summary>
        public string OriginalFilePath
        {
            get { return m_OriginalFilePath; }
        }

        /// <summary>
        /// Purpose of the attachment.
        /// </summary>
        public string Purpose
        {
            get { return m_Purpose; }
        }

        /// <summary>
        /// Gets or sets true if the attachment shall be not considered
        /// when creating a zip file.
        /// </summary>
        public bool Exclude
        {
            // Unlike AttachmentDescriptor this setter has no modify guard and always writes the
            // node.
            set
            {
                ((XmlElement)m_AttachmentNode).SetAttribute("Excluded", value.ToString(
                    CultureInfo.InvariantCulture).ToLowerInvariant());
            }
            get
            {
                string store = ((XmlElement)m_AttachmentNode).GetAttribute("Excluded");
                return string.Equals(store, "true", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Gets true if this attachment has an error.
        /// If an exception appeared while copying the file it will be 
        /// returnd as an error message.
        /// </summary>
        public bool HasError
        {
            get { return m_HasErrors; }
        }

        /// <summary>
        /// Gets the error message of an attachment.
        /// </summary>
        public string ErrorMessage
        {
            get { return m_ErrorString;  }
        }

        /// <summary>
        /// Returns size of the attachment
        /// </summary>
        public long Size
        {
            get { return m_Size; }
        }
        #endregion
    }
}
