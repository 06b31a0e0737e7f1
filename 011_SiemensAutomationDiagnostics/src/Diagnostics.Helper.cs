/*
 * Exposes a Report's process, product and report-file settings through read-only properties,
 * forwarding every read to the Report or to its GlobalConfiguration, ConfigurationSpecial or
 * CommandLineParameters. Nothing is cached, so each get reflects the Report's current state, and
 * setting ConfigurationSpecial or GlobalConfiguration here replaces them on the Report itself. The
 * two name-based lookups reject null or empty names before delegating.
 */
using System;
using System.Collections.Generic;

using Siemens.Automation.Diagnostics.Common;
using System.Globalization;

namespace Siemens.Automation.Diagnostics
{
    public class ReportConfiguration: IGlobalConfiguration,IReportConfiguration
    {
        /// <summary>
        /// The wrapped report, stored without a null check; with a null report, every member fails
        /// on first use.
        /// </summary>
        private Report m_Report;
        public ConfigurationSpecial ConfigurationSpecial
        {
            get { return m_Report.ConfigurationSpecial; }
            set { m_Report.ConfigurationSpecial=value; }
        }
        public GlobalConfiguration GlobalConfiguration
        {
            get { return m_Report.GlobalConfiguration; }
            set { m_Report.GlobalConfiguration=value; }
        }

        internal ReportConfiguration(Report report)
        {
            m_Report=report;
        }
        #region IReportConfiguration Members

        public string ProcessName
        {
            get { return this.GlobalConfiguration.ProcessName; }
        }

        public int ProcessId
        {
            get { return this.GlobalConfiguration.ProcessId; }
        }

        /// <summary>
        /// Comes from GlobalConfiguration.ProcessPath; there is no separate location value.
        /// </summary>
        public string ProcessLocation
        {
            get { return this.GlobalConfiguration.ProcessPath; }
        }

        public string ProductVersion
        {
            get { return GlobalConfiguration.ProductVersion; }
        }

        public string ReportFile
        {
            get { return m_Report.ReportFileSave; }
        }

        public String ReportFolder
        {
            get { return m_Report.ReportFolder; }
        }

        /// <summary>
        /// Null throws ArgumentNullException and an empty string throws ArgumentException; any
        /// other name goes to ConfigurationSpecial unchanged, so the result for an unknown name is
        /// whatever that lookup returns.
        /// </summary>
        public string GetGlobalAttribute(String name)
        {
            if (name == null) {
                throw new ArgumentNullException("name", "Value must not be null");
            }
            if (name.Length == 0) {
                throw new ArgumentException("String must not be empty", "name");

            }
            return ConfigurationSpecial.GetGlobalAttribute(name);
        }
       
        public string ProductName
        {
            get { return GlobalConfiguration.ProductName; }
        }

        public string ProductEdition
        {
            get { return m_Report.ProductEdition; }
        }

        public string Reason
        {
            get { return m_Report.CommandLineParameters.Reason; }
        }

        public bool IsProcessRunning 
        {
            get { return GlobalConfiguration.IsProcessRunning; }
        }

        public string ReportFileSend
        {
            get { return m_Report.ReportFileSend; }
        }

        public List<string> HtmlReportFiles
        {
            get { return m_Report.HtmlReportFiles; }
        }

        public DateTime ReportingTime 
        {
            get{ return m_Report.ReportingTime;}
        }

        /// <summary>
        /// The "D" format with the invariant culture gives 32 hex digits in hyphenated groups of
        /// 8-4-4-4-12, independent of the thread's culture.
        /// </summary>
        public string ReportId
        {
            get { return m_Report.Guid.ToString("D", CultureInfo.InvariantCulture); }
        }

        #endregion

        #region ICommandLineHelper Members

        /// <summary>
        /// Validated the same way as GetGlobalAttribute, then looked up in the report's
        /// command-line parameters.
        /// </summary>
        public string GetCommandLineItem(String name)
        {
            if (name == null) {
                throw new ArgumentNullException("name", "Value must not be null");
            }
            if (name.Length == 0) {
                throw new ArgumentException("String must not be empty", "name");

            }
            return m_Report.CommandLineParameters.GetCommandLineItem(name);
        }
        /// <summary>
        /// Gets a String-array with the command line parameters
        /// </summary>
        public string[] GetCommandLine()
        {
            // A null CommandLineItems gives an empty array.
            System.Collections.IDictionary items=m_Report.CommandLineParameters.CommandLineItems;
            // Sizing by Count lets CopyTo fill the array exactly; for example, three items give a
            // three-element array.
            String[] returnValue=new String[items!=null ? items.Count : 0];
            if(items!=null)
            {
                // Only values are copied and keys are dropped, in the dictionary's enumeration
                // order.
                items.Values.CopyTo(returnValue, 0);
            }
            return returnValue;

        }
        #endregion
    }
}
