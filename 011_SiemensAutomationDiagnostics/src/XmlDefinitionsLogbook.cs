using System;

namespace Siemens.Automation.Diagnostics
{
/// <summary>
/// XML element name definitions of the Log Viewer.
/// </summary>
public static class XmlDefinitionsLogbook
{
#region "Logbook specific"

	/// <summary>
	/// Tag name of the root element of the Log Viewer.
	/// </summary>
	public const string RootElement = "Logbook";

	/// <summary>
	/// Tag name of an entry in the Log Viewer.
	/// </summary>
	public const string EntryElement = "Entry";

#endregion // "Logbook specific"

#region "Shared entry properties"

	/// <summary>
	/// Tag name of the report element of the entries.
	/// </summary>
	public const string ReportElement = "Report";

	/// <summary>
	/// Attribute name for the file name of a error report stored on disk.
	/// </summary>
	public const string ReportAttributeFileName = "FileName";

	/// <summary>
	/// Attribute name for the folder name of a error report stored on disk.
	/// </summary>
	public const string ReportAttributeFolderPath = "FolderPath";

	/// <summary>
	/// Version of the error report.
	/// </summary>
	public const string ReportAttributeVersion = "Version";

	/// <summary>
	/// Reason for the creation of the error report.
	/// </summary>
	public const string ReportAttributeReason = "Reason";

	/// <summary>
	/// Unique error report identifier.
	/// </summary>
	public const string ReportAttributeReportId = "ReportID";

	/// <summary>
	/// Attribute name for the time when the error report was created in local time.
	/// </summary>
	public const string ReportAttributeDateTimeLocal = "DateTimeLocal";

	/// <summary>
	/// Attribute name for the time when the error report was created in UTC time.
	/// </summary>
	public const string ReportAttributeDateTimeUtc = "DateTimeUTC";

	/// <summary>
	/// Product tag name
	/// </summary>
	public const string ProductElement = "Product";

	/// <summary>
	/// Product name of the reporting application.
	/// </summary>
	public const string ProductAttributeName = "Name";

	/// <summary>
	/// Product Version of the reporting application.
	/// </summary>
	public const string ProductAttributeVersion = "Version";

	/// <summary>
	/// Filename of the reporting application.
	/// </summary>
	public const string ProductAttributeFile = "File";

	/// <summary>
	/// File version of the reporting application.
	/// </summary>
	public const string ProductAttributeFileVersion = "FileVersion";

	/// <summary>
	/// Tag name of the entry element used in the query to select one entry only.
	/// </summary>
	/// <seealso cref="XPathConfigQueries.ReportConfigurationDefault"/>.
	public const string QueryEntryElement = XmlNamespaces.NamespacePrefixColon + EntryElement;

#endregion // "Shared entry properties"
}
}
