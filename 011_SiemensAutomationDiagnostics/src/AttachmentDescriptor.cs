using System;
using System.Xml;
using System.Globalization;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// The <c>AttachmentDescriptor</c> wraps an <c>XmlNode</c> of an XML file representing an attachment
    /// in an XML report file.
    /// </summary>
    internal class AttachmentDescriptor : IAttachmentDescriptor
    {
        #region ctor, dtor
        /// <summary>
        /// Constructor of an attachment descriptor.
        /// </summary>
        /// <param name="attachmentNode">Attachment XML node wrapped by this instance.</param>
        /// <param name="canModify">Returns true if the wrapped attachment node may be modified.</param>
        internal AttachmentDescriptor(XmlNode attachmentNode, bool canModify)
        {
            // Attribute values are copied once here; later changes to these attributes on the node
            // are not seen by FileName, FilePath or Purpose.
            if (attachmentNode == null)
                throw new ArgumentNullException("attachmentNode", "Value must not be null!");

            m_AttachmentNode = attachmentNode;
            m_CanModify = canModify;

            if (attachmentNode.Attributes["FileName"] != null)
                m_FileName = attachmentNode.Attributes["FileName"].Value;
            if (attachmentNode.Attributes["FilePath"] != null)
                m_FilePath = attachmentNode.Attributes["FilePath"].Value;
            if (attachmentNode.Attributes["Purpose"] != null)
                m_Purpose = attachmentNode.Attributes["Purpose"].Value;
        }
        #endregion

        #region Fields
        private XmlNode m_AttachmentNode;
        private bool m_CanModify;
        private string m_FileName = string.Empty;
        private string m_FilePath = string.Empty;
        private string m_Purpose = string.Empty;
        #endregion

        #region Properties (general) (IAttachmentDescriptor)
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
            set
            {
                // Read-only descriptors ignore the assignment silently instead of throwing.
                if (!m_CanModify)
                    return;

                ((XmlElement)m_AttachmentNode).SetAttribute("Excluded", value.ToString(
                    CultureInfo.InvariantCulture).ToLowerInvariant());
            }
            get
            {
                // A missing attribute yields an empty string, which reads as not excluded; the
                // comparison ignores case.
                string store = ((XmlElement)m_AttachmentNode).GetAttribute("Excluded");
                return string.Equals(store, "true", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        bool IAttachmentDescriptor.CanModify
        {
            get { return m_CanModify; }
        }
        #endregion

    }
}
