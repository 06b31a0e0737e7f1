using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Globalization;


namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// Per-plug-in view over one Report: exposes the plug-in node's attributes plus global report
	/// settings, and forwards attribute and Initialization lookups to the report's
	/// ConfigurationSpecial with this plug-in's position.
	/// </summary>
	internal class ConfigurationFacade : IGlobalConfiguration, IPlugInConfiguration, IReportConfiguration
	{
		/// <summary>
		/// Stays -1 only until the constructor stores the caller's position; it is passed to
		/// ConfigurationSpecial on every lookup to pick between plug-ins that share the same Path
		/// and Type.
		/// </summary>
		private int m_Position = -1;
		
		/// <summary>
		/// Node in ADR which contains all attributes and Initialization node of current plugin
		/// </summary>
		private IXPathNavigable m_PlugIn = null;
		
		/// <summary>
		/// Path where plugin is located. [IPlugInConfiguration]
		/// </summary>
		private string m_Path = string.Empty;
		
		/// <summary>
		/// Type of plugin as fully qualified name. [IPlugInConfiguration]
		/// </summary>
		private string m_Type = string.Empty;
		
		/// <summary>
		/// File from which the configuration is taken. [IPlugInConfiguration]
		/// </summary>
		private string m_Origin = string.Empty;
		
		/// <summary>
		/// The plugin's purpose in a short text. [IPlugInConfiguration]
		/// </summary>
		private string m_Purpose = string.Empty;

        /// <summary>
        /// The name of the render class. [IPlugInConfiguration]
        /// </summary>
        private string m_RenderClassName = string.Empty;

        /// <summary>
        /// The assembly name of the render class. [IPlugInConfiguration]
        /// </summary>
        private string m_RenderClassAssembly = string.Empty;
		
		/// <summary>
		/// Whether ConfigurationFacade is fully initialized. [IPlugInConfiguration]
		/// </summary>
		private bool m_Initialized;
		
		/// <summary>
		/// Starts as an empty list per facade; the setter replaces it without any check, so it can
		/// become null.
		/// </summary>
		private List<string> m_AttachmentFiles;

		private Report m_Report;

        #region plugin configuration
		/// <summary>
		/// Node in ADR which contains all attributes and Initialization node of current plugIn. [IPlugInConfiguration]
		/// </summary>
		public IXPathNavigable PlugInNode 
		{
			get { return m_PlugIn; }
		}
		
		/// <summary>
		/// Path where plugin is located. [IPlugInConfiguration]
		/// </summary>
		public string PlugInPath 
		{
			get { return m_Path; }
		}

		/// <summary>
		/// Position of current plugin. [IPlugInConfiguration]
		/// </summary>
		public int Position 
		{
			get { return m_Position; }
		}

		/// <summary>
		/// Type of plugin as fully qualified name. [IPlugInConfiguration]
		/// </summary>
		public string PlugInType 
		{
			get { return m_Type; }
		}
		
		/// <summary>
		/// File from which the configuration is taken. [IPlugInConfiguration]
		/// </summary>
		public string Origin 
		{
			get { return m_Origin; }
		}
		
		/// <summary>
		/// Purpose for which the plugIn is used. [IPlugInConfiguration]
		/// </summary>
		public string Purpose 
		{
			get { return m_Purpose; }
		}

        /// <summary>
        /// The name of the class which provides the IReportRendering object. [IPlugInConfiguration]
        /// </summary>
        public string RenderClassName
        {
            get { return m_RenderClassName; }
        }

        /// <summary>
        /// The name of the assembly which provides the IReportRendering object. [IPlugInConfiguration]
        /// </summary>
        public string RenderClassAssembly
        {
            get { return m_RenderClassAssembly; }
        }
		
		/// <summary>
		/// Specifies if the facade is fully initialized. [IPlugInConfiguration]
		/// </summary>
		public bool IsInitialized 
		{
			get { return m_Initialized; }
		}
		#endregion plugin configuration

		#region constructor
		/// <summary>
		/// Throws on a null node and also when the node lacks a non-empty Type, Path or Origin;
		/// report is stored unchecked and is only dereferenced later.
		/// </summary>
		public ConfigurationFacade(Report report, IXPathNavigable plugIn, int position)
		{
            m_Initialized = false;
			
			if (plugIn == null)
			{
				throw new ArgumentNullException ("plug-in", "Reference is null");
			}

			/* get configuration data for plugin */
			m_Report = report;
			m_Position = position;
			
			m_AttachmentFiles = new List<string>();
			
			XPathNavigator pathNav = plugIn.CreateNavigator();
			// A node without attributes leaves Type, Path and Origin empty, which the check below
			// turns into an exception.
			if (pathNav.HasAttributes)
			{
				m_Type = pathNav.GetAttribute("Type", String.Empty);
				m_Path = pathNav.GetAttribute("Path", String.Empty);
				m_Origin = pathNav.GetAttribute("Origin", String.Empty);
                m_Purpose = pathNav.GetAttribute("Purpose", String.Empty);
                m_RenderClassName = pathNav.GetAttribute("RenderClassName", String.Empty);
                m_RenderClassAssembly = pathNav.GetAttribute("RenderAssemblyName", String.Empty);

                // Both render attributes must be present; if either is missing, both are replaced
                // so class and assembly always come from the same pair.
                if (m_RenderClassName.Length == 0 || m_RenderClassAssembly.Length == 0)
                {
                    m_RenderClassName = "Siemens.Automation.Diagnostics.DefaultPlugInRenderer";
                    // Resolved against the location of the executing assembly, not the current
                    // working directory.
                    m_RenderClassAssembly = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Siemens.Automation.Diagnostics.Implementation.dll");
                }
			}
			
			// Path, Type and Origin are all required: the lookups query by Path and Type, and
			// Origin is set on every configured plug-in by ConfigurationSpecial.
			if (m_Path == null || m_Path.Length == 0 || m_Type == null || m_Type.Length == 0 || m_Origin == null || m_Origin.Length == 0)
			{
				m_Path = null;
				m_Type = null;
				m_Origin = null;
				m_PlugIn = null;
			}
			else
			{
				m_PlugIn = plugIn;
			}
			
			if (m_PlugIn == null)
			{
				// Reached only when a required attribute is missing, yet it reports a null
				// argument.
				throw new ArgumentNullException("plugIn", "Object not set!");
			}
			
			// Set last, so the guarded members below are usable only after every check above has
			// passed.
			m_Initialized = true;
		}
		#endregion constructor

		#region internal properties
		/// <summary>
		/// The node's element name (for example CollectPlugIn) selects the plug-in group in the
		/// configuration file.
		/// </summary>
		private IXPathNavigable InternalGetPlugInInitialization()
		{
			IXPathNavigable plugInInitailization = null;
			
			/* each request is passed to ConfigurationSpecial to provide additional attributes */
			plugInInitailization = m_Report.ConfigurationSpecial.GetPlugInInitialization(
					m_PlugIn.CreateNavigator().Name,
					m_Path,
					m_Type,
					m_Position);
			
			return plugInInitailization;
		}
		
		private string InternalGetPlugInAttribute(string attributeName)
		{
			string result = null;

			/* each request is passed to ConfigurationSpecial to provide additional attributes */
			result = m_Report.ConfigurationSpecial.GetPlugInAttribute(
					m_PlugIn.CreateNavigator().Name,
					m_Path,
					m_Type,
					attributeName,
					m_Position);
			
			return result;
		}
	#endregion internal properties
	
		#region IPlugInConfiguration
		/// <summary>
		/// Set/Get relative file path(s) of collected data for following plugIns. [IPlugInConfiguration]
		/// </summary>
		public List<string> AttachmentFiles
		{
			get
			{
				// Only the getter is guarded; the setter works even on an uninitialized facade.
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_AttachmentFiles;
			}
			set
			{
				m_AttachmentFiles = value;
			}
		}
		
		/// <summary>
		/// Configuration XML data which belongs to this plugin [IPlugInConfiguration]
		/// </summary>
		public IXPathNavigable Initialization 
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return InternalGetPlugInInitialization();
			}
		}
		
		public string GetPlugInAttribute(string name)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Not initialized");
			}
			return InternalGetPlugInAttribute(name);
		}
		#endregion IPlugInConfiguration
		
		#region IGlobalConfiguration Members
		/// <summary>
		/// Name of process for which report is generated. [IGlobalConfiguration]
		/// </summary>
		public string ProcessName 
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.GlobalConfiguration.ProcessName;
			}
		}
		
		/// <summary>
		/// Id of the process for which report is generated. [IGlobalConfiguration]
		/// </summary>
		public int ProcessId 
		{
			get
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.GlobalConfiguration.ProcessId;
			}
		}

		/// <summary>
		/// Location of process for which report is generated. [IGlobalConfiguration]
		/// </summary>
		public string ProcessLocation 
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.GlobalConfiguration.ProcessPath;
			}
		}
		
		/// <summary>
		/// Version of the product [IGlobalConfiguration]
		/// </summary>
		public string ProductVersion
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.GlobalConfiguration.ProductVersion;
			}
		}
		
		/// <summary>
		/// Full path to report file (saved report file) [IGlobalConfiguration]
		/// </summary>
		public string ReportFile 
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.ReportFileSave;
			}
		}
		
		/// <summary>
		/// Full path to report folder. [IGlobalConfiguration]
		/// </summary>
		public string ReportFolder 
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.ReportFolder;
			}
		}
		
		/// <summary>
		/// Unlike the other members, this one has no initialization check.
		/// </summary>
		public string TempFolder
		{
			get 
			{
				return m_Report.TempFolder;
			}
		}
		
		/// <summary>
		/// Gets GlobalAttribute. [IGlobalConfiguration]
		/// Forwarded to ConfigurationSpecial
		/// </summary>
		public string GetGlobalAttribute(string name)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Not initialized");
			}
			if (name == null) 
			{
				throw new ArgumentNullException ("name", "Value must not be null");
			}
			if (name.Length == 0) 
			{
				throw new ArgumentException ("String must not be empty", "name");
			}
			return m_Report.ConfigurationSpecial.GetGlobalAttribute(name);
		}

		/// <summary>
		/// The name of the product as defined in StartInfo object. (see. StartInfo). [IGlobalConfiguration]
		/// </summary>
		public string ProductName
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.GlobalConfiguration.ProductName;
			}
		}

		/// <summary>
		/// The product edition, or null if none is known. [IGlobalConfiguration]
		/// </summary>
		public string ProductEdition
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.ProductEdition;
			}
		}

		/// <summary>
		/// Reason why report gets generated. (-reason=SomeReason) [IGlobalConfiguration]
		/// </summary>
		public string Reason
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.CommandLineParameters.Reason;
			}
		}
		
		/// <summary>
		/// Returns a value that indicates if the process is still running. [IGlobalConfiguration]
		/// </summary>
		public bool IsProcessRunning
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.GlobalConfiguration.IsProcessRunning;
			}
		}

		/// <summary>
		/// Full path to report file (for send) [IGlobalConfiguration]
		/// </summary>
		public string ReportFileSend 
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.ReportFileSend;
			}
		}
		
		public List<string> HtmlReportFiles
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.HtmlReportFiles;
			}
		}

		/// <summary>
		/// Returns the time when the report was generated. [IGlobalConfiguration]
		/// </summary>
		public DateTime ReportingTime
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				return m_Report.ReportingTime;
			}
		}

		/// <summary>
		/// Returns a unique report id. [IGlobalConfiguration]
		/// </summary>
		public string ReportId
		{
			get 
			{
				if (!IsInitialized)
				{
					throw new InvalidOperationException("Not initialized");
				}
				
				// "D" gives the hyphenated 36-character form, e.g.
				// 3f2504e0-4f89-11d3-9a0c-0305e82c3301.
				return m_Report.Guid.ToString("D", CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Returns the requested command line switch. [IGlobalConfiguration]
		/// </summary>
		public string GetCommandLineItem(string name)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Not initialized");
			}
			if (name == null) 
			{
				throw new ArgumentNullException ("name", "Value must not be null");
			}
			if (name.Length == 0) 
			{
				throw new ArgumentException ("String must not be empty", "name");
			}
			return m_Report.CommandLineParameters.GetCommandLineItem(name);
		}
		
		/// <summary>
		/// Returns the command line switches as string array. [IGlobalConfiguration]
		/// </summary>
		public string[] GetCommandLine()
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Not initialized");
			}
			System.Collections.IDictionary parameters = m_Report.CommandLineParameters.CommandLineItems;
			// The array length is taken from Count before the null check below, so a null
			// dictionary fails here rather than being skipped.
			string[] parametersArray = new string[parameters.Count];
			if (parameters != null)
			{
				parameters.Values.CopyTo(parametersArray, 0);
			}
			return parametersArray;
		}
		#endregion IGlobalConfiguration Members
	}
}
