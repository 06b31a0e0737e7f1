/*
 * Calls one merge plug-in and folds what it returns into the configuration. Merge stamps the
 * report PlugIn element with the common details. If the plug-in implements IMerge, it gets an
 * empty temporary element to fill and a writer on a new Warning child. Each child the plug-in adds
 * is imported in the report-configuration namespace and inserted at the front of the
 * CollectPlugIns element passed in by the caller. Exceptions are logged and recorded as an Error
 * element on the PlugIn node.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    internal class PlugInProxyMerge : PlugInProxy
    {
        #region Constructors
        public PlugInProxyMerge(Report report, IXPathNavigable plugIn, int position)
            : base(report, plugIn, position)
        {
        }
        #endregion

        #region Methods
        public void Merge(IXPathNavigable plugInNode, XPathNavigator collectPlugIns)
        {
            if (plugInNode == null)
                throw new ArgumentNullException("plugInNode", "Value must not be null.");
                        
            try
            {                
                SetCommonXmlValues(plugInNode);

                IMerge merge = m_IPlugIn as IMerge;
                if (merge != null)
                {                    
                    XmlDocument tmpDocument = new XmlDocument();
                    // The temporary element belongs to its own document in the report namespace
                    // and is never attached to the report; it only gathers the plug-in's output.
                    XmlNode tmpCollectPlugInsNode = tmpDocument.CreateElement("temporaryCollectPlugIns", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");

                    XPathNavigator plugInsNav = plugInNode.CreateNavigator();
                    string emptyPrefix = plugInsNav.Prefix;
                    string emptyNamespace = plugInsNav.LookupNamespace(plugInsNav.Prefix);
                    plugInsNav.PrependChildElement(emptyPrefix, "Warning", emptyNamespace, null);
                    // plugInsNav now sits on Warning, and the writer gets a clone, so the
                    // emptiness check below still looks at Warning.
                    plugInsNav.MoveToChild("Warning", emptyNamespace);                    
                    ReportWriter warnWriter = new ReportWriter(plugInsNav.Clone());

                    merge.MergeConfiguration(tmpCollectPlugInsNode, warnWriter);

                    if (tmpCollectPlugInsNode.HasChildNodes)
                    {
                        XmlDocument doc = new XmlDocument();
                        foreach (XmlNode importNode in tmpCollectPlugInsNode.ChildNodes)
                        {                        
                            // XmlHelper.ImportNode copies each returned node into a fresh
                            // document, passing the configuration namespace, before the node is
                            // added to collectPlugIns.
                            XmlNode newImportNode = XmlHelper.ImportNode(
                                doc,
                                importNode,
                                "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportConfiguration");
                            // PrependChild puts each node first, so several nodes end up in
                            // reverse order: returned children A, B, C appear as C, B, A at the
                            // front of CollectPlugIns.
                            collectPlugIns.PrependChild(newImportNode.CreateNavigator());
                        }
                    }
                    // An empty Warning element is removed, so only plug-ins that wrote a warning
                    // leave one behind.
                    if (!plugInsNav.HasChildren)
                    {
                        plugInsNav.DeleteSelf();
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
                // A fresh navigator is taken on the PlugIn node because the one in the try block
                // may sit on Warning or may not exist.
                XPathNavigator plugInsNav = plugInNode.CreateNavigator();
                string emptyPrefix = plugInsNav.Prefix;
                string emptyNamespace = plugInsNav.LookupNamespace(plugInsNav.Prefix);
                plugInsNav.PrependChildElement(emptyPrefix, "Error", emptyNamespace, null);
                plugInsNav.MoveToChild("Error", emptyNamespace);
                plugInsNav.CreateAttribute(String.Empty, "Type", String.Empty, "CollectData failed");
                plugInsNav.PrependChildElement(emptyPrefix, "Message", emptyNamespace, System.Web.HttpUtility.HtmlEncode(exc.Message));
            }
        }
        #endregion
    }
}
