/*
 * Records files as Attachment elements under a plug-in node of a report XML document and copies
 * each file into an attachment folder. The lazily resolved Attachments navigator is shared by
 * every call: each file gets a cloned navigator, a new Attachment element with name, path, purpose
 * and exclusion attributes, and then a copy to a unique target name. A failed copy or any
 * exception adds an Error child holding an HTML-encoded Message, which AttachmentInfo later
 * decodes and reports through HasError and ErrorMessage. All public overloads are explicit
 * interface members that fill in defaults and funnel into the protected virtual AddAttachments.
 */
using System;
using System.Xml.XPath;
using System.Globalization;
using System.Xml;
using System.IO;
using System.Web;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Attachments writer class to add attachments to a report file.
    /// </summary>
    public class AttachmentWriter : IAttachmentWriter
    {
        #region ctor, dtor
        /// <summary>
        /// Constructor of an attachment writer instance.
        /// </summary>
        /// <param name="plugInNode">XML node representing a plug-in used in a report file.</param>
        /// <param name="attachmentFolder">Folder where to copy any attachment.
        /// On copying a file with a duplicate name a unique one will be generated.</param>
        public AttachmentWriter(IXPathNavigable plugInNode, string attachmentFolder)
        {
            if (plugInNode == null)
                throw new ArgumentNullException("plugInNode", "Value cannot be null");

            if (attachmentFolder == null)
                throw new ArgumentNullException("attachmentFolder", "Value cannot be null");


            // The plug-in node is only stored here; the Attachments element is neither looked up
            // nor created until the first attachment is added.
            m_PlugInNode = plugInNode;
            m_AttachmentFolder = attachmentFolder;
        }
        #endregion

        #region Fields
        private IXPathNavigable m_PlugInNode;
        private XPathNavigator m_AttachmentsNode;
        private string m_AttachmentFolder;
        #endregion

        #region Properties (internal)
        /// <summary>
        /// Resolves the Attachments child once and caches it, so later calls neither search again
        /// nor create a second Attachments element.
        /// </summary>
        private XPathNavigator AttachmentsNode
        {
            get
            {
                if (m_AttachmentsNode == null)
                {
                    // Add new node
                    XPathNavigator navigator = m_PlugInNode.CreateNavigator();
                    XmlNamespaceManager xmlNsMgr = new XmlNamespaceManager(navigator.NameTable);
                    xmlNsMgr.AddNamespace("adr", navigator.NamespaceURI);
                    // The "adr" prefix is bound to the plug-in node's own namespace URI, so the
                    // lookup only matches an Attachments element in that namespace.
                    m_AttachmentsNode = navigator.SelectSingleNode("adr:Attachments", xmlNsMgr);
                    if (m_AttachmentsNode == null)
                    {
                        // The new element takes the plug-in node's prefix and namespace and is
                        // prepended, so it becomes the first child.
                        navigator.PrependChildElement(navigator.Prefix, "Attachments", navigator.LookupNamespace(navigator.Prefix), null);
                        if (!navigator.MoveToChild("Attachments", navigator.NamespaceURI))
                        {
                            throw new ArgumentException("The given xpath query did not match the created node");
                        }
                        // The navigator now points at the created element; it must not be moved
                        // afterwards, because it is the cached instance.
                        m_AttachmentsNode = navigator;
                    }
                }
                return m_AttachmentsNode;
            }
        }
        #endregion

        #region Methods (protected virtual)
        /// <summary>
        /// Method for adding attachments.
        /// </summary>
        protected virtual void AddAttachments(string[] attachments, string purpose, bool excluded)
        {
            string error = null;
            bool copySuccessful = true;
            string fileName = null;

            // Each file is handled on its own; a failure adds an Error element and the loop goes
            // on to the next file.
            foreach (string f in attachments)
            {

                // Cloning keeps MoveToChild below from moving the cached Attachments navigator
                // away from the Attachments element.
                XPathNavigator attachmentNode = AttachmentsNode.Clone();
                try
                {
                    // Prepending places the newest Attachment first, so several files end up in
                    // reverse order of the array.
                    attachmentNode.PrependChildElement(attachmentNode.Prefix, "Attachment", attachmentNode.LookupNamespace(attachmentNode.Prefix), null);
                    if (!attachmentNode.MoveToChild("Attachment", attachmentNode.NamespaceURI))
                    {
                        throw new ArgumentException("The given xpath query did not match the created node");
                    }
                    // The target may be renamed to avoid clashing with an existing file, so
                    // FileName and FilePath can differ from OriginalName and OriginalPath.
                    fileName = FileHelper.GetUniqueFileName(f, m_AttachmentFolder);

                    string fileNameOnly = Path.GetFileName(fileName);
                    string directoryOnly = Path.GetDirectoryName(fileName);
                    string originalNameOnly = Path.GetFileName(f);
                    string originalDirectoryOnly = Path.GetDirectoryName(f);

                    attachmentNode.CreateAttribute(null, "FileName", null, fileNameOnly);
                    attachmentNode.CreateAttribute(null, "FilePath", null, directoryOnly);
                    attachmentNode.CreateAttribute(null, "OriginalName", null, originalNameOnly);
                    attachmentNode.CreateAttribute(null, "OriginalPath", null, originalDirectoryOnly);
                    // Writes lowercase "true" or "false", which the readers' Exclude getters
                    // compare case-insensitively against "true".
                    attachmentNode.CreateAttribute(null, "Excluded", null,
                        excluded.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
                    attachmentNode.CreateAttribute(null, "Purpose", null, purpose);

                    // The third argument overwrites an existing target, and the returned flag and
                    // error text decide whether an Error element is added below.
                    copySuccessful = FileHelper.FileCopy(f, fileName, true, out error);
                }
                catch (Exception ex)
                {
                    // An exception from creating the node or from the copy is handled the same way
                    // as a failed copy, using its message as the error text.
                    copySuccessful = false;
                    error = ex.Message;
                }

                if (!copySuccessful)
                {
                    if (attachmentNode != null)
                    {
                        // Builds Error with a Type attribute and a Message child, the shape that
                        // AttachmentInfo.CheckError reads through adr:Error and adr:Message.
                        attachmentNode.PrependChildElement(attachmentNode.Prefix, "Error", attachmentNode.LookupNamespace(attachmentNode.Prefix), null);
                        attachmentNode.MoveToChild("Error", attachmentNode.NamespaceURI);
                        attachmentNode.CreateAttribute(null, "Type", null, HttpUtility.HtmlEncode("Copy attachment " + f + " to " + fileName + " failed"));
                        attachmentNode.PrependChildElement(attachmentNode.Prefix, "Message", attachmentNode.LookupNamespace(attachmentNode.Prefix), HttpUtility.HtmlEncode(error));
                    }
                }
            }

            return;
        }
        #endregion

        #region Methods (general) (IAttachmentWriter)
        /// <summary>
        /// Only the single-file overloads reject an empty string; the array overloads check only
        /// that the array itself is not null.
        /// </summary>
        void IAttachmentWriter.AddAttachments(string attachment, string purpose, bool excluded)
        {
            // Parameter checks
            if (attachment == null)
                throw new ArgumentNullException("attachment", "Value must not be null.");
            if (attachment.Length == 0)
                throw new ArgumentException("String must not be empty.",
                    "attachment");

            // Wrapping the file in a one-element array lets a subclass override a single method to
            // cover every overload.
            this.AddAttachments(new string[] { attachment }, purpose, excluded);
        }

        void IAttachmentWriter.AddAttachments(string attachment, string purpose)
        {
            ((IAttachmentWriter)this).AddAttachments(attachment, purpose, false);
        }

        void IAttachmentWriter.AddAttachments(string attachment)
        {
            ((IAttachmentWriter)this).AddAttachments(attachment, string.Empty, false);
        }

        void IAttachmentWriter.AddAttachments(string[] attachments, string purpose,
            bool excluded)
        {
            // Parameter checks
            if (attachments == null)
                throw new ArgumentNullException("attachments", "Value must not be null.");

            this.AddAttachments(attachments, purpose, excluded);
        }

        void IAttachmentWriter.AddAttachments(string[] attachments, string purpose)
        {
            ((IAttachmentWriter)this).AddAttachments(attachments, purpose, false);
        }

        /// <summary>
        /// Defaults to an empty purpose and to an attachment that is not excluded.
        /// </summary>
        void IAttachmentWriter.AddAttachments(string[] attachments)
        {
            ((IAttachmentWriter)this).AddAttachments(attachments, string.Empty, false);
        }
        #endregion
    }
}
