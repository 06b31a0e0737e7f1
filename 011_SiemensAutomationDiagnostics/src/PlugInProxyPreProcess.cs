/*
 * Runs a wrapped plug-in's preprocessing step against its XML node in the report. PreProcessData
 * first calls the inherited SetCommonXmlValues. If the plug-in implements IPreprocess, it inserts
 * a Warning element as the node's first child and gives the plug-in a writer positioned there,
 * along with a reader over the attachments. Afterwards it deletes the Warning element if the
 * plug-in left it empty. Exceptions raised after the null check are logged and written into the
 * same node as an Error element instead of propagating.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Xml.XPath;


#endregion

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Class for encapsulating a PreProcess-IPlugIn.
    /// </summary>
    internal class PlugInProxyPreProcess : PlugInProxy
    {
        #region Properties

        #endregion

        #region Constructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="report">report which contains this plugin-proxy</param>
        /// <param name="plugIn">the plugin, which will be encapsulated</param>
        /// <param name="position">the position of the plugin-element in the reportnode</param>
        public PlugInProxyPreProcess(Report report, IXPathNavigable plugIn, int position)
            : base(report, plugIn, position)
        {
        }

        #endregion

        #region Public Router Methods

        /// <summary>
        /// Calls method PreprocessData() of the IPlugIn interface with the correct Data.
        /// </summary>
        /// <param name="plugInNode">the xml node of the plugin</param>
        /// <param name="attachments">the attachments of the report</param>
        public void PreProcessData( IXPathNavigable plugInNode, Collection<IAttachmentInfo> attachments )
        {
            // The null check stays outside the try because the catch block writes its error into
            // this same node.
            if ( plugInNode == null )
            {
                throw new ArgumentNullException( "plugInNode", "Value must not be null." );
            }
            try
            {
                SetCommonXmlValues( plugInNode );
                // A plug-in that does not implement IPreprocess is skipped, and no Warning element
                // is added.
                IPreprocess preprocessPlugIn = m_IPlugIn as IPreprocess;
                if ( null != preprocessPlugIn )
                {
                    XPathNavigator navigator = plugInNode.CreateNavigator();
                    string prefix = navigator.Prefix;
                    // Warning reuses the parent's prefix and namespace, and MoveToChild finds it
                    // by that namespace URI.
                    string namespaceUri = navigator.LookupNamespace( navigator.Prefix );
                    navigator.PrependChildElement( prefix, "Warning", namespaceUri, null );
                    navigator.MoveToChild( "Warning", namespaceUri );
                    // The writer gets a clone, so the plug-in's navigation cannot move this
                    // navigator away from Warning before the emptiness check.
                    ReportWriter writer = new ReportWriter( navigator.Clone() );
                    IAttachmentReader reader = new AttachmentReader( attachments, true );
                    preprocessPlugIn.PreprocessData( writer, reader );
                    preprocessPlugIn = null;
                    // An empty Warning means the plug-in reported nothing, so the element is
                    // removed.
                    if ( !navigator.HasChildren )
                    {
                        navigator.DeleteSelf();
                    }
                }
            }
            catch ( Exception ex )
            {
                string message = "Calling of the plug-in failed";
                // Assembly and type are appended only when both are known.
                if ( LoadPath != null && TypeName != null )
                {
                    message = message + " (Assembly: " + LoadPath + " PlugIn: " + TypeName + ")";
                }
                EventLogHelper.WriteError( message, ex );
                // A fresh navigator starts at the plug-in node, whether or not the earlier one was
                // created or moved.
                XPathNavigator errorNavigator = plugInNode.CreateNavigator();
                string errorPrefix = errorNavigator.Prefix;
                string errorNamespaceUri = errorNavigator.LookupNamespace( errorNavigator.Prefix );
                errorNavigator.PrependChildElement( errorPrefix, "Error", errorNamespaceUri, null );
                errorNavigator.MoveToChild( "Error", errorNamespaceUri );
                errorNavigator.CreateAttribute( string.Empty, "Type", string.Empty, "PreProcess failed" );
                // Message becomes Error's first child, holding the HTML-encoded exception text.
                errorNavigator.PrependChildElement( errorPrefix, "Message", errorNamespaceUri, System.Web.HttpUtility.HtmlEncode( ex.Message ) );
            }
        }

        #endregion
    }
}
