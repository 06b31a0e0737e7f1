/*
 * Builds a list of snap-in proxies from the report configuration and drives the collect phase
 * through them. The base class runs an XPath query over the configuration and hands each matching
 * node to the abstract CreatePlugInProxy factory; a proxy that fails to build is logged and
 * skipped. PlugInProxiesCollect gives each proxy a fresh PlugIn element in the collect document
 * and copies it into the log document without its bulky children. Events are raised around the
 * phase and around each plug-in, and the shared Cancel flag lets handlers stop the run.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    #region Snap In Proxies Base Class
    /// <summary>
    /// Base class for collect and render snap in proxies implements features common to both proxy collections
    /// </summary>
    internal abstract class PlugInProxies
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="report">Report that the snap ins render data into</param>
        public PlugInProxies(Report report)
        {
            // Stored before any subclass constructor body runs, so Initialize called from a
            // derived constructor can already read the report settings.
            m_Report = report;
        }

        /// <summary>
        /// Can be set to true in an event handler to cancel any following snap ins, e.g. used by the UI to give the user the option to stop reporting
        /// </summary>
        public bool Cancel
        {
            // Backed by m_Canceled; nothing here resets it, so once set it stays set for later
            // runs on the same instance.
            get
            {
                return m_Canceled;
            }
            set
            {
                m_Canceled = value;
            }
        }

        /// <summary>
        /// Proxy collection is initialized with the specified query on the report settings
        /// </summary>
        /// <param name="xpathQuery">Query to execute</param>
        /// <exception cref="System.ArgumentNullException">thrown when query is null</exception>
        protected void Initialize(string xpathQuery)
        {
            // Precondition checks throw before the list is replaced, so a failed check leaves
            // m_PlugInProxies as it was.
            if (xpathQuery == null)
                throw new ArgumentNullException("xpathQuery", "Query not set");

            if (m_Report.ConfigurationSpecial == null)
                throw new InvalidOperationException("m_Report.ConfigurationSpecial is null");

            if (!m_Report.ConfigurationSpecial.IsValid)
                throw new InvalidOperationException("m_Report.ConfigurationSpecial not initialized correctly");

            // Created before the try block, so a failing query or compile leaves an empty list
            // rather than null, and GenerateReport then only logs a warning.
            m_PlugInProxies = new ArrayList();

            try
            {
                XPathNavigator root = m_Report.ConfigurationSpecial.ConfigurationRoot.CreateNavigator();

                m_NamespaceManagerConfig = new XmlNamespaceManager(root.NameTable);

                // The query must use the "adr" prefix, which is mapped to the namespace URI of the
                // node the navigator starts on.
                m_NamespaceManagerConfig.AddNamespace("adr", root.NamespaceURI);

                XPathExpression xPathExpression = XPathExpression.Compile(xpathQuery, m_NamespaceManagerConfig);

                XPathNodeIterator xPathNodeIterator = root.Select(xPathExpression);

                int position = 0;

                foreach (XPathNavigator plugInNavigator in xPathNodeIterator)
                {
                    PlugInProxy proxy = null;
                    
                    try
                    {
                        // position++ is evaluated before the factory runs, so it advances even
                        // when creation throws. With three nodes where the second fails, the
                        // proxies get positions 0 and 2 and the list holds two entries.
                        proxy = CreatePlugInProxy(plugInNavigator, position++);
                    }
                    catch (Exception exception)
                    {
                        EventLogHelper.WriteError("(PlugInProxies.Initialize): Initialisation of a snap in proxy failed!", exception);

                        proxy = null;
                    }

                    if(proxy!=null)
                    {
                        m_PlugInProxies.Add(proxy);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any error in navigation or compilation is only logged, and proxies added before
                // the failure stay in the list.
                EventLogHelper.WriteError("Error retrieving configuration of plug-ins!", exception);
            }
        }

        /// <summary>
        /// Event raise from the snap in proxy collections. If any handler sets the proxy collection Cancel property to true the following
        /// snap ins are no longer called.
        /// </summary>
        public event System.EventHandler<ReportingPhaseStartedEventArgs> ReportingPhaseStarted;

        /// <summary>
        /// Event is raised before every plugin is called. If any handler sets the proxy collection Cancel property to true the following
        /// snap ins are no longer called.
        /// </summary>
        public event System.EventHandler<PlugInProcessingEventArgs> PlugInProcessing;


        /// <summary>
        /// Event is raised after every plugin is called. If any handler sets the proxy collection Cancel property to true the following
        /// snap ins are no longer called.
        /// </summary>
        public event System.EventHandler<PlugInProcessedEventArgs> PlugInProcessed;

        
        /// <summary>
        /// Event is raised at end of reporting phase.s
        /// </summary>
        public event System.EventHandler<ReportingPhaseFinishedEventArgs> ReportingPhaseFinished;
        
        /// <summary>
        /// Filled by Initialize in configuration order, which is the order GenerateReport calls the
        /// plug-ins.
        /// </summary>
        protected ArrayList m_PlugInProxies;

        protected bool m_Canceled;

		/// <summary>
		/// Used only while Initialize compiles the query.
		/// </summary>
		private XmlNamespaceManager m_NamespaceManagerConfig;
		/// <summary>
		/// Created lazily by the first HasWarnings or HasErrors call from that node's document name
		/// table, then reused by both methods.
		/// </summary>
		private XmlNamespaceManager m_NamespaceManagerReport;

        protected Report m_Report;

        /// <summary>
        /// Called once per matching configuration node. An exception or a null return leaves the
        /// node out of the list.
        /// </summary>
        protected abstract PlugInProxy CreatePlugInProxy(IXPathNavigable init, int position);

        protected void OnReportingPhaseFinished(object sender, ReportingPhaseFinishedEventArgs args)
        {
            if (ReportingPhaseFinished != null)
            {
                ReportingPhaseFinished(this, args);
            }
        }

        /// <summary>
        /// Forwards the given sender unchanged. Handlers run synchronously, so any Cancel they set
        /// is visible as soon as the call returns.
        /// </summary>
        protected void OnReportingPhaseStarted(object sender, ReportingPhaseStartedEventArgs args)
        {
            if (ReportingPhaseStarted != null)
            {
                ReportingPhaseStarted(sender, args);
            }
        }

        protected void OnPlugInProcessing(object sender, PlugInProcessingEventArgs args)
        {
            if (PlugInProcessing != null)
            {
                PlugInProcessing(sender, args);
            }
        }

        protected void OnPlugInProcessed(object sender, PlugInProcessedEventArgs args)
        {
            if (PlugInProcessed != null)
            {
                PlugInProcessed(sender, args);
            }
        }

        protected bool HasWarnings(XmlNode plugIn)
        {
            if (m_NamespaceManagerReport == null)
            {
                m_NamespaceManagerReport = new XmlNamespaceManager(plugIn.OwnerDocument.NameTable);
                
                m_NamespaceManagerReport.AddNamespace("adr", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
            }

            // Searches only direct adr:Warning children of the node, so warnings nested deeper are
            // not counted.
            XmlNode warning = plugIn.SelectSingleNode("adr:Warning", m_NamespaceManagerReport);
            
            if (warning == null)
            {
                return false;
            }

            return true;
        }

        protected bool HasErrors(XmlNode plugIn)
        {
            if (m_NamespaceManagerReport == null)
            {
                m_NamespaceManagerReport = new XmlNamespaceManager(plugIn.OwnerDocument.NameTable);
                
                m_NamespaceManagerReport.AddNamespace("adr", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
            }

            // Like HasWarnings, this looks only for a direct adr:Error child.
            XmlNode error = plugIn.SelectSingleNode("adr:Error", m_NamespaceManagerReport);

            if (error == null)
            {
                return false;
            }

            return true;
        }
    }
    #endregion

    #region Collect Snap Ins
    /// <summary>
    /// Collection class for collect snap ins
    /// </summary>
    internal class PlugInProxiesCollect : PlugInProxies
    {
        public PlugInProxiesCollect(Report report)
            : base(report)
        {
            // Selects every CollectPlugIn under CollectPlugIns, relative to the configuration
            // navigator.
            Initialize("adr:CollectPlugIns/adr:CollectPlugIn");
        }

        protected override PlugInProxy CreatePlugInProxy(IXPathNavigable init, int position)
        {
            return new PlugInProxyCollect(m_Report, init, position);
        }

        /// <summary>
        /// Calls all collect snap ins
        /// </summary>
        public void GenerateReport()
        {
            // Returns before any event is raised, so listeners see no phase at all when nothing is
            // configured.
            if (m_PlugInProxies == null || m_PlugInProxies.Count == 0)
            {
                EventLogHelper.WriteWarning("No collect plugIns configured.");
                return;
            }

            ReportingPhaseStartedEventArgs args = new ReportingPhaseStartedEventArgs(m_PlugInProxies.Count, ReportingPhase.Collect);

            OnReportingPhaseStarted(this, args);

            // If the report is unusable, the started and finished events still fire, but no
            // per-plug-in events are raised.
            if (m_Report != null
                && m_Report.IsValid
                && m_Report.ReportCollectNode != null
                && m_Report.ReportLogNode != null)
            {
                XmlDocument collectDocument = m_Report.ReportCollectNode.OwnerDocument;

                XmlNode collectPlugIns = null;
                
                XmlNamespaceManager xmlNamespaceManager = m_Report.XmlNamespaceManagerReport;

                // An existing PlugIns container is reused. If none exists, a new one is appended
                // under ReportCollectNode.
                collectPlugIns = collectDocument.SelectSingleNode("adr:ErrorReport/adr:Report/adr:PlugIns", xmlNamespaceManager);

                if (collectPlugIns == null)
                {
                    collectPlugIns = collectDocument.CreateElement("PlugIns", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                    m_Report.ReportCollectNode.AppendChild(collectPlugIns);
                }

                XmlDocument logDocument = m_Report.ReportLogNode.OwnerDocument;

                XmlNode logCollectPlugIns = null;

                logCollectPlugIns = logDocument.SelectSingleNode("adr:ErrorReport/adr:Report/adr:PlugIns", xmlNamespaceManager);
                
                if (logCollectPlugIns == null)
                {
                    logCollectPlugIns = logDocument.CreateElement("PlugIns", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                    m_Report.ReportLogNode.AppendChild(logCollectPlugIns);
                }

                XmlNode snapIn = null;

                snapIn = logCollectPlugIns.SelectSingleNode("Collect", xmlNamespaceManager);

                if (snapIn == null)
                {
                    snapIn = logDocument.CreateElement("Collect", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                    logCollectPlugIns.AppendChild(snapIn);
                }

                int pos = 0;

                foreach (PlugInProxyCollect collectPlugin in m_PlugInProxies)
                {
                    // pos counts every proxy reached, whether or not it runs, and it matches the
                    // index used in the processed event.
                    PlugInProcessingEventArgs a = new PlugInProcessingEventArgs(pos, ReportingPhase.Collect, collectPlugin.PlugInDescription);

                    OnPlugInProcessing(this, a);

                    bool hasWarnings = false;
                    bool hasErrors = false;

                    // A proxy that is not initialized, or whose processing event was cancelled, is
                    // skipped. It still gets a processed event, with both flags false.
                    if (collectPlugin.IsInitialized && !a.Cancel)
                    {
                        XmlElement plugIn = collectDocument.CreateElement("PlugIn", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                        collectPlugIns.AppendChild(plugIn);

                        // The plug-in writes into an element already attached to the collect
                        // document, so its output lands in the report directly.
                        collectPlugin.CollectData(plugIn);

                        // A deep import is needed because a node cannot be appended to a different
                        // XmlDocument. Only the copy is trimmed, so the collect document keeps the
                        // full output.
                        XmlNode log = logDocument.ImportNode(plugIn, true);
                        snapIn.AppendChild(log);

                        RemoveChild(log, "adr:Data", xmlNamespaceManager);
                        RemoveChild(log, "adr:Custom", xmlNamespaceManager);
                        RemoveChild(log, "adr:Attachments", xmlNamespaceManager);

                        // Runs after each plug-in that ran, so files left in the temp folder by
                        // one plug-in are gone before the next one starts.
                        FileHelper.ClearDirectory(m_Report.TempFolder);

                        // Checked on the untrimmed collect element, since adr:Warning and
                        // adr:Error are direct children that the trimming does not touch.
                        hasWarnings = this.HasWarnings(plugIn);
                        hasErrors = this.HasErrors(plugIn);

                        // Checked only after a plug-in has run and been logged, so cancelling
                        // through the collection flag stops the loop between plug-ins and not
                        // during one.
                        if (Cancel)
                            break;
                    }

                    PlugInProcessedEventArgs processedArgs = new PlugInProcessedEventArgs(pos++, ReportingPhase.Collect, hasWarnings, hasErrors, collectPlugin.PlugInDescription);

                    OnPlugInProcessed(this, processedArgs);
                }
            }

            OnReportingPhaseFinished(this, new ReportingPhaseFinishedEventArgs(ReportingPhase.Collect));
        }

        /// <summary>
        /// Removes only the first child matching the relative XPath; further matches stay. Nothing
        /// happens when there is no match.
        /// </summary>
        private void RemoveChild(XmlNode node, string xpath, XmlNamespaceManager namespaceManager)
        {
            XmlNode child = node.SelectSingleNode(xpath, namespaceManager);

            if (child != null)
            {
                node.RemoveChild(child);

            }
        }
    }
    #endregion
}
