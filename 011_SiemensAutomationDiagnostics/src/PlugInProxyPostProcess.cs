/*
 * Calls one postprocess plug-in for the report. PostProcessReport stamps the given PlugIn element
 * with the common plug-in details. If the plug-in implements IPostprocess, it gets a writer on a
 * new Warning child and an AttachmentReader over the attachments passed in. An empty Warning
 * element is removed afterwards, and any exception is logged and turned into an Error element with
 * the type PostProcess failed.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    internal class PlugInProxyPostProcess : PlugInProxy
    {
        #region Constructors
        public PlugInProxyPostProcess(Report report, IXPathNavigable plugIn, int position) 
            : base(report, plugIn, position)
        { 
        }
        #endregion

        #region Methods
        public void PostProcessReport(IXPathNavigable plugInNode, Collection<IAttachmentInfo> attachments)
        {
            if (plugInNode == null)
                throw new ArgumentNullException("plugInNode","Value must not be null.");
                        
            try
            {
                SetCommonXmlValues(plugInNode);

                IPostprocess post = m_IPlugIn as IPostprocess;
                if (post != null)
                {                    
                    XPathNavigator plugInnav = plugInNode.CreateNavigator();
                    string emptyPrefix = plugInnav.Prefix;
                    string emptyNamespace = plugInnav.LookupNamespace(plugInnav.Prefix);
                    plugInnav.PrependChildElement(emptyPrefix, "Warning", emptyNamespace, null);
                    plugInnav.MoveToChild("Warning", emptyNamespace);                    
                    // The writer gets a clone, so plugInnav stays on Warning for the emptiness
                    // check after the call.
                    ReportWriter writer = new ReportWriter(plugInnav.Clone());
                    
                    IAttachmentReader attachmentReader = new AttachmentReader(attachments, false);
                    
                    post.PostprocessData(writer, attachmentReader);

                    post = null;

                    if (!plugInnav.HasChildren)
                    {                        
                        // DeleteSelf removes the Warning element only when the plug-in wrote
                        // nothing into it.
                        plugInnav.DeleteSelf();
                    }
                }
            }
            catch (Exception exc)
            {
                string message = "Calling of the plug-in failed";
                if (LoadPath != null && TypeName != null)
                {
                    message += " (Assembly: " + this.LoadPath + " PlugIn: " + this.TypeName + ")";
                }
                EventLogHelper.WriteError(message, exc);
                // A fresh navigator is created because the one in the try block may be left on
                // Warning or may never have been created.
                XPathNavigator plugInNav = plugInNode.CreateNavigator();
                string emptyPrefix = plugInNav.Prefix;
                string emptyNamespace = plugInNav.LookupNamespace(plugInNav.Prefix);
                plugInNav.PrependChildElement(plugInNav.Prefix, "Error", plugInNav.LookupNamespace(plugInNav.Prefix), null);
                plugInNav.MoveToChild("Error", emptyNamespace);
                plugInNav.CreateAttribute(String.Empty, "Type", String.Empty, "PostProcess failed");
                // The exception message is HTML-encoded and placed in a Message child of the Error
                // element.
                plugInNav.PrependChildElement(plugInNav.Prefix, "Message", plugInNav.LookupNamespace(plugInNav.Prefix), System.Web.HttpUtility.HtmlEncode(exc.Message));
            }
        }
        #endregion
    }
}
