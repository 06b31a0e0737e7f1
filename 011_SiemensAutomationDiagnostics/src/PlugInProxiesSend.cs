/*
 * Runs the send phase and decides beforehand whether sending is allowed. One PlugInProxySend is
 * built per SendPlugIn configuration entry. CanSend adds up the size of the send report file plus
 * every attachment not marked Exclude, and asks each loaded plug-in whether it accepts that many
 * kilobytes. SendReport then gives each plug-in its own PlugIn element under the report's Send
 * section together with the same filtered attachment list. It raises phase and per-plug-in events
 * around the calls and stops after the current plug-in once Cancel is set.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    internal class PlugInProxiesSend : PlugInProxies
    {
        #region Constructors
        public PlugInProxiesSend(Report report)
            : base(report)
        {
            Initialize("adr:SendPlugIns/adr:SendPlugIn");
        }
        #endregion

        #region Overrides
        protected override PlugInProxy CreatePlugInProxy(IXPathNavigable init, int position)
        {
            return new PlugInProxySend(m_Report, init, position);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true when no send plug-ins are configured; otherwise returns true only if every
        /// initialized plug-in accepts the total size, and the first refusal ends the check.
        /// </summary>
        public bool CanSend()
        {
            if (m_PlugInProxies == null || m_PlugInProxies.Count == 0)
            {
                return true;
            }

            // Get file size
            long reportSize = 0;
            Collection<IAttachmentInfo> attachmentInfos = m_Report.Attachments;
            foreach (IAttachmentInfo attachmentInfo in attachmentInfos)
            {
                if (!attachmentInfo.Exclude)
                {
                    // Attachments marked Exclude do not count toward the size.
                    reportSize = reportSize + attachmentInfo.Size;
                }
            }
            FileInfo reportFileInfo = null;
            FileHelper.GetFileInfo(m_Report.ReportFileSend, out reportFileInfo);
            // reportFileInfo.Length is used without a null check, so GetFileInfo has to yield a
            // FileInfo for ReportFileSend.
            reportSize = reportSize + reportFileInfo.Length;

            // Check every PlugIn
            bool canSend = true;
            foreach (PlugInProxySend item in m_PlugInProxies)
            {
                // Plug-ins that failed to load are not asked, so if none loaded the result stays
                // true.
                if (item.IsInitialized)
                {
                    // The byte total is divided by 1024 with integer division, so a plug-in sees
                    // whole kilobytes rounded down: 1,500,000 bytes becomes 1464.
                    canSend = item.CanSend(reportSize / 1024);
                    if (canSend == false)
                    {
                        // No need to check other PlugIns
                        break;
                    }
                }
            }
            return canSend;
        }

        public void SendReport()
        {
            if (m_PlugInProxies != null && m_PlugInProxies.Count > 0)
            {
                // Reporting      
                ReportingPhaseStartedEventArgs phaseStartedArgs = new ReportingPhaseStartedEventArgs(m_PlugInProxies.Count, ReportingPhase.Send);
                OnReportingPhaseStarted(this, phaseStartedArgs);

                // When the report is not usable, only the started and finished events fire and no
                // plug-in is called.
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
                        // A newly created PlugIns element is appended directly to ReportLogNode.
                        plugInsNode = xmlReportDoc.CreateElement("PlugIns", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                        m_Report.ReportLogNode.AppendChild(plugInsNode);
                    }
                    // check for Send node and create if not found
                    XmlNode sendNode = null;
                    // try to find the Send node
                    sendNode = plugInsNode.SelectSingleNode("Send", m_Report.XmlNamespaceManagerReport);
                    // if ist does not exist create it
                    if (sendNode == null)
                    {
                        // The Send lookup is relative to plugInsNode; when it finds nothing, a new
                        // Send element in the report namespace is appended there.
                        sendNode = xmlReportDoc.CreateElement("Send", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                        plugInsNode.AppendChild(sendNode);
                    }

                    // Get attachment-collection for send plugin interface
                    Collection<IAttachmentInfo> attachmentInfosSend = new Collection<IAttachmentInfo>();
                    Collection<IAttachmentInfo> attachmentInfos = m_Report.Attachments;
                    // The send list is built once before the loop, so every plug-in receives the
                    // same collection, and attachments marked Exclude never reach SendData.
                    foreach (IAttachmentInfo attachmentInfo in attachmentInfos)
                    {
                        if (!attachmentInfo.Exclude)
                        {
                            attachmentInfosSend.Add(attachmentInfo);
                        }
                    }

                    // Call each Send PlugIn
                    int pIndex = 0;
                    foreach (PlugInProxySend item in m_PlugInProxies)
                    {
                        PlugInProcessingEventArgs processingArgs = new PlugInProcessingEventArgs(pIndex, ReportingPhase.Send, item.PlugInDescription);
                        OnPlugInProcessing(this, processingArgs);
                        bool warnings = false;
                        bool errors = false;

                        // Plug-ins that failed to load or were cancelled by a Processing handler
                        // get no PlugIn element and report no warnings or errors.
                        if (item.IsInitialized && !processingArgs.Cancel)
                        {
                            XmlElement plugInNode = xmlReportDoc.CreateElement("PlugIn", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
                            sendNode.AppendChild(plugInNode);
                            item.SendData(plugInNode, attachmentInfosSend);
                            // Clear TempPath
                            FileHelper.ClearDirectory(m_Report.TempFolder);
                            warnings = HasWarnings(plugInNode);
                            errors = HasErrors(plugInNode);
                        }

                        // pIndex++ passes the current zero-based index and then advances it,
                        // keeping the Processed index equal to the matching Processing index.
                        PlugInProcessedEventArgs processedArgs = new PlugInProcessedEventArgs(pIndex++, ReportingPhase.Send, warnings, errors, item.PlugInDescription);
                        OnPlugInProcessed(this, processedArgs);
                        // Cancel is read after each Processed event; once it is set, the remaining
                        // send plug-ins are not called and only the finished event follows.
                        if (Cancel)
                            break;
                    }
                }

                // The finished event fires even when the report was invalid or the loop stopped
                // early.
                OnReportingPhaseFinished(this, new ReportingPhaseFinishedEventArgs(ReportingPhase.Send));
            }
        }
        #endregion
    }
}
