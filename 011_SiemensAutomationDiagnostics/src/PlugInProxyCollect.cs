/*
 * Runs the collect step for one plug-in and records its output in the report. CollectData stamps
 * the PlugIn element with the common details and an Excluded flag. If the plug-in implements
 * ICollect, it gets writers for Data and Warning child elements, an attachment writer, a scratch
 * document for custom XML and a GenericPlugInData holder. Custom XML is copied under a Custom
 * element. Valid generic entries are appended under the PlugIn element's parent, with their
 * attachments copied to unique paths for the report's attachment folder, and each is listed in a
 * PlugIns item of the Data section. Failures become Error elements instead of exceptions, and
 * empty Data, Warning or Custom elements are removed at the end.
 */
using System;
using System.IO;
using System.Globalization;
using System.Web;
using System.Xml.XPath;
using System.Xml;

namespace Siemens.Automation.Diagnostics
{
    internal class PlugInProxyCollect : PlugInProxy
    {
        #region Fields
        /// <summary>
        /// Item and property names used in the Data section to list each accepted generic entry by
        /// its ClassName.
        /// </summary>
        private const string m_GenericPlugInSection = "PlugIns";
        private const string m_GenericPlugIn = "PlugIn";

        private const string m_InvalidPathsElement = "Invalid Paths";
        private const string m_InvalidPathAttribute = "Invalid Path";
        #endregion

        #region Constructors
        public PlugInProxyCollect(Report report, IXPathNavigable plugIn, int position)
            : base(report, plugIn, position)
        {
        }
        #endregion

        #region Methods
        public void CollectData(IXPathNavigable plugInNode)
        {
            if (plugInNode == null)
                throw new ArgumentNullException("plugInNode", "Value must not be null.");
            
            XPathNavigator dataNav = null;
            XPathNavigator warningNav=null;
            XPathNavigator customNav=null;
            XPathNavigator genericPlugInNav = null;

            try
            {
                var plugInNav = plugInNode.CreateNavigator();

                // Prefix and namespace of the PlugIn element, reused so that every new child lands
                // in the same namespace as its parent.
                string emptyPrefix = plugInNav.Prefix;
                string emptyNamespace = plugInNav.LookupNamespace(plugInNav.Prefix);
                
                SetCommonXmlValues(plugInNode);
                // Excluded is true only when the configuration node's Excluded attribute equals
                // True in any letter case; a missing attribute gives false. The value is written
                // in lower case as true or false.
                bool excluded = IsAttributeSet(m_ConfigurationFacade.PlugInNode, "Excluded");
                plugInNav.CreateAttribute(null, "Excluded", null, excluded.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());

                ICollect collect = m_IPlugIn as ICollect;
                if (collect != null)
                {                    
                    // Each PrependChildElement puts its element first, so after the three calls
                    // the order is Custom, Warning, Data. The clones then move onto one child
                    // each, while plugInNav stays on the PlugIn element.
                    plugInNav.PrependChildElement(emptyPrefix, "Data", emptyNamespace, null);
                    plugInNav.PrependChildElement(emptyPrefix, "Warning", emptyNamespace, null);
                    plugInNav.PrependChildElement(emptyPrefix, "Custom", emptyNamespace, null);
                    dataNav = plugInNav.Clone();
                    dataNav.MoveToChild("Data", emptyNamespace);
                    warningNav = plugInNav.Clone();
                    warningNav.MoveToChild("Warning", emptyNamespace);                    
                    customNav = plugInNav.Clone();
                    customNav.MoveToChild("Custom", emptyNamespace);

                    // CreateNavigator on an XPathNavigator returns a copy, so the writers cannot
                    // move dataNav or warningNav, which the finally block still needs.
                    ReportWriter writer = new ReportWriter(dataNav.CreateNavigator());
                    ReportWriter warnWriter = new ReportWriter(warningNav.CreateNavigator());
                    AttachmentWriter attachmentWriter = new AttachmentWriter(plugInNode, m_Report.AttachmentFolder);

                    XmlDocument plugInCustomData = new XmlDocument();

                    GenericPlugInData genericPlugInData = new GenericPlugInData(m_Report);
                    // The plug-in fills the writers, the custom document and the generic data
                    // holder in this single call, and everything after it reads what the call left
                    // behind.
                    collect.CollectData(writer, warnWriter, attachmentWriter, plugInCustomData, genericPlugInData);

                    if (plugInCustomData.HasChildNodes)
                    {
                        // The scratch document's markup is appended under Custom only when the
                        // plug-in added content to it.
                        customNav.AppendChild(plugInCustomData.InnerXml);
                    }

                    if (genericPlugInData.GenericData != null)
                        genericPlugInNav = genericPlugInData.GenericData.CreateNavigator();    
    
                    // Generic entries are handled only when the holder's data has child nodes; the
                    // valid entries and the invalid count both come from that holder.
                    if (genericPlugInNav != null && genericPlugInNav.HasChildren)
                    {
                        XPathNavigator[] validPlugInNodes = genericPlugInData.ValidPlugInNodes;
                        if (validPlugInNodes != null && validPlugInNodes.Length > 0)
                        {
                            // The clone moves to the PlugIn element's parent, so accepted entries
                            // are appended beside this plug-in's element rather than inside it. An
                            // element without a parent throws, and the catch turns that into an
                            // Error element.
                            var plugInsNav = plugInNav.Clone();
                            if (!plugInsNav.MoveToParent())
                            {
                                throw new ArgumentException("The given xpath query did not match the created node");
                            }
                            
                            IItemWriter plugInsSection = writer.CreateItem(m_GenericPlugInSection);
                            for (int i=0; i < validPlugInNodes.Length; i++)
                            {
                                // if we are dealing with attachments, we have to import the attachment to the attachment folder
                                this.ModifyAttachments(validPlugInNodes[i]);

                                // ModifyAttachments has just rewritten the entry's attachment
                                // attributes in place, so OuterXml carries the new paths into the
                                // report.
                                plugInsNav.AppendChild(validPlugInNodes[i].OuterXml);
                                string attGenericTypeNameValue = validPlugInNodes[i].GetAttribute("ClassName", string.Empty);
                                // An entry without a ClassName attribute is listed with an empty
                                // value, since GetAttribute returns an empty string for a missing
                                // attribute.
                                plugInsSection.CreateProperty(m_GenericPlugIn, attGenericTypeNameValue);
                            }
                        }
                        // Invalid entries are only counted, not named: with three of them, one
                        // Error element reports Validation of 3 generic plugIns failed.
                        if (genericPlugInData.NumberOfInvalidPlugIns > 0)
                        {
                            plugInNav.PrependChildElement(emptyPrefix, "Error", emptyNamespace, null);
                            plugInNav.MoveToChild("Error", emptyNamespace);
                            plugInNav.CreateAttribute(null, "Type", null, "Validation of generic data failed");
                            // plugInNav is now on the Error element, so Message becomes Error's
                            // child.
                            plugInNav.PrependChildElement(emptyPrefix, "Message", emptyNamespace, "Validation of " + genericPlugInData.NumberOfInvalidPlugIns.ToString() + " generic plugIns failed");
                        }
                    }
                    collect = null;
                }
            }
            catch (Exception exc)
            {
                string message = "Calling of the plug-in failed";
                // LoadPath and TypeName throw on an uninitialized proxy, so this handler only
                // completes for an initialized one.
                if (LoadPath != null && TypeName != null)
                {
                    message += " (Assembly: " + this.LoadPath + " PlugIn: " + this.TypeName + ")";
                }
                EventLogHelper.WriteError(message, exc);
                XPathNavigator plugInNav = plugInNode.CreateNavigator();
                string emptyPrefix = plugInNav.Prefix;
                string emptyNamespace = plugInNav.LookupNamespace(plugInNav.Prefix);
                plugInNav.PrependChildElement(emptyPrefix, "Error", emptyNamespace, null);
                plugInNav.MoveToChild("Error", emptyNamespace);
                plugInNav.CreateAttribute(null, "Type", null, "CollectData failed");
                // The exception message is HTML-encoded before it becomes element text.
                plugInNav.PrependChildElement(emptyPrefix, "Message", emptyNamespace, HttpUtility.HtmlEncode(exc.Message));
            }
            finally 
            {
                // Runs on success and failure alike and deletes any of Data, Warning or Custom
                // left empty. When the plug-in does not implement ICollect, the navigators are
                // still null and nothing is removed.
                if (dataNav != null && !dataNav.HasChildren)
                {
                    dataNav.DeleteSelf();
                }
                if (warningNav != null && !warningNav.HasChildren)
                {
                    warningNav.DeleteSelf();
                }
                if (customNav != null && !customNav.HasChildren)
                {
                    customNav.DeleteSelf();
                }
            }
        }

        /// <summary>
        /// For each Attachment under the entry's Attachments element, copies the file named by
        /// FilePath and FileName to the path that FileHelper.GetUniqueFileName returns for the
        /// report's attachment folder. The old values are kept as OriginalName and OriginalPath,
        /// FileName and FilePath are pointed at the copy, and the attachment is marked not
        /// excluded. A failed copy adds an Error element to the entry instead of throwing.
        /// </summary>
        private void ModifyAttachments(XPathNavigator plugInNode)
        {
            XmlNamespaceManager nsManager = new XmlNamespaceManager(plugInNode.NameTable);
            // The adr prefix is bound to the entry's own namespace, so the Attachments path
            // matches whatever namespace the entry uses.
            nsManager.AddNamespace("adr", plugInNode.NamespaceURI);
            XPathNodeIterator attachments = plugInNode.Select("adr:Attachments/adr:Attachment", nsManager);
            if (attachments != null && attachments.Count > 0)
            {
                bool copyAttachmentIsSuccessful = true;
                string fullFilePath = string.Empty;
                string fileName = string.Empty;
                string filePath = string.Empty;

                string newFileName = string.Empty;
                string newFilePath = string.Empty;
                string errorString = string.Empty;
                foreach(XPathNavigator attachment in attachments)
                {
                    try
                    {
                        fullFilePath = string.Empty;
                        fileName = string.Empty;
                        filePath = string.Empty;

                        fileName = attachment.GetAttribute("FileName", string.Empty);
                        filePath = attachment.GetAttribute("FilePath", string.Empty);
                        // An attachment missing either FileName or FilePath is left unchanged and
                        // not copied.
                        if (fileName != null && fileName.Length > 0 && filePath != null && filePath.Length > 0)
                        {
                            fullFilePath = Path.Combine(filePath, fileName);
                            string uniqueFileName = FileHelper.GetUniqueFileName(fullFilePath, m_Report.AttachmentFolder);
                            newFileName = Path.GetFileName(uniqueFileName);
                            newFilePath = Path.GetDirectoryName(uniqueFileName);
                            // The attributes are set before the copy runs; a copy that fails is
                            // reported through an Error element in the finally block.
                            SetAttribute(attachment, "OriginalName", fileName);
                            SetAttribute(attachment, "OriginalPath", filePath);
                            SetAttribute(attachment, "FileName", newFileName);
                            SetAttribute(attachment, "FilePath", newFilePath);
                            SetAttribute(attachment, "Excluded", bool.FalseString.ToLowerInvariant());

                            copyAttachmentIsSuccessful = FileHelper.FileCopy(fullFilePath, uniqueFileName, true, out errorString);
                        }
                    }
                    catch (Exception exception)
                    {
                        copyAttachmentIsSuccessful = false;
                        errorString = exception.Message;
                    }
                    finally
                    {
                        // The finally block runs after every attachment, whether the copy
                        // succeeded, failed or threw.
                        if (!copyAttachmentIsSuccessful && attachment != null)
                        {
                            // The Error element is added to the entry itself, not to the
                            // attachment, and prepending places it before the entry's existing
                            // children.
                            XPathNavigator errorNav = plugInNode.Clone();
                            errorNav.PrependChildElement(plugInNode.Prefix, "Error", plugInNode.NamespaceURI, string.Empty);
                            // A copy of the navigator moves to the new Error element, so the
                            // caller's navigator stays on the plug-in node.
                            errorNav.MoveToChild("Error", plugInNode.NamespaceURI);
                            // The failed source path goes into the Type attribute and the error
                            // text into Message, and both are HTML-encoded.
                            errorNav.CreateAttribute(null, "Type", null, HttpUtility.HtmlEncode("Copy attachment " + fullFilePath + " failed"));
                            errorNav.PrependChildElement(plugInNode.Prefix, "Message", plugInNode.NamespaceURI, HttpUtility.HtmlEncode(errorString));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets an attribute the element already has, or creates it.
        /// </summary>
        private static void SetAttribute(XPathNavigator element, string name, string value)
        {
            // Only the clone moves onto the attribute, so element stays on the element for the
            // CreateAttribute branch.
            XPathNavigator attribute = element.Clone();
            if (attribute.MoveToAttribute(name, string.Empty))
            {
                attribute.SetValue(value);
            }
            else
            {
                element.CreateAttribute(null, name, null, value);
            }
        }
        
        /// <summary>
        /// Returns true only for a non-empty value equal to True in any letter case, so values such
        /// as yes or 1 count as false, as does a null node or name.
        /// </summary>
        private static bool IsAttributeSet(IXPathNavigable node, string attributeName)
        {
            bool isSet = false;
            if (node != null && attributeName != null && attributeName.Length > 0)
            {
                var navNode = node.CreateNavigator();
                string attributeValue = navNode.GetAttribute(attributeName, String.Empty);
                if (attributeValue.Length > 0)
                    isSet = string.Equals(bool.TrueString, attributeValue, StringComparison.InvariantCultureIgnoreCase);
            }
            return isSet;
        }
        #endregion
    }
}
