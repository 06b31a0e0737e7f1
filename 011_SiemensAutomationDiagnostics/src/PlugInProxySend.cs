#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Xml.XPath;


#endregion

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Class for encapsulating a Send-IPlugIn.
    /// </summary>
    internal class PlugInProxySend : PlugInProxy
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
        public PlugInProxySend(Report report, IXPathNavigable plugIn, int position)
            : base(report, plugIn, position)
        {
        }

        #endregion

        #region Public Router Methods

        /// <summary>
        /// Determines whether the data can be send with this plugin
        /// </summary>
        /// <param name="size">data size in bytes</param>
        /// <returns>
        /// 	<c>true</c> if the data can be send; otherwise, <c>false</c>.
        /// </returns>
        public bool CanSend( Int64 size )
        {
            // A plug-in that is not ISend is not limited by size, so the result stays true.
            ISend sendPlugIn = m_IPlugIn as ISend;
            bool retVal = true;
            if ( null != sendPlugIn )
            {
                // Capacity -1 means no limit; otherwise the size must be strictly below Capacity,
                // so a size equal to Capacity is refused.
                retVal = ( ( ISend )m_IPlugIn ).Capacity > size || ( ( ISend )m_IPlugIn ).Capacity == -1;
            }
            return retVal;
        }
        /// <summary>
        /// Calls method SendData() of the IPlugIn interface with the correct Data.
        /// </summary>
        /// <param name="plugInNode">the xml node of the plugin</param>
        /// <param name="attachments">the attachments of the report</param>
        public void SendData( IXPathNavigable plugInNode, Collection<IAttachmentInfo> attachments )
        {
            if ( plugInNode == null )
            {
                throw new ArgumentNullException( "plugInNode", "Value must not be null." );
            }
            // Failures are caught here so a broken send plug-in is logged and written into the
            // report rather than aborting the whole report run.
            try
            {
                SetCommonXmlValues( plugInNode );
                ISend sendPlugIn = m_IPlugIn as ISend;
                if ( null != sendPlugIn )
                {
                    // The Warning element is added before sending so the plug-in's warnings land
                    // inside it.
                    XPathNavigator navigator = plugInNode.CreateNavigator();
                    string prefix = navigator.Prefix;
                    string namespaceUri = navigator.LookupNamespace( navigator.Prefix );
                    // Prepending makes the new Warning the first child, which is the one
                    // MoveToChild selects.
                    navigator.PrependChildElement( prefix, "Warning", namespaceUri, null );
                    navigator.MoveToChild( "Warning", namespaceUri );
                    // The writer works on a clone so this navigator stays on Warning for the
                    // emptiness check below.
                    ReportWriter writer = new ReportWriter( navigator.Clone() );
                    IAttachmentReader reader = new AttachmentReader( attachments, false );
                    sendPlugIn.SendData( writer, reader );
                    sendPlugIn = null;
                    // If the plug-in wrote nothing, the empty Warning element is deleted again.
                    if ( !navigator.HasChildren )
                    {
                        navigator.DeleteSelf();
                    }
                }
            }
            catch ( Exception ex )
            {
                string message = "Calling of the plug-in failed";
                // The assembly and plug-in names are added only when both are known.
                if ( LoadPath != null && TypeName != null )
                {
                    message = message + " (Assembly: " + LoadPath + " PlugIn: " + TypeName + ")";
                }
                EventLogHelper.WriteError( message, ex );
                // A new navigator starts from the plug-in node, independent of where the failed
                // attempt left its own.
                XPathNavigator errorNavigator = plugInNode.CreateNavigator();
                string errorPrefix = errorNavigator.Prefix;
                string errorNamespaceUri = errorNavigator.LookupNamespace( errorNavigator.Prefix );
                errorNavigator.PrependChildElement( errorPrefix, "Error", errorNamespaceUri, null );
                errorNavigator.MoveToChild( "Error", errorNamespaceUri );
                errorNavigator.CreateAttribute( string.Empty, "Type", string.Empty, "Send failed" );
                // The message is HTML-encoded before it goes into the report XML.
                errorNavigator.PrependChildElement( errorPrefix, "Message", errorNamespaceUri, System.Web.HttpUtility.HtmlEncode( ex.Message ) );
            }
        }

        #endregion
    }
}
