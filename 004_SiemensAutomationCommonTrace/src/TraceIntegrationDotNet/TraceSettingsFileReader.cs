namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.IO;
	using System.Xml;
	using Siemens.Automation.CommonTrace.Global;

	/// <summary>
	/// This object class reads a given XML trace settings file AT ONCE with described
	/// object structure and provides the trace filter levels of the modules found in it.
	/// </summary>
	internal class TraceSettingsFileReader : IDisposable 
	{ 
		#region Private member variables

		/// <summary>
		/// Reader over loaded XML file. Will be instantinated in initialize method.
		/// </summary>
		private XmlReader m_Reader = null; 

		/// <summary>
		/// Holds input file stream of file to be read.
		/// </summary>
		private FileStream m_FileStream = null;

		/// <summary>
		/// File to be read.
		/// </summary>
		private String m_FileToBeRead;

		/// <summary>
		/// True if this object is disposed!
		/// </summary>
		private bool m_Disposed = false;

		/// <summary>
		/// Outer tracing facility. Just used if tracing is necessary.
		/// Default "null" (no tracing exists).
		/// </summary>
		private ITrace m_OuterTracer;

		/// <summary>
		/// True if this class is initialized.
		/// </summary>
		private bool m_Initialized = false;

		#endregion;

		#region Public properties

		/// <summary>
		/// Returns a <see cref="SortedList" /> of module name and it's defined trace filter level.
		/// </summary>
		public SortedList TraceFilterLevels
		{
			// The list is usable only after Load(). Before that, or after a failed load, it is
			// empty but not null.
			get
			{
				if (m_Disposed)
				{
					// After Dispose the list can no longer be read, even though it was filled in
					// memory.
					throw new ObjectDisposedException(@"TraceSettingsFileReader::TraceFilterLevels");
				}

				return m_TraceFilterLevels;
			}
		}

		/// <summary>
		/// Trace filter levels dictionary of module name to trace filter level.
		/// </summary>
		private SortedList m_TraceFilterLevels = new SortedList();

		#endregion Public properties
		
		/// <summary>
		/// Private default constructor.
		/// </summary>
		private TraceSettingsFileReader()
		{ }

		/// <summary>
		/// Default constructor for tracing purposes.
		/// </summary>
		/// <param name="fileName">Name of file to be read.</param>
		/// <param name="outerTracer">Outer tracer to trace errors.</param>
		public TraceSettingsFileReader(string fileName, ITrace outerTracer) : this()
		{
			// The file name is only stored here. The file itself is opened on the first Load().
			this.m_FileToBeRead = fileName;
			// The outer tracer may be null, in which case every problem with the file is ignored
			// silently.
			this.m_OuterTracer = outerTracer;
		}

		/// <summary>
		/// Sets up reader object with trace reader.
		/// </summary>
		public void Load()
		{
			// Load after Dispose throws instead of reopening the file.
			if (m_Disposed)
			{
				throw new ObjectDisposedException(@"TraceSettingsFileReader::Load");
			}

			// Initialize reader
			try
			{
				// FileNotFoundException and DirectoryNotFoundException derive from IOException, so
				// a missing file ends in a warning and an empty level list rather than an
				// exception.
				Initialize();

				// MoveToContent skips the XML declaration, comments and whitespace so the reader
				// stands on the root element.
				m_Reader.MoveToContent();
			}
			catch (XmlException ex)
			{
				if (m_OuterTracer != null)
				{
					m_OuterTracer.Warning(
						"Load", 
						"A XML exception was thrown during reading the trace setting file. Following exception was caught: {0}",
						ex);
				}
				// After a failed load the method returns quietly and TraceFilterLevels stays
				// empty.
				return;
			}
			catch (IOException ex)
			{
				if (m_OuterTracer != null)
				{
					m_OuterTracer.Warning(
						"Load", 
						"There was an IO problem during reading the trace setting file. Following exception was caught: {0}",
						ex);
				}
				return;
			}

			// Check root node
			if (m_Reader.Name == GlobalConstants.TraceFileRootNode &&
				m_Reader.NamespaceURI == GlobalConstants.TraceFileNamespace)
			{
				// Dump node data
				OnTraceSettingFileRootNode();
			}
			else
			{
				// Output warning
				if (m_Reader.Name != GlobalConstants.TraceFileRootNode 
					&& m_OuterTracer != null 
					&& m_OuterTracer.IsWarningAllowed)
				{
					// This branch covers a wrong root name. A correct name with a wrong namespace
					// falls through to the else branch below.
					string warning = string.Format("The given trace setting file '{0}' doesn't have a '{1}' node.",
						m_FileToBeRead, GlobalConstants.TraceFileRootNode);
					m_OuterTracer.Warning("Load", warning);
				}
				else
				{
					if (m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
					{
						string warning = string.Format(
							"The xml root node of the trace setting file '{0}' doesn't have the correct namespace '{1}' node.",
							m_FileToBeRead, GlobalConstants.TraceFileNamespace);
						m_OuterTracer.Warning("Load", warning);
					}
				}

				// A file with a wrong root node contributes no filter levels at all.
				return;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose closes the trace stream reader and trace element enumerator.
		/// </summary>
		public void Dispose()
		{
			// Dispose may be called several times; only the first call closes the reader and
			// stream.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Is called after when XML root node is found. This method should find <see cref="GlobalConstants.TraceFileModulesNode" />.
		/// </summary>
		private void OnTraceSettingFileRootNode()
		{
			// Cancel if empty element...
			if (m_Reader.IsEmptyElement)
			{
				// Check whether there's a different node!
				if (m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
				{
					// An empty root element means no modules node, so no levels are read.
					string warning = string.Format(
						"The given trace setting file '{0}' has an empty '{1}' node.",
						m_FileToBeRead, GlobalConstants.TraceFileModulesNode);
					m_OuterTracer.Warning("OnTraceSettingFileRootNode", warning);
				}
				return;
			}
			
			// Read data
			bool noModulesFound = false;
			// The loop stops at the root's end tag or at the end of the document.
			while (m_Reader.Read() && m_Reader.NodeType != XmlNodeType.EndElement)
			{
				// Try to find modules node...
				if (m_Reader.MoveToContent() == XmlNodeType.Element)
				{
					if (m_Reader.Name == GlobalConstants.TraceFileModulesNode &&
						m_Reader.NamespaceURI == GlobalConstants.TraceFileNamespace)
					{
						// Despite its name, this flag becomes true once a modules node has been
						// found, which suppresses the warning below.
						noModulesFound = true;
						OnTraceSettingFileModulesNode();
					}
					else
					{
						// Skip moves past the whole unknown element including its children, so
						// nested elements with the modules name are not picked up.
						m_Reader.Skip();
					}
				}
			}

			if (noModulesFound == false && m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
			{
				string warning = string.Format(
					"The given trace setting file '{0}' doesn't have a '{1}' node.",
					m_FileToBeRead, GlobalConstants.TraceFileModulesNode);
				m_OuterTracer.Warning("OnTraceSettingFileRootNode", warning);
			}
		}

		/// <summary>
		/// Is called after when XML modules node is found. This method should find <see cref="GlobalConstants.TraceFileModuleNode" />.
		/// </summary>
		private void OnTraceSettingFileModulesNode()
		{
			// Cancel if empty element...
			if (m_Reader.IsEmptyElement)
			{
				// Check if there different node...
				if (m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
				{
					string warning = string.Format(
						"The given trace setting file '{0}' has an empty '{1}' node.",
						m_FileToBeRead, GlobalConstants.TraceFileModuleNode);
					m_OuterTracer.Warning("OnTraceSettingFileModulesNode", warning);
				}
				return;
			}
			
			// Read data
			bool noModuleFound = false;
			// Each modules child is checked by name and namespace. Other nodes such as whitespace
			// or foreign elements are passed over without a warning.
			while (m_Reader.Read() && m_Reader.NodeType != XmlNodeType.EndElement)
			{
				// Try to find module node...
				if (m_Reader.Name == GlobalConstants.TraceFileModuleNode &&
					m_Reader.NamespaceURI == GlobalConstants.TraceFileNamespace)
				{
					// As above, this flag means at least one module node was found.
					noModuleFound = true;
					OnTraceSettingFileModuleNode();
				}

				// Return to the element and pass over its content up to its own end tag.
				m_Reader.MoveToElement();
				if (m_Reader.NodeType == XmlNodeType.Element && !m_Reader.IsEmptyElement)
				{
					int depth = m_Reader.Depth;
					while (m_Reader.Read() &&
						!(m_Reader.NodeType == XmlNodeType.EndElement && m_Reader.Depth == depth))
					{ }
				}
			}

			if (noModuleFound == false && m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
			{
				string warning = string.Format(
					"The given trace setting file '{0}' doesn't have a '{1}' node.",
					m_FileToBeRead, GlobalConstants.TraceFileModuleNode);
				m_OuterTracer.Warning("OnTraceSettingFileModulesNode", warning);
			}
		}

		/// <summary>
		/// Is called after when XML module node is found. This method reads the attributes of <see cref="GlobalConstants.TraceFileModuleNode" />.
		/// </summary>
		[SuppressMessage("Siemens.Usage", "USA1026", 
			Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
		private void OnTraceSettingFileModuleNode()
		{
			// All three values start as null so that a missing attribute can be detected after the
			// loop. The assembly attribute is optional.
			string moduleName = null;
			string traceFilterLevelString = null;
			string assemblyInfoString = null;
			
			// Extract data...
			m_Reader.MoveToFirstAttribute();
			// Attributes are matched by name in any order. If an attribute appears twice, the last
			// value wins.
			do 
			{
				if (m_Reader.Name == GlobalConstants.TraceFileModuleHierarchyAttrib) 
				{
					// Read module name
					moduleName = m_Reader.Value.Trim();
				} 
				else 
				{
					if (m_Reader.Name == GlobalConstants.TraceFileModuleTraceFilterLevelAttrib) 
					{
						// Read and parse module trace filter level
						traceFilterLevelString = m_Reader.Value.Trim();
					}
					else
					{
						// Read module assembly information
						if (m_Reader.Name == GlobalConstants.TraceFileModuleAssemblyAttrib) 
						{
							// Read module assembly information
							assemblyInfoString = m_Reader.Value.Trim();
						}
					}
				}
			} while (m_Reader.MoveToNextAttribute());

			// Cancel if wrong data found!
			if (moduleName != null && traceFilterLevelString != null)
			{
				// Bad level values are reported as warnings and the module is skipped; the rest of
				// the file is still read.
				try
				{
					int traceFilterLevel = 0;

					// Check whether it is a hex entry
					if (traceFilterLevelString.StartsWith(@"0x"))
					{
						// The "0x" prefix must be removed because NumberStyles.HexNumber does not
						// accept it. For example, "0x1F" parses as 31. The prefix check is
						// case-sensitive, so "0X1F" goes to Enum.Parse instead.
						traceFilterLevel = int.Parse(traceFilterLevelString.Remove(0,2), NumberStyles.HexNumber, 
							GlobalConstants.DefaultFormatProvider);
					}
					else
					{
						// Enum names are matched case-insensitively. Enum.Parse also accepts plain
						// decimal numbers and comma-separated names.
						traceFilterLevel = (int) Enum.Parse(typeof(TraceFilterLevel), traceFilterLevelString, true);
					}
					
					// Kick out: positive numbers which are not in the sense of a series of valid numbers.	
					if (traceFilterLevel >= 0 && 
						!TypeDescriptor.GetConverter(typeof(TraceFilterLevel)).IsValid(traceFilterLevel)) 
					{
						// Only non-negative values are checked against the enumeration; negative
						// values are accepted as they are. The thrown ArgumentException is caught
						// below like any parse error.
						throw new ArgumentException(
							@"The read trace filter level is positive but isn't a default value (=invalid value).");
					}
					
					// The key is the full hierarchy name built from module and assembly. A later
					// entry with the same key overwrites the earlier one.
					HierarchyName hName = new HierarchyName(null, moduleName, assemblyInfoString);
					m_TraceFilterLevels[hName.FullHierarchyName] = traceFilterLevel;

				}
				catch (ArgumentException ex)
				{
					if (m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
					{
						string warning = string.Format(
							"The trace setting file '{0}' contains errors. The config data of tracer '{1}' couldn't be read successfully. The '{2}' cannot be transferred in a valid TraceFilterLevel. Following execption was caught: {3}.",
							new object[] {m_FileToBeRead, moduleName, traceFilterLevelString, ex});
						m_OuterTracer.Warning("OnTraceSettingFileModuleNode", warning);
					}
				}
				catch (FormatException ex)
				{
					if (m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
					{
						string warning = string.Format(
							"The trace setting file '{0}' contains errors. The config data of tracer '{1}' couldn't be read successfully. The '{2}' cannot be transferred in a valid TraceFilterLevel. Following execption was caught: {3}.",
							new object[] {m_FileToBeRead, moduleName, traceFilterLevelString, ex});
						m_OuterTracer.Warning("OnTraceSettingFileModuleNode", warning);
					}
				}
				catch (OverflowException ex)
				{
					if (m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
					{
						string warning = string.Format(
							"The trace setting file '{0}' contains errors. The config data of tracer '{1}' couldn't be read successfully. The '{2}' cannot be transferred in a valid TraceFilterLevel. Following execption was caught: {3}.",
							new object[] {m_FileToBeRead, moduleName, traceFilterLevelString, ex});
						m_OuterTracer.Warning("OnTraceSettingFileModulesNode", warning);
					}
				}
			}
			else
			{
				// A module node lacking the name or the level attribute is reported and ignored.
				if (m_OuterTracer != null && m_OuterTracer.IsWarningAllowed)
				{
					string warning = string.Format(
						"The trace setting file '{0}' contains a '{1}' node which couldn't be read. The name was: '{2}'; The trace filter level was: '{3}'.",
						m_FileToBeRead, GlobalConstants.TraceFileModuleNode, moduleName, traceFilterLevelString);
					m_OuterTracer.Warning("OnTraceSettingFileModuleNode", warning);
				}
			}
		}


		/// <summary>
		/// Closes trace reader and trace enumerator.
		/// </summary>
		/// <param name="disposing">True if dipose should be called.</param>
		private void Dispose(bool disposing)
		{
            // The flag makes Dispose idempotent. The reader is closed before its underlying
            // stream.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if (m_Reader != null)
                    {
                        m_Reader.Close();
                        m_Reader = null;
                    }
                    if (m_FileStream != null)
                    {
                        m_FileStream.Close();
                        m_FileStream = null;
                    }
                }
                m_Disposed = true;
            }
        }

		/// <summary>
		/// Initializes reader.
		/// </summary>
		private void Initialize()
		{
            // The file is opened only once, so a second Load reuses the already advanced reader.
            if (!m_Initialized)
            {
                // Create file stream from file...
                m_FileStream = new FileStream(m_FileToBeRead, FileMode.Open, FileAccess.Read, 
                    FileShare.Read);
                // With no resolver set, external resources referenced by the file are not fetched.
                m_Reader = new XmlTextReader(m_FileStream) { XmlResolver = null };
                m_Initialized = true;
            }
        }
		
		#endregion;
	} 
}
