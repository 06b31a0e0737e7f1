/*
 * Runs the merge phase of report generation. The constructor loads one PlugInProxyMerge per
 * MergePlugIn entry of the configuration, and MergeReport calls them in list order. Each merge
 * plug-in gets a fresh PlugIn element under one new Merge element in the report's PlugIns section.
 * It also gets a navigator on the configuration's CollectPlugIns element, which it may extend.
 * Phase-started, per-plug-in processing and processed, and phase-finished events bracket the run,
 * and handlers can skip a plug-in or stop the loop.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    internal class PlugInProxiesMerge : PlugInProxies
    {
        #region Constructors
        public PlugInProxiesMerge(Report report)
            : base(report)
        {
            // Selects the MergePlugIn entries under MergePlugIns with the adr prefix;
            // CreatePlugInProxy below supplies the proxy type for this phase.
            Initialize("adr:MergePlugIns/adr:MergePlugIn");
        }
        #endregion

        #region Overrides
        protected override PlugInProxy CreatePlugInProxy(IXPathNavigable init, int position)
        {
            return new PlugInProxyMerge(m_Report, init, position);
        }
        #endregion

        #region Methods
        public void MergeReport()
        {
            // With no proxies configured, no events are raised at all, not even phase started or
            // finished.
            if(m_PlugInProxies != null && m_PlugInProxies.Count > 0)
            {
                ReportingPhaseStartedEventArgs phaseStartedArgs = new ReportingPhaseStartedEventArgs(m_PlugInProxies.Count, ReportingPhase.Merge);
                OnReportingPhaseStarted(this, phaseStartedArgs);
                // When the report is not valid or has no ReportLogNode, the started and finished
                // events still fire but no plug-in runs in between.
                if (m_Report != null && m_Report.IsValid && m_Report.ReportLogNode != null)
                {
                    XPathNavigator configNagivator = m_Report.ConfigurationSpecial.ConfigurationRoot.CreateNavigator();
                    XPathNavigator collectPlugIns = configNagivator.SelectSingleNode("adr:CollectPlugIns", m_Report.XmlNamespaceManagerConfig);
                    // A missing CollectPlugIns element is created as the first child of the
                    // configuration root, so merge plug-ins always have a target for the collect
                    // entries they add. It is then selected again, because PrependChildElement
                    // leaves the navigator on the root.
                    if (collectPlugIns == null)
                    {
                        configNagivator.PrependChildElement(configNagivator.Prefix, "CollectPlugIns", configNagivator.LookupNamespace(configNagivator.Prefix), null);
                        collectPlugIns = configNagivator.SelectSingleNode("adr:CollectPlugIns", m_Report.XmlNamespaceManagerConfig);
                    }

                    XmlDocument xmlReportDoc = m_Report.ReportLogNode.OwnerDocument;
                    XmlNode plugInsNode = null;
                    plugInsNode = xmlReportDoc.SelectSingleNode("adr:ErrorReport/adr:Report/adr:PlugIns",m_Report.XmlNamespaceManagerReport);
                    if (plugInsNode == null)
                    {
                        plugInsNode = xmlReportDoc.CreateElement("PlugIns",    "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                        m_Report.ReportLogNode.AppendChild(plugInsNode);
                    }
                    // A new Merge element is appended on every call rather than looked up, so
                    // calling MergeReport twice produces two Merge sections.
                    XmlElement mergeNode = xmlReportDoc.CreateElement("Merge",    "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                    plugInsNode.AppendChild(mergeNode);
                    int pIndex = 0;
                    foreach (PlugInProxyMerge item in this.m_PlugInProxies)
                    {
                        PlugInProcessingEventArgs processingArgs = new PlugInProcessingEventArgs(pIndex, ReportingPhase.Merge, item.PlugInDescription);
                        OnPlugInProcessing(this, processingArgs);
                        bool warnings = false;
                        bool errors = false;
                        // A plug-in whose proxy failed to load, or that a Processing handler
                        // cancelled, gets no PlugIn element and is reported as processed with no
                        // warnings or errors.
                        if (item.IsInitialized && !processingArgs.Cancel)
                        {
                            XmlNode plugInNode = xmlReportDoc.CreateElement("PlugIn", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                            mergeNode.AppendChild(plugInNode);
                            item.Merge(plugInNode, collectPlugIns);
                            // Clear TempPath
                            FileHelper.ClearDirectory(m_Report.TempFolder);
                            warnings = HasWarnings(plugInNode);
                            errors = HasErrors(plugInNode);
                        }

                        // pIndex++ hands the current zero-based index to the event and then
                        // advances it, so indices stay in step with the Processing event even for
                        // skipped plug-ins.
                        PlugInProcessedEventArgs processedArgs = new PlugInProcessedEventArgs(pIndex++, ReportingPhase.Merge, warnings, errors, item.PlugInDescription);
                        OnPlugInProcessed(this, processedArgs);
                        // Cancel is checked only after the Processed event, so the current plug-in
                        // always finishes and reports before the loop stops.
                        if (Cancel)
                            break;
                    }
                }
                OnReportingPhaseFinished(this, new ReportingPhaseFinishedEventArgs(ReportingPhase.Merge));
            }
        }
        #endregion
    }
}
