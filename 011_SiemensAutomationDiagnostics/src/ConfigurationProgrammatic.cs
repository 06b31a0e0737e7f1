/*
 * Builds a configuration entirely in code, with no .adr file: Initialize fills the global
 * attribute table with fixed defaults for report file names, folders and flags, marks the
 * configuration valid, and links an optional previous configuration. Both constructors funnel into
 * Initialize, passing null when there is no previous configuration.
 */
using System;
using System.Collections;

namespace Siemens.Automation.Diagnostics
{
	public class ConfigurationProgrammatic : ConfigurationBase
	{
		public ConfigurationProgrammatic() 
		{ 
			Initialize(null);
		}
		
		public ConfigurationProgrammatic(ConfigurationBase previous) 
		{ 
			Initialize(previous);
		}
		
		protected virtual void Initialize(ConfigurationBase previous)
		{
			this.GlobalAttributesTable = new Hashtable();
			this.PlugInAttributesTable = new Hashtable();
			this.PlugInInitializationTable = new Hashtable();
			if (this.GlobalAttributesTable != null)
			{
				this.GlobalAttributesTable["IncludeConfigFile"] = "false";
				this.GlobalAttributesTable["IncludeHtml"] = "false";
				this.GlobalAttributesTable["Keep"] = "true";
				this.GlobalAttributesTable["Restart"] = "false";
				// Silent follows whether the process can show UI, so a non-interactive process
				// such as a service gets "true" and never tries to show a dialog.
				if (Environment.UserInteractive)
				{
					this.GlobalAttributesTable["Silent"] = "false";
				}
				else
				{
					this.GlobalAttributesTable["Silent"] = "true";
				}
				this.GlobalAttributesTable["ReportFileNameSave"] = "ErrorReportCollected.xml";
				this.GlobalAttributesTable["ReportFileNameSend"] = "ErrorReport.xml";
				this.GlobalAttributesTable["ReportFileNameLog"] = "ErrorReportLog.xml";
				this.GlobalAttributesTable["AttachmentFolder"] = "Attachment";
				this.GlobalAttributesTable["TempFolder"] = "Temp";
				this.GlobalAttributesTable["HtmlFolder"] = "Html";
				this.GlobalAttributesTable["ReportFolderPrefix"] = "Report_";
				this.GlobalAttributesTable["DataCollectionPolicyLocation"] = "DataCollectionPolicy.htm";
				this.Valid = true;
			}
			
			// A previous configuration is kept only when it reports IsValid; an invalid one is
			// logged and dropped, leaving Previous null.
			this.Previous = null;
			if (previous != null)
			{
				if (previous.IsValid)
				{
					this.Previous = previous;
				}
				else
				{
					EventLogHelper.WriteError("Given configuration Base is invalid, so it is not used");
				}
			}
		}
	}
}
