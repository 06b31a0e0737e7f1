using System;
using System.Xml;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Runs the configured preprocess plug-ins, writing each one's result under the PreProcess
    /// element of the report.
    /// </summary>
    internal class PlugInProxiesPreprocess : PlugInProxies
    {
        #region Constructors
        public PlugInProxiesPreprocess(Report report)
            : base(report)
        {
            // The XPath selects the preprocess plug-in entries in the configuration, one proxy per
            // matching node.
            Initialize("adr:PreProcessPlugIns/adr:PreProcessPlugIn");
        }
        #endregion

        #region Overrides
        protected override PlugInProxy CreatePlugInProxy(IXPathNavigable init, int position)
        {
            return new PlugInProxyPreProcess(m_Report, init, position);
        }
        #endregion

        #region Methods
		/*FUNCTION:-------------------------------------------------------
        * Name:             PreProcessReport
        * Description:      Method for processing the PreProcess PlugIns.
         *               Inside the method the Report xml will be filled. First it is check
         *               for the PlugIn section, if it is not existing it will be added.
         *               Second it is checked if a preprocess section is existing under it, 
         *               if not it will also be added. Then at last the PreProcessData method 
         *               from the PlugIn is called, if it is not null.
        * Parameter:        -
        * Return:           -
        -----------------------------------------------------------------FUNCTEND*/
        public void PreProcessReport()
        {
            // check if there are any PreProcessPlugIns to process
            if (m_PlugInProxies != null && m_PlugInProxies.Count > 0)
            {
                // The started event carries the plug-in count so listeners can size progress, even
                // if the report turns out invalid and nothing runs.
                ReportingPhaseStartedEventArgs phaseStartedArgs = new ReportingPhaseStartedEventArgs(m_PlugInProxies.Count, ReportingPhase.Preprocess);
                OnReportingPhaseStarted(this, phaseStartedArgs);
                // check if parameters are valid and LogReport has been copied
                if (m_Report != null && m_Report.IsValid && m_Report.ReportLogNode != null)
                {
                    // LogReport can be found under: ErrorReport.Report
                    // Document to work on
                    XmlDocument xmlReportDoc = m_Report.ReportLogNode.OwnerDocument;
                    // check for PlugIns in Report and create if not found
                    XmlNode plugInsNode = null;
                    // try to find the PlugIns node
                    plugInsNode = xmlReportDoc.SelectSingleNode("adr:ErrorReport/adr:Report/adr:PlugIns", m_Report.XmlNamespaceManagerConfig);
                    // if ist does not exist create it
                    if (plugInsNode == null)
                    {
                        plugInsNode = xmlReportDoc.CreateElement("PlugIns", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                        m_Report.ReportLogNode.AppendChild(plugInsNode);
                    }
                    // check for PreProcess node and create if not found
                    XmlNode preProcessNode = null;
                    // try to find the PreProcess node
                    preProcessNode = plugInsNode.SelectSingleNode("PreProcess", m_Report.XmlNamespaceManagerReport);
                    // if ist does not exist create it
                    if (preProcessNode == null)
                    {
                        preProcessNode = xmlReportDoc.CreateElement("PreProcess", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                        plugInsNode.AppendChild(preProcessNode);
                    }
                    // call each preprocess plugIn
                    int pIndex = 0;
                    foreach (PlugInProxyPreProcess item in this.m_PlugInProxies)
                    {
                        PlugInProcessingEventArgs processingArgs = new PlugInProcessingEventArgs(pIndex, ReportingPhase.Preprocess, item.PlugInDescription);
                        OnPlugInProcessing(this, processingArgs);
                        bool warnings = false;
                        bool errors = false;

                        // A plug-in that failed to load still raises processing and processed
                        // events, but no PlugIn element is written for it.
                        if (item.IsInitialized && !processingArgs.Cancel)
                        {
                            // The PlugIn element is attached before the call so that the plug-in
                            // writes straight into the report document.
                            XmlElement plugInNode = xmlReportDoc.CreateElement("PlugIn", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                            preProcessNode.AppendChild(plugInNode);
                            item.PreProcessData(plugInNode, m_Report.Attachments);
                            // Clear TempPath
                            FileHelper.ClearDirectory(m_Report.TempFolder);
                            // Warnings and errors are read from what the plug-in wrote into its
                            // own node.
                            warnings = HasWarnings(plugInNode);
                            errors = HasErrors(plugInNode);
                        }

                        // Both events use the same index for one plug-in; the index is increased
                        // only here.
                        PlugInProcessedEventArgs processedArgs = new PlugInProcessedEventArgs(pIndex++, ReportingPhase.Preprocess, warnings, errors, item.PlugInDescription);
                        OnPlugInProcessed(this, processedArgs);
                        // Cancel is checked between plug-ins only; a running plug-in always
                        // completes.
                        if (Cancel)
                            break;
                    }
                }
                // Raised whenever the started event was raised, including after a cancel.
                OnReportingPhaseFinished(this, new ReportingPhaseFinishedEventArgs(ReportingPhase.Preprocess));
            }
        }
        #endregion
    }
}
