using System;

namespace Siemens.Automation.Diagnostics
{
/// <summary>
/// Additional action which may be performed by this tool.
/// </summary>
public static class XmlDefinitionsConfiguration
{

#region "Report configuration definition"

	/// <summary>
	/// Reason defining the configuration which applies only when nothing happens.
	/// </summary>
	public const string Keep = "Keep";

	/// <summary>
	/// Reason defining the configuration which applies only for silent errors.
	/// </summary>
	public const string Silent = "Silent";

	/// <summary>
	/// Reason defining the configuration which applies only in the advanced diagnostics mode.
	/// </summary>
	public const string AdvancedDiagnosticMode = "AdvancedDiagnosticMode";

	/// <summary>
	/// Reason defining the configuration which applies only after restart.
	/// </summary>
	public const string Restart = "Restart";

	/// <summary>
	/// Should the rendered main configuration file be included in the report views.
	/// </summary>
	public const string IncludeConfigFile = "IncludeConfigFile";

	/// <summary>
	/// Should the html version be included in the report views.
	/// </summary>
	public const string IncludeHtml = "IncludeHtml";

	/// <summary>
	/// The folder where the report views will be stored.
	/// </summary>
	public const string ReportFolder = "ReportFolderPath";

	/// <summary>
	/// Format string for the full path to the report file stored on disk.
	/// </summary>
	public const string ReportFileNameSave = "ReportFileNameSave";

	/// <summary>
	/// Format string for the full path to the report file used for sending.
	/// </summary>
	public const string ReportFileNameSend = "ReportFileNameSend";

	/// <summary>
	/// Format string for the full path to the report file added to the log.
	/// </summary>
	public const string ReportFileNameLog = "ReportFileNameLog";

	/// <summary>
	/// Prefix for the name of the report folder
	/// </summary>
	public const string ReportFolderPrefix = "ReportFolderPrefix";

	/// <summary>
	/// A globally unique identifier for this particular report containing some detailed information.
	/// </summary>
	public const string ProcessName = "ProcessName";

	/// <summary>
	/// Attribute "Reason" in the configuration file to define which reason is witnin the selected node.
	/// </summary>
	public const string Reason = "Reason";

	/// <summary>
	/// Location of the data gathering policy.
	/// </summary>
	public const string DataCollectionPolicyLocation = "DataCollectionPolicyLocation";

	/// <summary>
	/// Location to store files attached into the report views by the PlugIns.
	/// </summary>
	public const string AttachmentFolder = "AttachmentFolder";

	/// <summary>
	/// Temporary folder used during report creation.
	/// </summary>
	public const string TempFolder = "TempFolder";

	/// <summary>
	/// Location of the HTML folder.
	/// </summary>
	public const string HtmlFolder = "HtmlFolder";

	/// <summary>
	/// Custom ui dll, when exe is directly started, such as ADRS.exe.
	/// </summary>
	public const string CustomUIDirectClass = "CustomUiDirectClass";

	/// <summary>
	/// Custom ui assembly, when exe is directly started, such as ADRS.exe.
	/// </summary>
	public const string CustomUIDirectAssembly = "CustomUiDirectAssembly";

	/// <summary>
	/// Custom ui dll, when exe is indirectly started.
	/// </summary>
	public const string CustomUIIndirectClass = "CustomUiIndirectClass";

	/// <summary>
	/// Custom ui assembly, when exe is indirectly started.
	/// </summary>
	public const string CustomUIIndirectAssembly = "CustomUiIndirectAssembly";

	/// <summary>
	/// Classname of the the framework provided report rendering object.
	/// </summary>
	public const string RenderClassName = "RenderClassName";

	/// <summary>
	/// Assembly name of the framework provided report rendering object.
	/// </summary>
	public const string RenderAssemblyName = "RenderAssemblyName";

	/// <summary>
	/// Attribute states if the PlugIn is excluded from rendering.
	/// </summary>
	public const string Excluded = "Excluded";

	/// <summary>
	/// Attribute to dedeclare the maximal quantity of error reports to keep. 
	/// </summary>
	public const string Capacity = "Capacity";

	/// <summary>
	/// Attribute to declare which event log should be used.
	/// </summary>
	public const string EventLogName = "EventLogName";

	/// <summary>
	/// Name of the section for the preferences in the configuration file.
	/// </summary>
	public const string ReportSection = "Siemens.Automation.Diagnostics";

	/// <summary>
	/// Key used to store the name of the folder where the reports are saved by the Report Viewer preferences.
	/// </summary>
	public const string ReportFolderKey = "ReportFolder";

	/// <summary>
	/// Key used to store the name of a special folder directory.
	/// </summary>
	public const string SpecialFolderKey = "SpecialFolderBase";

	/// <summary>
	/// Key used to store the name of folder relative to an environment variable.
	/// </summary>
	public const string EnvironmentKey = "EnvironmentBase";

	/// <summary>
	/// Key used to store the number of reports.
	/// </summary>
	public const string NumberOfReportsToKeepKey = "NumberOfReportsToKeep";

	/// <summary>
	/// Folder for the host of the Service.
	/// </summary>
	public const string ServiceHostFolder = "Siemens\\Siemens Automation Diagnostics Service";

	/// <summary>
	/// Folder for the implementation of the host of the Service.
	/// </summary>
	public const string ServiceImplementationFolder = "Service Implementation";

#endregion // "Report configuration definition"
}
}
