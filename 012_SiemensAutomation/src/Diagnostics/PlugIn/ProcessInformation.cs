/*
 * Writes a diagnostic report about the machine running the collector and about one target process,
 * chosen by process id, into report items, and records read failures as warnings rather than
 * letting them escape. The ICollect entry checks its arguments, stores the data writer and hands
 * off to the virtual CollectData. CollectData reads an optional Categories list from the plug-in
 * configuration and then calls one writer method per selected category. Machine, culture, region
 * and process-list data come from the current process and the system, while process details,
 * modules and threads need the target to be running and share one Process lookup. The data writer,
 * the warning helper and two compare-hint flags are instance state shared by all these methods.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Xml.XPath;
using Siemens.Automation.Diagnostics.PlugIn.Properties;
using Resources=Siemens.Automation.Diagnostics.PlugIn.Properties.ProcessInformation;
#pragma warning disable 1591
namespace Siemens.Automation.Diagnostics.PlugIn
{
	/// <summary>
	/// Collects static information of the current collect process and the actual application 
	/// (also called target) used in the report creation.
	/// Some data is generated (such as basic date/time information), other data is read 
	/// from the active process and its environment.
	/// </summary>
	public class ProcessInformation : PlugInBaseReport, ICollect
	{
		#region Const Values
		/// <summary>
		/// One bit per report category, so a selection is any OR of them. For example, all eight
		/// bits together give 0xFF and Process plus Threads gives 0x20 | 0x80 = 0xA0.
		/// </summary>
		[Flags]
		private enum SelectedProcessInformation
		{
			/// <summary>
			/// Zero is not a bit and selects nothing when tested with &amp;. Only
			/// GetAttributesToInclude gives it meaning, by expanding it to every bit when it is
			/// named in the configuration.
			/// </summary>
			AllInformation = 0,
			BasicInformation = 0x1,
			Environment = 0x2,
			Globalization = 0x4,
			RegionInfo = 0x8,
			Processes = 0x10,
			Process = 0x20,
			Modules = 0x40,
			Threads = 0x80
		};

		// general element names
		private const string m_ProcessInformationElement = "Process information";
		/// <summary>
		/// These strings become item and sub-item names in the report, so changing one renames that
		/// part of every report written by this plug-in.
		/// </summary>
		private const string m_ThreadsElement = "Threads";
		private const string m_ThreadElement = "Thread";
		private const string m_ModulesElement = "Modules";
		private const string m_EnvironmentVariablesElement = "EnvironmentVariables";
		private const string m_VerbAttribute = "Verb";
		private const string m_BasicInfoElement = "Basic information";
		private const string m_ProcessesElement = "Processes";
		/// <summary>
		/// Overrides the base member to return the resource manager of the ProcessInformation
		/// resources, imported above under the alias Resources.
		/// </summary>
		protected override System.Resources.ResourceManager ResourceManager
		{
			get
			{
				return Resources.ResourceManager;
			}
		}
		// culture info element anmes
		private const string m_RegionInfoAttribute = "RegionInfo";
		/// <summary>
		/// Names of the three sub-items that ProcessGlobalization creates under the CultureInfos
		/// item, one per culture it reports.
		/// </summary>
		private const string m_CultureInfoElement = "CultureInfos";
		private const string m_CurrentCulture = "CurrentCulture";
		private const string m_CurrentUICulture = "CurrentUICulture";
		private const string m_InstalledUICulture = "InstalledUICulture";

		/// <summary>
		/// The settings element is looked up under the plug-in initialization XML, and its
		/// Categories attribute holds names of SelectedProcessInformation members separated by
		/// commas, for example Categories="Process,Threads".
		/// </summary>
		private const string m_ConfigurationAttribute = @"ProcessInformationSettings";
		private const string m_ConfigurationAttributeCategories = "Categories";
		private const char m_ConfigurationAttributeSeparator = ',';

		//warning element names
		private const string m_AccessDenied = @"Access Denied";
		/// <summary>
		/// The ProcessNotRunning name, the Reason element and the message together form the single
		/// warning written for any failure to reach the target process. m_AccessDenied is both the
		/// placeholder value written in place of an unreadable property and the name of the warning
		/// that records it.
		/// </summary>
		private const string m_ErrorReasonElement = @"Reason";
		private const string m_ProcessNotRunning = @"Process Error";
		private const string m_ProcessNotRunningErrorMessage = @"Target process does not run, so information can be retrieved";
		private const string m_InvalidAttribut = @"Invalid Attributes in plug-in Configuration";
		#endregion

		#region Fields
		/// <summary>
		/// Set only by the ICollect entry, and read by every Dump and Process method, so those
		/// methods depend on that entry having run first.
		/// </summary>
		private IReportWriter m_Data;
		private IReportWriter m_Warnings;

		/// <summary>
		/// Each flag stays false until the first module has been written with a compare hint. The
		/// flags are never cleared in this class, so on repeated collects with one instance only
		/// the very first module ever written carries the hints.
		/// </summary>
		private bool m_CompareHintModuleNameSet = false;
		private bool m_CompareHintFileVersionSet = false;
		#endregion

		/// <summary>
		/// Wraps the warnings writer and is replaced on every CollectData call, so warnings always
		/// go to the writer of the current collect.
		/// </summary>
		private ReportWriterHelper m_WarningWriter;

		#region Methods to collect data
		/// <summary>
		/// Collects data about the actual process. 
		/// </summary>
		/// <param name="data">Writer for the report data</param>
		/// <param name="warnings">Writer for warnings generated during the collect process.</param>
		/// <param name="customData">XML fragment passed to this method via the collect job. The content is custom to the plug-in</param>
		/// <param name="attachments">pendant to report data. Used to store binary data</param>
		/// <param name="genericData">data common to all plug-ins</param>
		protected virtual void CollectData(IReportWriter data, IReportWriter warnings, IAttachmentWriter attachments, IXPathNavigable customData, IGenericPlugInData genericData)
		{
			#region Report Configuration available -> process required information
			// Created before the configuration is parsed because GetAttributesToInclude already
			// writes warnings for unknown category names.
			m_WarningWriter = new ReportWriterHelper(warnings);
			// Both configurations must be present; otherwise the method returns without writing
			// any data or any warning.
			if(IsReportConfigurationPresent && IsGlobalConfigurationPresent)
			{
				// Default when no settings element exists: all eight categories, equal to 0xFF.
				SelectedProcessInformation selectedInformation= SelectedProcessInformation.BasicInformation |
					SelectedProcessInformation.Environment | 
					SelectedProcessInformation.Globalization |
					SelectedProcessInformation.RegionInfo | 
					SelectedProcessInformation.Processes | 
					SelectedProcessInformation.Process | 
					SelectedProcessInformation.Modules | 
					SelectedProcessInformation.Threads;

				// Without initialization XML, or without the settings element inside it, the
				// default selection of all categories stays in force.
				if(PlugInConfiguration.Initialization != null)
				{
					XPathNavigator plugInSettings  = PlugInConfiguration.Initialization.CreateNavigator();
					// The settings element must be a direct child of the node the navigator starts
					// on and must use that node's namespace.
					if(plugInSettings.MoveToChild(m_ConfigurationAttribute, plugInSettings.NamespaceURI))
					{
						// The parsed selection replaces the default rather than adding to it. For
						// example, Categories="Modules" yields 0x40, so only the Modules category
						// is written.
						selectedInformation = GetAttributesToInclude(plugInSettings);
					}
				}

				// Categories are written in this fixed order regardless of the order in which they
				// are listed in the configuration.
				if ((selectedInformation & SelectedProcessInformation.BasicInformation)!= 0)
					ProcessBasicInformation();
				if((selectedInformation & SelectedProcessInformation.Environment) != 0)
					ProcessEnvironment();
				if((selectedInformation & SelectedProcessInformation.Globalization) != 0)
					ProcessGlobalization();
				if((selectedInformation & SelectedProcessInformation.RegionInfo) != 0)
					ProcessRegionInfo();
				if((selectedInformation & SelectedProcessInformation.Processes) != 0)
					ProcessProcesses();
				//Display process specific information if this is configured
				if((selectedInformation & SelectedProcessInformation.Process) !=0 ||
					(selectedInformation & SelectedProcessInformation.Modules) != 0 ||
					(selectedInformation & SelectedProcessInformation.Threads) != 0 
				)
				{
					// If the target is not running, a single warning is written and none of the
					// three process categories appear in the report.
					if(ReportConfiguration.IsProcessRunning)
					{
						try
						{
							// GetProcessById throws ArgumentException when no process with that id
							// exists, and that exception ends in the catch below with the same
							// warning.
							Process process = Process.GetProcessById( GlobalConfiguration.ProcessId );
							if( process != null )
							{
								// The three dumps run in sequence inside one try. An exception in,
								// say, DumpModulesInfo skips DumpThreadsInfo, leaves the items
								// already written in the report, and adds the ProcessNotRunning
								// warning.
								if((selectedInformation & SelectedProcessInformation.Process) !=0)
									DumpProcessInfo(process);
								if((selectedInformation & SelectedProcessInformation.Modules) != 0)
									DumpModulesInfo(process);
								if((selectedInformation & SelectedProcessInformation.Threads) != 0)
									DumpThreadsInfo(process);
							}
							else
							{
								m_WarningWriter.AddProperty(m_ProcessNotRunning, m_ErrorReasonElement,m_ProcessNotRunningErrorMessage);
							}
						}
						catch(Exception)
						{
							// Every exception from the lookup or from the dumps is reported with
							// this same message, so the warning does not tell which step failed.
							m_WarningWriter.AddProperty( m_ProcessNotRunning, m_ErrorReasonElement, m_ProcessNotRunningErrorMessage );
						}
					}
					else
					{
						m_WarningWriter.AddProperty( m_ProcessNotRunning, m_ErrorReasonElement, m_ProcessNotRunningErrorMessage );
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Given the configuration content retrieves an enumeration with the 
		/// array of corresponding SelectedInformation
		/// </summary>
		/// <param name="attributes">XML fragment with the plugin configuration</param>
		private SelectedProcessInformation GetAttributesToInclude(XPathNavigator attributes)
		{
			// Starts from zero, so only the names that parse successfully add bits; if none parse,
			// no category is collected.
			SelectedProcessInformation selectedInformation = SelectedProcessInformation.AllInformation;
			SelectedProcessInformation enumValue;
			// XPathNavigator.GetAttribute returns an empty string when the attribute is missing.
			// Splitting that gives one empty entry, Enum.Parse rejects it, and the result is one
			// warning and a selection of zero.
			string categories = attributes.GetAttribute(m_ConfigurationAttributeCategories,string.Empty);
			if(categories != null)
			{
				// Each comma-separated entry is handled alone, so one bad name does not discard
				// the valid names next to it. For example, "Process,Foo,Threads" gives 0xA0 plus
				// one warning for Foo.
				foreach(string strEnum in categories.Split(m_ConfigurationAttributeSeparator))
				{
					try
					{
						// Parsing ignores case, so "modules" selects Modules. Enum.Parse also
						// accepts a numeric entry such as "3", which selects BasicInformation and
						// Environment.
						enumValue = (SelectedProcessInformation) Enum.Parse(typeof(SelectedProcessInformation),strEnum,true);
						// The named zero member has no bits of its own, so it is widened to all
						// eight categories here; without this, listing it would select nothing.
						if(enumValue == SelectedProcessInformation.AllInformation)
							// if all should be retrieved, then we retrieve everything
							enumValue = SelectedProcessInformation.BasicInformation | SelectedProcessInformation.Environment | SelectedProcessInformation.Globalization | SelectedProcessInformation.RegionInfo | SelectedProcessInformation.Processes | SelectedProcessInformation.Process | SelectedProcessInformation.Modules | SelectedProcessInformation.Threads;
						// OR accumulation makes duplicate names harmless: "Threads,Threads" still
						// yields 0x80.
						selectedInformation = selectedInformation | enumValue;
					}
					catch(ArgumentException)
					{
						// Enum.Parse throws ArgumentException for empty or unknown names. The
						// rejected text is recorded as the property name of an invalid-attributes
						// warning, and parsing continues with the next entry.
						m_WarningWriter.AddProperty(m_InvalidAttribut,strEnum,"");
					}
				}
			}
			return selectedInformation;
		}

		/// <summary>
		/// Create a node and store information about the process (name, start time, user and similar)
		/// </summary>
		/// <param name="process">Handle of process information</param>
		private void DumpProcessInfo(Process process)
		{
			// Writes one top-level item for the target. Only the two working-set limits are
			// guarded below; any other failing read propagates to the catch in CollectData.
			IItemWriter processInformation = m_Data.CreateItem(m_ProcessInformationElement);
			processInformation.CreateProperty("BasePriority", process.BasePriority.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("HandleCount", process.HandleCount.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("Id", process.Id.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("MachineName", process.MachineName);
			// Reading a working-set limit can throw for a process this one may not query. In that
			// case the placeholder is written and a warning keyed by process name records which
			// property failed.
			try
			{
				processInformation.CreateProperty("MaxWorkingSet", process.MaxWorkingSet.ToString());
			}
			catch (Exception)
			{
				processInformation.CreateProperty("MaxWorkingSet", m_AccessDenied);
				m_WarningWriter.AddProperty(m_AccessDenied, process.ProcessName, "MaxWorkingSet");
			}
			try
			{
				processInformation.CreateProperty("MinWorkingSet", process.MinWorkingSet.ToString());
			}
			catch (Exception)
			{
				processInformation.CreateProperty("MinWorkingSet", m_AccessDenied);
				m_WarningWriter.AddProperty(m_AccessDenied, process.ProcessName, "MinWorkingSet");
			}
			// These reads are unguarded, so a failure here ends DumpProcessInfo and also prevents
			// the modules and threads dumps that follow it in CollectData.
			processInformation.CreateProperty("NonpagedSystemMemorySize", process.NonpagedSystemMemorySize64.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("PagedMemorySize", process.PagedMemorySize64.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("PeakPagedMemorySize", process.PeakPagedMemorySize64.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("PeakVirtualMemorySize", process.PeakVirtualMemorySize64.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("PeakWorkingSet", process.PeakWorkingSet64.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("PrivilegedProcessorTime", process.PrivilegedProcessorTime.ToString());
			processInformation.CreateProperty("PrivateMemorySize", process.PrivateMemorySize64.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("ProcessName", process.ProcessName.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("StartTime", process.StartTime.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("TotalProcessorTime", process.TotalProcessorTime.ToString());
			processInformation.CreateProperty("UserProcessorTime", process.UserProcessorTime.ToString());
			processInformation.CreateProperty("VirtualMemorySize", process.VirtualMemorySize64.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("WorkingSet", process.WorkingSet64.ToString(CultureInfo.InvariantCulture));
			// The four StartInfo values and the verbs come from the Process object's StartInfo
			// property, not from the target's own memory.
			processInformation.CreateProperty("CommandLineArguments", process.StartInfo.Arguments);
			processInformation.CreateProperty("StartDocument", process.StartInfo.FileName);
			processInformation.CreateProperty("UsedShellExecute", process.StartInfo.UseShellExecute.ToString(CultureInfo.InvariantCulture));
			processInformation.CreateProperty("WorkingDirectory", process.StartInfo.WorkingDirectory);

			// Runs last and writes its Verb item through m_Data, so the verbs appear as a separate
			// top-level item after the process item rather than inside it.
			DumpStartInfo( process );
		}


		/// <summary>
		/// Create a node and store detailed information about each module of the process
		/// (version, location in memory and similar);
		/// for each module a separate node is created.
		/// </summary>
		/// <param name="process">Handle of process containing the modules</param>
		private void DumpModulesInfo(Process process)
		{
			// The Modules item is created before the collection is read, so if reading
			// process.Modules throws, an empty Modules item remains in the report and the failure
			// surfaces in CollectData.
			IItemWriter modules = m_Data.CreateItem(m_ModulesElement);
			ProcessModuleCollection processModules = process.Modules;
			foreach(ProcessModule module in processModules)
			{
				DumpModuleInfo( module, modules );
			}
		}

		/// <summary>
		/// Create a node and store detailed information about each thread of the process
		/// (thread priority, thread processor time and similar); for each thread a separate 
		/// node is created.
		/// </summary>
		/// <param name="process">Process containing threads</param>
		private void DumpThreadsInfo(Process process)
		{
			// One Threads item with one Thread sub-item per entry; the entries are enumerated in
			// the order the collection returns them.
			IItemWriter threads = m_Data.CreateItem(m_ThreadsElement);

			ProcessThreadCollection processThreads = process.Threads;
			foreach(ProcessThread thread in processThreads)
			{
				// Mono lists the threads of a process without their details (null entries).
				if(thread == null)
				{
					// A null entry still gets a Thread sub-item with the placeholder Id, so the
					// number of Thread sub-items matches the number of listed threads.
					threads.CreateSubItem(m_ThreadElement).CreateProperty("Id", m_AccessDenied);
					m_WarningWriter.AddProperty(m_AccessDenied, process.ProcessName, m_ThreadElement);
					continue;
				}
				DumpThreadInfo(thread, threads);
			}
		}

		/// <summary>
		/// Collect information about thread and store it at the given location
		/// </summary>
		/// <param name="thread">Thread object to be processed</param>
		/// <param name="threadsWriter">Where to store</param>
		private static void DumpThreadInfo(ProcessThread thread, IItemWriter threadsWriter)
		{
			// Static because it touches no instance state; it writes only into the sub-item it
			// creates under the given Threads writer.
			IItemWriter threadWriter = threadsWriter.CreateSubItem(m_ThreadElement);
			threadWriter.CreateProperty("BasePriority", thread.BasePriority.ToString(CultureInfo.InvariantCulture));
			threadWriter.CreateProperty("CurrentPriority", thread.CurrentPriority.ToString(CultureInfo.InvariantCulture));
			threadWriter.CreateProperty("Id", thread.Id.ToString(CultureInfo.InvariantCulture));
			threadWriter.CreateProperty("PriorityBoostEnabled", thread.PriorityBoostEnabled.ToString(CultureInfo.InvariantCulture));
			threadWriter.CreateProperty("PriorityLevel", thread.PriorityLevel.ToString());
			threadWriter.CreateProperty("PrivilegedProcessorTime", thread.PrivilegedProcessorTime.ToString());
			threadWriter.CreateProperty("StartAddress", thread.StartAddress.ToString());
			threadWriter.CreateProperty("StartTime", thread.StartTime.ToString(CultureInfo.InvariantCulture));
			threadWriter.CreateProperty("ThreadState", thread.ThreadState.ToString());
			// ProcessThread.WaitReason throws InvalidOperationException unless the thread is in
			// the Wait state, so the property is only read and written for waiting threads.
			if(ThreadState.Wait == thread.ThreadState)
			{
				threadWriter.CreateProperty("WaitReason", thread.WaitReason.ToString());
			}
			threadWriter.CreateProperty("TotalProcessorTime", thread.TotalProcessorTime.ToString());
			threadWriter.CreateProperty("UserProcessorTime", thread.UserProcessorTime.ToString());
		}

		/// <summary>
		/// Collect information about file version and store it at the given location
		/// </summary>
		/// <param name="fileinfo">FileVersionInfo object to be processed</param>
		/// <param name="moduleWriter">Where to store</param>
		private void DumpFileInfo(FileVersionInfo fileinfo, IItemWriter moduleWriter)
		{
            moduleWriter.CreateProperty("Comments", fileinfo.Comments);
            moduleWriter.CreateProperty("CompanyName", fileinfo.CompanyName);
            moduleWriter.CreateProperty("FileBuildPart", fileinfo.FileBuildPart.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("FileDescription", fileinfo.FileDescription);
            moduleWriter.CreateProperty("FileMajorPart", fileinfo.FileMajorPart.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("FileMinorPart", fileinfo.FileMinorPart.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("FileName", fileinfo.FileName);
            moduleWriter.CreateProperty("FilePrivatePart", fileinfo.FilePrivatePart.ToString(CultureInfo.InvariantCulture));
            // Only the first FileVersion written through this instance gets the compare hint;
            // every later module writes a plain property.
            if(!m_CompareHintFileVersionSet)
            {
                moduleWriter.CreatePropertyWithCompareHint("FileVersion", fileinfo.FileVersion);
                m_CompareHintFileVersionSet = true;
            }
            else
            {
                moduleWriter.CreateProperty("FileVersion", fileinfo.FileVersion);
            }
            moduleWriter.CreateProperty("InternalName", fileinfo.InternalName);
            moduleWriter.CreateProperty("IsDebug", fileinfo.IsDebug.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("IsPatched", fileinfo.IsPatched.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("IsPreRelease", fileinfo.IsPreRelease.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("IsPrivateBuild", fileinfo.IsPrivateBuild.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("IsSpecialBuild", fileinfo.IsSpecialBuild.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("Language", fileinfo.Language);
            moduleWriter.CreateProperty("LegalCopyright", fileinfo.LegalCopyright);
            moduleWriter.CreateProperty("LegalTrademarks", fileinfo.LegalTrademarks);
            moduleWriter.CreateProperty("OriginalFilename", fileinfo.OriginalFilename);
            moduleWriter.CreateProperty("PrivateBuild", fileinfo.PrivateBuild);
            moduleWriter.CreateProperty("ProductBuildPart", fileinfo.ProductBuildPart.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("ProductMajorPart", fileinfo.ProductMajorPart.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("ProductMinorPart", fileinfo.ProductMinorPart.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("ProductName", fileinfo.ProductName);
            moduleWriter.CreateProperty("ProductPrivatePart", fileinfo.ProductPrivatePart.ToString(CultureInfo.InvariantCulture));
            moduleWriter.CreateProperty("ProductVersion", fileinfo.ProductVersion);
            moduleWriter.CreateProperty("SpecialBuild", fileinfo.SpecialBuild);
		}

		/// <summary>
		/// Collect information about module and store it at the given location
		/// </summary>
		/// <param name="module">Module object to be processed</param>
		/// <param name="modulesWriter">Where to store</param>
		private void DumpModuleInfo( ProcessModule module, IItemWriter modulesWriter )
		{
			// The sub-item is named after the module, so two modules with the same file name
			// produce two sub-items with equal names.
			IItemWriter moduleWriter = modulesWriter.CreateSubItem(module.ModuleName.ToString(CultureInfo.InvariantCulture));
            // Same first-only rule as the FileVersion hint, but governed by its own flag.
            if (!m_CompareHintModuleNameSet)
            {
                moduleWriter.CreatePropertyWithCompareHint("ModuleName", module.ModuleName.ToString(CultureInfo.InvariantCulture));
                m_CompareHintModuleNameSet = true;
            }
            else
            {
                moduleWriter.CreateProperty("ModuleName", module.ModuleName.ToString(CultureInfo.InvariantCulture));
            }
			moduleWriter.CreateProperty("EntryPointAddress", module.EntryPointAddress.ToString());
			moduleWriter.CreateProperty("ModuleMemorySize", module.ModuleMemorySize.ToString(CultureInfo.InvariantCulture));
			moduleWriter.CreateProperty("BaseAddress", module.BaseAddress.ToString());

            // The file version data is written into the same sub-item, after the module's address
            // and size properties.
            DumpFileInfo(module.FileVersionInfo, moduleWriter);
		}

		/// <summary>
		/// Write information about how the process was started.
		/// </summary>
		/// <param name="process">Process to be used</param>
		private void DumpStartInfo(Process process)
		{
			ProcessStartInfo startInfo = process.StartInfo;
			// No Verb item is created at all when the start info lists no verbs.
			if(startInfo.Verbs.Length != 0)
			{
				IItemWriter verb = m_Data.CreateItem(m_VerbAttribute);
				foreach(string verbString in startInfo.Verbs)
				{
					// Every verb becomes a property with the same name, Verb, so the verbs are
					// distinguished only by their values and their order.
					verb.CreateProperty(m_VerbAttribute, verbString);
				}
			}
		}

		/// <summary>
		/// Store basic information about the local environment (user name, OS Version et.al.)
		/// </summary>
		private void ProcessBasicInformation()
		{
			// All values here come from Environment, so they describe the process running this
			// plug-in rather than the target.
			IItemWriter basicInfo = m_Data.CreateItem(m_BasicInfoElement);
			basicInfo.CreateProperty("CurrentDirectory", Environment.CurrentDirectory);
			basicInfo.CreateProperty("MachineName", Environment.MachineName);
			basicInfo.CreateProperty("OSVersion", Environment.OSVersion.ToString());
			basicInfo.CreateProperty("SystemDirectory", Environment.SystemDirectory);
			basicInfo.CreateProperty("UserDomainName", Environment.UserDomainName);
			basicInfo.CreateProperty("UserName", Environment.UserName);
			basicInfo.CreateProperty("IsInteractiveUser", Environment.UserInteractive.ToString(CultureInfo.InvariantCulture));
			// Environment.Version is the version of the runtime executing this code.
			basicInfo.CreateProperty("FrameworkVersion", Environment.Version.ToString());
		}

		// Environment variables of the target process
		private void ProcessEnvironment()
		{
			// Repeats the configuration checks of CollectData and also requires the target to be
			// running. If any check fails, nothing is written, not even a warning.
			if( IsReportConfigurationPresent && IsGlobalConfigurationPresent && ReportConfiguration.IsProcessRunning)
			{
				// The item is created before the try, so when the lookup fails an empty
				// EnvironmentVariables item remains alongside the warning.
				IItemWriter environment = m_Data.CreateItem(m_EnvironmentVariablesElement);
				// Adding Environment Variables from selected process
				try
				{
					Process process = Process.GetProcessById( GlobalConfiguration.ProcessId );
					IEnumerator dictEnvironment = process.StartInfo.EnvironmentVariables.GetEnumerator();
					dictEnvironment.Reset();
					while(dictEnvironment.MoveNext())
					{
						DictionaryEntry entry = (DictionaryEntry)dictEnvironment.Current;
						// Each variable becomes one property whose name is the variable name and
						// whose value is its string form.
						environment.CreateProperty(entry.Key.ToString(), entry.Value.ToString());
					}
				}
				catch(Exception)
				{
					m_WarningWriter.AddProperty( m_ProcessNotRunning, m_ErrorReasonElement, m_ProcessNotRunningErrorMessage );
				}
			}
		}

        private void ProcessProcesses()
        {
            // Unlike the other process categories, this list covers every process returned by
            // Process.GetProcesses and does not depend on the target running.
            IItemWriter processes = m_Data.CreateItem(m_ProcessesElement);

            // A snapshot: processes started after this call are not listed, and listed ones may
            // exit while their properties are being read.
            Process[] pArray = Process.GetProcesses();

            IItemWriter pInfo;
            string pName;

            foreach (Process p in pArray)
            {
                // A process that exited after the snapshot has no name any more and is left out.
                // The name is also used as the sub-item name, so several instances of one program
                // produce equal names.
                try
                {
                    pName = p.ProcessName;
                }
                catch (Exception)
                {
                    continue;
                }
                pInfo = processes.CreateSubItem(pName);

                // Each property has its own try, so one unreadable value yields the placeholder
                // and a warning keyed by process name while the remaining properties are still
                // written.
                try
                {
                    pInfo.CreateProperty("ProcessId", p.Id.ToString(CultureInfo.InvariantCulture));
                }
                catch(Exception)
                {
                    pInfo.CreateProperty("ProcessId", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "ProcessId");
                }
                try
                {
                    pInfo.CreateProperty("NumberOfThreads", p.Threads.Count.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("NumberOfThreads", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "NumberOfThreads");
                }
                try
                {
                    pInfo.CreateProperty("BasePriority", p.BasePriority.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("BasePriority", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "BasePriority");
                }
                try
                {
                    pInfo.CreateProperty("HandleCount", p.HandleCount.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("HandleCount", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "HandleCount");
                }
                try
                {
                    pInfo.CreateProperty("MachineName", p.MachineName);
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("MachineName", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "MachineName");
                }
                try
                {
                    pInfo.CreateProperty("MaxWorkingSet", p.MaxWorkingSet.ToString());
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("MaxWorkingSet", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "MaxWorkingSet");
                }
                try
                {
                    pInfo.CreateProperty("MinWorkingSet", p.MinWorkingSet.ToString());
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("MinWorkingSet", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "MinWorkingSet");
                }
                try
                {
                    pInfo.CreateProperty("NonpagedSystemMemorySize", p.NonpagedSystemMemorySize64.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("NonpagedSystemMemorySize", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "NonpagedSystemMemorySize");
                }
                try
                {
                    pInfo.CreateProperty("PagedMemorySize", p.PagedMemorySize64.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("PagedMemorySize", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "PagedMemorySize");
                }
                try
                {
                    pInfo.CreateProperty("PeakPagedMemorySize", p.PeakPagedMemorySize64.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("PeakPagedMemorySize", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "PeakPagedMemorySize");
                }
                try
                {
                    pInfo.CreateProperty("PeakVitualMemorySize", p.PeakVirtualMemorySize64.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("PeakVitualMemorySize", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "PeakVitualMemorySize");
                }
                try
                {
                    pInfo.CreateProperty("PeakWorkingSet", p.PeakWorkingSet64.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("PeakWorkingSet", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "PeakWorkingSet");
                }
                try
                {
                    pInfo.CreateProperty("PrivilegedProcessorTime", p.PrivilegedProcessorTime.ToString());
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("PrivilegedProcessorTime", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "PrivilegedProcessorTime");
                }
                try
                {
                    pInfo.CreateProperty("PrivateMemorySize", p.PrivateMemorySize64.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("PrivateMemorySize", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "PrivateMemorySize");
                }
                try
                {
                    // Uses the name captured at the top of the loop rather than reading
                    // p.ProcessName again, which could fail for a process that has since exited.
                    pInfo.CreateProperty("ProcessName", pName.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("ProcessName", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "ProcessName");
                }
                try
                {
                    pInfo.CreateProperty("StartTime", p.StartTime.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("StartTime", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "StartTime");
                }
                try
                {
                    pInfo.CreateProperty("TotalProcessorTime", p.TotalProcessorTime.ToString());
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("TotalProcessorTime", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "TotalProcessorTime");
                }
                try
                {
                    pInfo.CreateProperty("UserProcessorTime", p.UserProcessorTime.ToString());
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("UserProcessorTime", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "UserProcessorTime");
                }
                try
                {
                    pInfo.CreateProperty("VirtualMemorySize", p.VirtualMemorySize64.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("VirtualMemorySize", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "VirtualMemorySize");
                }
                try
                {
                    pInfo.CreateProperty("WorkingSet", p.WorkingSet64.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("WorkingSet", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "WorkingSet");
                }
                try
                {
                    // The three StartInfo-based properties each read the Process object's
                    // StartInfo separately, and a failure in one still lets the others be
                    // attempted.
                    pInfo.CreateProperty("CommandLineArguments", p.StartInfo.Arguments);
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("CommandLineArguments", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "CommandLineArguments");
                }
                try
                {
                    pInfo.CreateProperty("StartDocument", p.StartInfo.FileName);
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("StartDocument", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "StartDocument");
                }
                try
                {
                    pInfo.CreateProperty("UsedShellExecute", p.StartInfo.UseShellExecute.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("UsedShellExecute", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "UsedShellExecute");
                }
                try
                {
                    pInfo.CreateProperty("WorkingDirectory", p.StartInfo.WorkingDirectory);
                }
                catch (Exception)
                {
                    pInfo.CreateProperty("WorkingDirectory", m_AccessDenied);
                    m_WarningWriter.AddProperty(m_AccessDenied, pName, "WorkingDirectory");
                }
            }
        }
		private void ProcessGlobalization()
		{
			// Three sub-items record the current culture, the current UI culture and the installed
			// UI culture of the running thread and system, each through ProcessCultureInfo.
			IItemWriter cultureInfo = m_Data.CreateItem(m_CultureInfoElement);

			IItemWriter currentCulture = cultureInfo.CreateSubItem( m_CurrentCulture );
			ProcessCultureInfo( CultureInfo.CurrentCulture, currentCulture );

			IItemWriter currentUICulture = cultureInfo.CreateSubItem( m_CurrentUICulture );
			ProcessCultureInfo( CultureInfo.CurrentUICulture, currentUICulture );

			IItemWriter installedUICulture = cultureInfo.CreateSubItem( m_InstalledUICulture );
			ProcessCultureInfo( CultureInfo.InstalledUICulture, installedUICulture );
		}

		private void ProcessRegionInfo()
		{
			IItemWriter regionInfo = m_Data.CreateItem(m_RegionInfoAttribute);
			// RegionInfo.CurrentRegion reflects the region settings of the process running this
			// code, not those of the target.
			RegionInfo ri = RegionInfo.CurrentRegion;
			regionInfo.CreateProperty("CurrencySymbol", ri.CurrencySymbol);
			regionInfo.CreateProperty("DisplayName", ri.DisplayName);
			regionInfo.CreateProperty("EnglishName", ri.EnglishName);
			regionInfo.CreateProperty("IsMetric", ri.IsMetric.ToString(CultureInfo.InvariantCulture));
			regionInfo.CreateProperty("ISOCurrencySymbol", ri.ISOCurrencySymbol);
			regionInfo.CreateProperty("Name", ri.Name);
			regionInfo.CreateProperty("ThreeLetterISORegionName", ri.ThreeLetterISORegionName);
			regionInfo.CreateProperty("ThreeLetterWindowsRegionName", ri.ThreeLetterWindowsRegionName);
			regionInfo.CreateProperty("TwoLetterISORegionName", ri.TwoLetterISORegionName);
		}


		/// <summary>
		/// Writes the same eleven properties for any culture, starting with the current directory
		/// of this process, so every culture sub-item carries that directory too.
		/// </summary>
		private static void ProcessCultureInfo( CultureInfo ci, IItemWriter ciWriter )
		{
			ciWriter.CreateProperty("CurrentDirectory", Environment.CurrentDirectory);
			ciWriter.CreateProperty("DisplayName", ci.DisplayName);
			ciWriter.CreateProperty("EnglishName", ci.EnglishName);
			ciWriter.CreateProperty("IsNeutralCulture", ci.IsNeutralCulture.ToString(CultureInfo.InvariantCulture));
			ciWriter.CreateProperty("LCID", ci.LCID.ToString(CultureInfo.InvariantCulture));
			ciWriter.CreateProperty("Name", ci.Name);
			ciWriter.CreateProperty("NativeName", ci.NativeName);
			ciWriter.CreateProperty("ThreeLetterISOLanguageName", ci.ThreeLetterISOLanguageName);
			ciWriter.CreateProperty("ThreeLetterWindowsLanguageName", ci.ThreeLetterWindowsLanguageName);
			ciWriter.CreateProperty("TwoLetterISOLanguageName", ci.TwoLetterISOLanguageName);
			ciWriter.CreateProperty("UseUserOverride", ci.UseUserOverride.ToString(CultureInfo.InvariantCulture));
		}

		#endregion

		#region Implementation of ICollect
		/// <summary>
		/// If all required information for the extraction of data are available start the process.
		/// </summary>
		/// <param name="data">Writer for the report data</param>
		/// <param name="warnings">Writer for warnings generated during the collect process.</param>
		/// <param name="customData">XML fragment passed to this method via the collect job. The content is custom to the plug-in</param>
		/// <param name="attachments">pendant to report data. Used to store binary data</param>
		/// <param name="genericData">data common to all plug-ins</param>
		void ICollect.CollectData(IReportWriter data, IReportWriter warnings, IAttachmentWriter attachments, IXPathNavigable customData, IGenericPlugInData genericData)
		{
			// Assertions
			if(data == null)
				throw new ArgumentNullException("data", "Value must not be null");
			if(warnings == null)
				throw new ArgumentNullException("warnings", "Value must not be null");
			if(attachments == null)
				throw new ArgumentNullException("attachments", "Value must not be null");
			if(customData == null)
				throw new ArgumentNullException("customData", "Value must not be null");
			if(genericData == null)
				throw new ArgumentNullException("genericData", "Value must not be null");

			// Assigned only after all five null checks pass, so a rejected call leaves the writers
			// of the previous collect in place.
			m_Data = data;
			m_Warnings = warnings;

			// Delegates to the virtual method, so a derived class can replace the collection while
			// keeping these argument checks and the stored writers.
			CollectData(data, warnings, attachments, customData, genericData);
		}
		#endregion


	}
}
#pragma warning restore 1591
