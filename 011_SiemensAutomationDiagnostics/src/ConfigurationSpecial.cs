/*
 * Reads report configuration from an .adr XML file, validates it against a schema embedded in the
 * assembly, and exposes its global and per-plug-in attributes to the report pipeline. The
 * constructor picks the file, GetConfiguration loads it through LoadConfigurationFile and selects
 * the Report element for the run's reason, and AddOriginAttributes stamps each plug-in element
 * with the file name. Lookups go through ConfigurationBase, and the protected overrides here
 * answer them from the selected Report element. Per-plug-in lookups store the caller's position in
 * a shared field before delegating, so that position is only meaningful during the call that set
 * it.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Globalization;

namespace Siemens.Automation.Diagnostics
{
	public class ConfigurationSpecial : ConfigurationBase
	{
		#region fields
		private XmlNode m_ConfigurationRoot;
		private string m_ConfigurationFile;
		private XmlNamespaceManager m_NamespaceManager;
		private bool m_IsGuiDisabled;
		private bool m_Silent;
		#endregion fields

		#region public properties
		/// <summary>
		/// Prefix of the report folder name
		/// </summary>
		public string ReportFolderPrefix 
		{
			get { return this.GetGlobalAttribute ("ReportFolderPrefix"); }
		}
		
		/// <summary>
		/// Indicates if an automatic restart of process is desired
		/// </summary>
		public bool Restart 
		{
			get 
			{
				// Flags are compared case-insensitively against "true", so "TRUE" gives true,
				// while "yes", an empty value or a missing attribute gives false.
				return String.Equals(this.GetGlobalAttribute ("Restart"), "true", StringComparison.InvariantCultureIgnoreCase);
			}
		}
		
		/// <summary>
		/// Indicates if an Html report should be generated
		/// </summary>
		public bool IncludeHtml 
		{
			get 
			{
				return String.Equals(this.GetGlobalAttribute ("IncludeHtml"), "true", StringComparison.InvariantCultureIgnoreCase);
			}
		}
		
		/// <summary>
		/// Indicates if a copy of the report configuration should be created
		/// </summary>
		public bool IncludeConfigFile 
		{
			get 
			{
				return String.Equals(this.GetGlobalAttribute ("IncludeConfigFile"), "true", StringComparison.InvariantCultureIgnoreCase);
			}
		}
		
		/// <summary>
		/// Indicates if UI should be suppressed
		/// </summary>
		public bool Silent 
		{
			get 
			{
				return String.Equals(this.GetGlobalAttribute ("Silent"), "true", StringComparison.InvariantCultureIgnoreCase);
			}
		}
		
		/// <summary>
		/// Indicates if UI is disabled
		/// </summary>
		public bool IsGuiDisabled 
		{
			get { return m_IsGuiDisabled; }
		}
		
		/// <summary>
		/// Indicates if report directory should be saved
		/// </summary>
		public bool Keep
		{
			get 
			{
				return String.Equals(this.GetGlobalAttribute ("Keep"), "true", StringComparison.InvariantCultureIgnoreCase);
			}
		}
		
		/// <summary>
		/// Loads the assembly named by CustomUiDirectAssembly and creates CustomUiDirectClass from
		/// it; both attributes must be non-empty. A type that is not found or does not implement
		/// ICustomUI yields null, and any load or creation exception is logged and also yields
		/// null.
		/// </summary>
		public ICustomUI CustomUIDirect
		{
			get
			{
				ICustomUI customUI = null;
				string className = null;
				string assemblyName = null;
				try
				{
					className = this.GetGlobalAttribute ("CustomUiDirectClass");
					assemblyName = this.GetGlobalAttribute ("CustomUiDirectAssembly");
					if (className != null && assemblyName != null && className.Length > 0 && assemblyName.Length > 0)
					{
						Assembly assembly = Assembly.LoadFrom (assemblyName);
						customUI = assembly.CreateInstance(className) as ICustomUI;
					}
				}
				catch (Exception e)
				{
					EventLogHelper.WriteError ("(CustomUIDirect Assembly = " + assemblyName + ", Class = " + className + "): Creation of ICustomUI failed!", e);
				}
				return customUI;
			}
		}
		
		
		/// <summary>
		/// Same pattern as CustomUIDirect, driven by the CustomUiIndirectClass and
		/// CustomUiIndirectAssembly attributes.
		/// </summary>
		public ICustomUI CustomUIIndirect
		{
			get
			{
				ICustomUI customUIIndirect = null;
				string className = null;
				string assemblyName = null;
				try
				{
					className = this.GetGlobalAttribute ("CustomUiIndirectClass");
					assemblyName = this.GetGlobalAttribute ("CustomUiIndirectAssembly");
					if (className != null && assemblyName != null && className.Length > 0 && assemblyName.Length > 0)
					{
						Assembly assembly = Assembly.LoadFrom (assemblyName);
						customUIIndirect = assembly.CreateInstance(className) as ICustomUI;
					}
				}
				catch (Exception e)
				{
					EventLogHelper.WriteError ("(CustomUIDirect Assembly = " + assemblyName + ", Class = " + className + "): Creation of ICustomUI failed!", e);
				}
				return customUIIndirect;
			}
		}
		
		
		/// <summary>
		/// Creates the report-wide renderer from the global RenderClassName and RenderAssemblyName
		/// attributes; the same attribute names also appear on plug-in nodes, where
		/// ConfigurationFacade substitutes a default renderer when either is empty.
		/// </summary>
		public IReportRendering ReportRenderer
		{
			get
			{
				IReportRendering reportRendering = null;
				string className = null;
				string assemblyName = null;
				try
				{
					className = this.GetGlobalAttribute ("RenderClassName");
					assemblyName = this.GetGlobalAttribute ("RenderAssemblyName");
					if (className != null && assemblyName != null && className.Length > 0 && assemblyName.Length > 0)
					{
						Assembly assembly = Assembly.LoadFrom (assemblyName);
                        reportRendering = assembly.CreateInstance(className) as IReportRendering;
					}
				}
				catch (Exception e)
				{
					EventLogHelper.WriteError ("(ReportRenderer Path = " + assemblyName + ", Type = " + className + "): Creation of IReportRendering failed!", e);
				}
				return reportRendering;
			}
		}
		
        public string ReportRenderClass
        {
            get
            {
                return this.GetGlobalAttribute("RenderClassName");
            }
        }

        public string ReportRenderAssembly
        {
            get
            {
                return this.GetGlobalAttribute("RenderAssemblyName");
            }
        }
		
		public string ReportFolder
		{
			get { return this.GetGlobalAttribute ("ReportFolderPath"); }
		}
		
		public string AttachmentFolder
		{
			get { return this.GetGlobalAttribute ("AttachmentFolder"); }
		}
		
		public string TempFolder
		{
			get { return this.GetGlobalAttribute ("TempFolder"); }
		}
		
		public string HtmlFolder
		{
			get { return this.GetGlobalAttribute ("HtmlFolder"); }
			
		}
		
		public string ReportFileNameSave
		{
			get { return this.GetGlobalAttribute ("ReportFileNameSave"); }
		}
		
		public string ReportFileNameSend
		{
			get { return this.GetGlobalAttribute ("ReportFileNameSend"); }
		}
		
		public string ReportFileNameLog
		{
			get { return this.GetGlobalAttribute ("ReportFileNameLog"); }
		}
		#endregion public properties
	
		#region private properties
		/// <summary>
		/// Position of the plug-in currently being looked up, written by GetPlugInAttribute and
		/// GetPlugInInitialization just before they call the base class, and read by the overrides
		/// that resolve duplicate plug-in entries.
		/// </summary>
		int  m_Position = -1;
		bool m_ValidXml = true;
		#endregion private properties
		
		#region constructor
		/// <summary>
		/// The configuration is Valid only when a file was found and a matching Report element was
		/// selected; the command-line overrides at the end are applied either way.
		/// </summary>
		public ConfigurationSpecial(ConfigurationBase configurationBase, string processPath, CommandLineParameters commandLine)
		{
			this.Valid    = false;
			this.Previous = configurationBase;
			
			if (commandLine == null)
			{
				commandLine = new CommandLineParameters (null);
			}
			
			this.GlobalAttributesTable = new Hashtable();
			this.PlugInAttributesTable = new Hashtable();
			this.PlugInInitializationTable = new Hashtable();

			// An explicit ADR file from the command line that does not exist leaves no file at
			// all; the process-path fallback is tried only when no ADR file was given.
			if (commandLine.HasAdrFile)
			{
				m_ConfigurationFile = commandLine.AdrFile;
				if (!File.Exists(m_ConfigurationFile))
				{
					m_ConfigurationFile = null;
				}
			}
			else if (processPath != null)
			{
				// For example, a process path "C:\app\tool.exe" looks for "C:\app\tool.exe.adr".
				m_ConfigurationFile = processPath + ".adr";
				if (!File.Exists (m_ConfigurationFile))
				{
                    m_ConfigurationFile = null;
				}
			}
			
			/* read configuration file */
			if (m_ConfigurationFile != null)
			{
				m_ConfigurationRoot = null;
				GetConfiguration (commandLine.Reason);
				
			    // Origin is only added once a root exists, because AddOriginAttributes queries
			    // relative to m_ConfigurationRoot; ConfigurationFacade rejects plug-in nodes whose
			    // Origin is empty.
			    if (m_ConfigurationRoot != null)
				{
					/* add origin attribute to all plugins */
					AddOriginAttributes (Path.GetFileName(m_ConfigurationFile));
					this.Valid = true;
				}
			}

			/* set parameters of command line */
			if (commandLine.HasSilentFlag)
			{
				// The boolean is written as lowercase "true" or "false", matching the values the
				// flag properties compare against.
				SetGlobalAttribute ("Silent", commandLine.Silent.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
			}
			if (commandLine.HasReportFolder)
			{
				SetGlobalAttribute ("ReportFolderPath", commandLine.ReportFolder);
			}
			if (commandLine.HasReportFileNameSend)
			{
				SetGlobalAttribute ("ReportFileNameSend", commandLine.ReportFileNameSend);
			}
		}
	#endregion constructor
		
		#region internal properties
		/// <summary>
		/// Picks the Report element for the given reason, falling back to the Report element that
		/// has no Reason attribute. The finally block always stores the result, so a failed load or
		/// an XmlException leaves m_ConfigurationRoot null.
		/// </summary>
		private void GetConfiguration(string reason)
		{
			if (m_ConfigurationFile != null)
			{
				XmlDocument configDocument = null;
				XmlNode configurationRoot = null;
				string query = null;

				try
				{
					configDocument = new XmlDocument();
					bool valid = this.LoadConfigurationFile(configDocument);

					/* handle namespace */
					this.m_NamespaceManager = new XmlNamespaceManager(configDocument.NameTable);
					this.m_NamespaceManager.AddNamespace("adr", "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportConfiguration");
				
					/* select node with given Reason first - then node without Reason */
					if (valid)
					{
						/* node with given reason */
						if (reason != null && reason.Length > 0)
						{
							// For example, reason "Crash" selects adr:Report[@Reason='Crash']
							// under the root element.
							query = string.Format(CultureInfo.InvariantCulture, "adr:Siemens.Automation.Diagnostics/adr:Report[@Reason='{0}']", reason);
							configurationRoot = configDocument.SelectSingleNode(query, m_NamespaceManager);
						}
						
						/* default node */
						if (configurationRoot == null)
						{
							// Reached when no reason was given or no element carried that reason.
							query = "adr:Siemens.Automation.Diagnostics/adr:Report[count(attribute::Reason) = 0]";
							configurationRoot = configDocument.SelectSingleNode(query, m_NamespaceManager);
						}
					}
					else
					{
						configurationRoot = null;
					}
				}
				catch (XmlException e)
				{
					SetValidationException (e);
					configurationRoot = null;
				}
				finally
				{
					m_ConfigurationRoot = configurationRoot;
				}
			}
		}
		
		/// <summary>
		/// Loads the file into the given document through a schema-validating reader and returns
		/// whether it passed. The result is m_ValidXml, which the validation handler can clear
		/// while Load runs, so a document can load completely and still be reported invalid.
		/// </summary>
		private bool LoadConfigurationFile(XmlDocument document)
		{
			if (m_ConfigurationFile != null)
			{
				try
				{
					m_ValidXml = true;

					XmlTextReader xr = new XmlTextReader(m_ConfigurationFile);
					// DTDs are refused and no resolver is set, so the file cannot pull in external
					// entities or documents.
					xr.DtdProcessing = DtdProcessing.Prohibit;
					xr.XmlResolver = null;
					
					XmlReaderSettings rset = new XmlReaderSettings();
					rset.ValidationEventHandler += new ValidationEventHandler (settings_ValidationEventHandler);
					rset.ValidationType = ValidationType.Schema;
					
					// The schema comes from a manifest resource in this assembly, so the .xsd must
					// be embedded under exactly this resource name.
					Stream schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Siemens.Automation.Diagnostics.Automation-Diagnostics-Report-v1.0.xsd");
					rset.Schemas.Add("http://www.siemens.com/Automation/2004/09/Diagnostics/Report", new XmlTextReader(schemaStream));

					XmlReader validatingReader = XmlReader.Create(xr, rset);

					document.Load (validatingReader);

					validatingReader.Close();
					xr.Close();
				}
				catch (Exception e)
				{
					SetValidationException (e);
					m_ValidXml = false;
				}
			}
			else
			{
				m_ValidXml = false;
			}
			return m_ValidXml;
		}
		
		/// <summary>
		/// Any validation event, warning or error, marks the file invalid, but only errors are
		/// recorded through SetValidationException.
		/// </summary>
		private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			if (e.Severity == XmlSeverityType.Error)
			{
				SetValidationException (e.Exception);
			}
			m_ValidXml = false;
		}
		
		/// <summary>
		/// Sets Origin to the configuration file name on every plug-in element of the five plug-in
		/// kinds under the selected Report element.
		/// </summary>
		private void AddOriginAttributes (string origin)
		{
			AddOriginAttributes (origin, "adr:MergePlugIns/adr:MergePlugIn");
			AddOriginAttributes (origin, "adr:CollectPlugIns/adr:CollectPlugIn");
			AddOriginAttributes (origin, "adr:PostProcessPlugIns/adr:PostProcessPlugIn");
			AddOriginAttributes (origin, "adr:PreProcessPlugIns/adr:PreProcessPlugIn");
			AddOriginAttributes (origin, "adr:SendPlugIns/adr:SendPlugIn");
		}
		
		private void AddOriginAttributes (string origin, string kindOfPlugins)
		{
			XmlNodeList nodeList = m_ConfigurationRoot.SelectNodes(kindOfPlugins, m_NamespaceManager);
			// Elements that already carry Origin are overwritten.
			foreach (XmlElement node in nodeList)
			{
				node.SetAttribute ("Origin", origin);
			}
		}
		#endregion internal properties
		
		#region internal methods
		/// <summary>
		/// Global attributes are read as attributes of the selected Report element itself.
		/// </summary>
		protected override string InternalGetGlobalAttributeFromXml(string attributeName)
		{
			CheckString("attributeName", attributeName);
			return InternalGetAttributeFromNode (m_ConfigurationRoot, attributeName);
		}
		
		protected override string InternalGetPlugInAttributeFromXml(string nodeName, string assemblyName, string className, string attributeName)
		{
			CheckObject("m_ConfigurationRoot", m_ConfigurationRoot);
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);
			CheckString("attributeName", attributeName);
			
			string attribute = null;
			
			// Only the file name is compared, so "C:\dir\X.dll" matches Path='X.dll'.
			assemblyName = Path.GetFileName (assemblyName);
			string query = string.Format(CultureInfo.InvariantCulture, "adr:{0}s/adr:{1}[@Path='{2}' and @Type='{3}']", nodeName, nodeName, assemblyName, className);
			XmlNodeList baseNodeList = m_ConfigurationRoot.SelectNodes(query, m_NamespaceManager);
			if (baseNodeList != null)
			{
				// When several plug-ins share Path and Type, the match is chosen by m_Position
				// among all plug-ins of that kind, not among the matches: with three CollectPlugIn
				// elements where the first and third are identical, position 2 picks the third
				// element.
				if (baseNodeList.Count > 1)
				{
					string queryWithManyPlugIns = string.Format(CultureInfo.InvariantCulture, "adr:{0}s/adr:{1}", nodeName, nodeName);
					XmlNodeList selection = m_ConfigurationRoot.SelectNodes(queryWithManyPlugIns, m_NamespaceManager);
					attribute = InternalGetAttributeFromNode(selection[this.m_Position], attributeName);
				}
				else
				{
					attribute = InternalGetAttributeFromNode(baseNodeList[0], attributeName);
				}
			}
			return attribute;
		}
		
		/// <summary>
		/// Validates the arguments and rejects negative positions, then records the position for
		/// the override before delegating to the base lookup.
		/// </summary>
		public string GetPlugInAttribute (string nodeName, string assemblyName, string className, string attributeName, int position)
		{
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);
			CheckString("attributeName", attributeName);
			CheckPosition(position);
			// Must be set before the base call, because the override resolves duplicate entries
			// from this field.
			this.m_Position = position;
			return base.GetPlugInAttribute(nodeName, assemblyName, className, attributeName);
		}
		
		public IXPathNavigable GetPlugInInitialization(string nodeName, string assemblyName, string className, int position)
		{
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);
			CheckPosition(position);
			this.m_Position = position;
			return base.GetPlugInInitialization (nodeName, assemblyName, className);
		}
		
		/// <summary>
		/// Returns the Initialization child of the matching plug-in element. With duplicates it
		/// uses m_Position among all plug-ins of that kind, and returns null when the position is
		/// past the end; no match returns null.
		/// </summary>
		protected override IXPathNavigable InternalGetPlugInInitializationNode(string nodeName, string assemblyName, string className)
		{
			XmlNode plugIn = null;
			assemblyName = Path.GetFileName (assemblyName);
			string query = string.Format(CultureInfo.InvariantCulture, "adr:{0}s/adr:{1}[@Path='{2}' and @Type='{3}']/adr:Initialization", nodeName, nodeName, assemblyName, className);
			XmlNodeList baseNodeList = m_ConfigurationRoot.SelectNodes(query, m_NamespaceManager);
			if (baseNodeList != null)
			{
				if (baseNodeList.Count > 1)
				{
					string queryWithManyPlugIns = string.Format(CultureInfo.InvariantCulture, "adr:{0}s/adr:{1}", nodeName, nodeName);
					XmlNodeList plugIns = m_ConfigurationRoot.SelectNodes(queryWithManyPlugIns, m_NamespaceManager);
					// Guards the index: with two plug-ins, position 2 returns null instead of
					// indexing past the list.
					if (plugIns.Count > this.m_Position)
					{
						plugIn = plugIns[this.m_Position].SelectSingleNode("adr:Initialization", m_NamespaceManager);
					}
				}
				else if (baseNodeList.Count == 1)
				{
					// The query already ends in adr:Initialization, so a single match is itself
					// the Initialization node.
					plugIn = baseNodeList[0];
				}
			}
			return plugIn;
		}
	#endregion internal methods
		
		#region properties
		public virtual string ConfigurationFile
		{
			get 
			{
				CheckValid();
				return m_ConfigurationFile;
			}
		}
		
		public virtual IXPathNavigable ConfigurationRoot
		{
			get 
			{
				CheckValid();
				return m_ConfigurationRoot;
			}
		}
	#endregion properties
		
		#region methods
		/// <summary>
		/// Any exception from the lookup, such as a missing or rejected attribute, returns
		/// defaultValue; a lookup that returns null without throwing passes that null through.
		/// </summary>
		public string GetGlobalAttributeOrGivenDefault (string attributeName, string defaultValue)
		{
			CheckValid();
			string result = null;
			try
			{
				result = this.GetGlobalAttribute(attributeName);
			}
			catch
			{
				result = defaultValue;
			}
			return result;
		}
		
		/// <summary>
		/// The query is evaluated relative to the selected Report element with the adr prefix
		/// bound, and any match counts as true.
		/// </summary>
		public bool HasPlugIns (string xpathQuery)
		{
			XmlNodeList baseNodeList = m_ConfigurationRoot.SelectNodes(xpathQuery, m_NamespaceManager);
			if (baseNodeList != null && baseNodeList.Count > 0)
			{
				return true;
			}
			return false;
		}
		
		private void CheckPosition (int position)
		{
			if (position < 0)
			{
				throw new ArgumentException("Position must not be negative", "position");
			}
		}

		#endregion methods
	}
}
