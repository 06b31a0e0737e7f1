using System.Security.Permissions;

namespace Siemens.Automation.Diagnostics
{
/// <summary>
/// Describes environment the request is initiated from.
/// </summary>
public enum ReportingPhase
	{
	/// <summary>
	/// For default initialization.
	/// </summary>
	Undefined = 0,
	/// <summary>
	/// To initialize the objects provided by the report to the PlugIns.
	/// </summary>
	Initialized,
	/// <summary>
	/// For clean merge up configuration.
	/// </summary>
	Merge,
	/// <summary>
	/// Collecting diagnostic data.
	/// </summary>
	Collect,
	/// <summary>
	/// Filtering and processing of the collected data.
	/// </summary>
	Preprocess,
	/// <summary>
	/// Sending the data to the final destinations.
	/// </summary>
	Send,
	/// <summary>
	/// Gathering diagnostic hints after the report has been created.
	/// </summary>
	Postprocess,
	/// <summary>
	/// Closing report.
	/// </summary>
	Closed,
	/// <summary>
	/// Closing the report and cancelling some plugins.
	/// </summary>
	Canceled,
	/// <summary>
	/// Phase not known (Close and Cancel refuse to run in it).
	/// </summary>
	Unknown
	}
}
