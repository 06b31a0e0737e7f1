using System;
using System.Collections.ObjectModel;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Attachment reader class to read attahcment from a report file.
    /// </summary>
    public class AttachmentReader : IAttachmentReader
    {
        #region ctor, dtor
        /// <summary>
        /// Constructor of an attachment reader instance.
        /// </summary>
        /// <param name="attachments">Attachment info collection in a result file.</param>
        /// <param name="canModify">True if the given attachment info collection may be modified.</param>
        public AttachmentReader(Collection<IAttachmentInfo> attachments, bool canModify)
        {
            if (attachments == null)
                throw new ArgumentNullException("attachments", "Parameter must not be null");

            this.m_Attachments = new Collection<IAttachmentDescriptor>();
            // Every element is cast to AttachmentInfo to reach its node; any other IAttachmentInfo
            // implementation in the collection throws InvalidCastException.
            foreach (AttachmentInfo element in attachments)
            {
                // Descriptors share the underlying XML nodes, so Exclude changes made through them
                // alter the report document.
                m_Attachments.Add(
                    new AttachmentDescriptor(element.AttachmentNode,
                    canModify));
            }
        }
        #endregion

        #region Properties (general) (IAttachmentReader)
        /// <summary>
        /// Gets the attachments stored in a report file.
        /// </summary>
        public Collection<IAttachmentDescriptor> Attachments
        {
            get
            {
                return m_Attachments;
            }
        }

        #endregion

        #region Fields
        private Collection<IAttachmentDescriptor> m_Attachments;
        #endregion
    }
}
