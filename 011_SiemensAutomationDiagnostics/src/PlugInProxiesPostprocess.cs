/*
 * Runs the postprocess phase. One PlugInProxyPostProcess is built per PostProcessPlugIn entry of
 * the configuration, and PostProcessReport calls each in turn with its own PlugIn element and the
 * report's attachment collection. The PlugIn elements go under a PostProcess element inside the
 * report's PlugIns section, and both are created when not found. Phase and per-plug-in events wrap
 * the run as in the other phases, and a Processing handler can skip an individual plug-in.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    internal class PlugInProxiesPostprocess : PlugInProxies
    {
        #region Constructors
        public PlugInProxiesPostprocess(Report report)
            : base(report)
        {
            Initialize("adr:PostProcessPlugIns/adr:PostProcessPlugIn");
        }
        #endregion

        #region Overrides
        protected override PlugInProxy CreatePlugInProxy(IXPathNavigable init, int position)
        {
            return new PlugInProxyPostProcess(m_Report, init, position);
        }
        #endregion

        #region Methods
        public void PostProcessReport()
        {
            // An empty or missing proxy list raises no events.
            if(m_PlugInProxies != null && m_PlugInProxies.Count > 0)
            {
                ReportingPhaseStartedEventArgs phaseStartedArgs = new ReportingPhaseStartedEventArgs(m_PlugInProxies.Count, ReportingPhase.Postprocess);
                OnReportingPhaseStarted(this, phaseStartedArgs);
                // If the report is not valid or has no ReportLogNode, the started and finished
                // events still fire with no plug-in run in between.
                if (m_Report != null && m_Report.IsValid && m_Report.ReportLogNode != null)
                {
                    XmlDocument xmlReportDoc = m_Report.ReportLogNode.OwnerDocument;
                    XmlNode plugInsNode = null;
                    plugInsNode = xmlReportDoc.SelectSingleNode("adr:ErrorReport/adr:Report/adr:PlugIns", m_Report.XmlNamespaceManagerConfig);
                    if (plugInsNode == null)
                    {
                        plugInsNode = xmlReportDoc.CreateElement("PlugIns", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                        // A newly created PlugIns element is appended directly to ReportLogNode.
                        m_Report.ReportLogNode.AppendChild(plugInsNode);
                    }
                    XmlNode postprocessNode = null;
                    // The lookup is relative to plugInsNode; when it returns null, a new
                    // PostProcess element in the report namespace is appended there.
                    postprocessNode = plugInsNode.SelectSingleNode("PostProcess", m_Report.XmlNamespaceManagerReport);
                    if (postprocessNode == null)
                    {
                        postprocessNode = xmlReportDoc.CreateElement("PostProcess", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                        plugInsNode.AppendChild(postprocessNode);
                    }                    
                    int pIndex = 0;
                    foreach (PlugInProxyPostProcess item in this.m_PlugInProxies)
                    {
                        PlugInProcessingEventArgs processingArgs = new PlugInProcessingEventArgs(pIndex, ReportingPhase.Postprocess, item.PlugInDescription);
                        OnPlugInProcessing(this, processingArgs);
                        bool warnings = false;
                        bool errors = false;
                        // Skipped plug-ins, whether not initialized or cancelled by a Processing
                        // handler, still raise the Processed event with warnings and errors both
                        // false.
                        if (item.IsInitialized && !processingArgs.Cancel)
                        {
                            XmlElement plugInNode = xmlReportDoc.CreateElement("PlugIn", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");                            
                            postprocessNode.AppendChild(plugInNode);
                            // The full m_Report.Attachments collection is passed, including
                            // attachments marked Exclude, whereas the send phase filters those
                            // out.
                            item.PostProcessReport(plugInNode, m_Report.Attachments);
                            // Clear TempPath
                            FileHelper.ClearDirectory(m_Report.TempFolder);
                            // Warnings and errors are determined from the PlugIn element the proxy
                            // has just filled, including any Error element it added on failure.
                            warnings = HasWarnings(plugInNode);
                            errors = HasErrors(plugInNode);
                        }

                        // Unlike the other phases, this loop never checks the phase's Cancel, so every
                        // postprocess plug-in that no handler skips runs once the phase has started.
                        PlugInProcessedEventArgs processedArgs = new PlugInProcessedEventArgs(pIndex++, ReportingPhase.Postprocess, warnings, errors, item.PlugInDescription);
                        OnPlugInProcessed(this, processedArgs);
                    }
                }

                OnReportingPhaseFinished(this, new ReportingPhaseFinishedEventArgs(ReportingPhase.Postprocess));
            }
        }
        #endregion
    }
}
