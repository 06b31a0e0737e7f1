namespace Siemens.Automation.Diagnostics
{
/// <summary>
/// Collection of namespace constants
/// </summary>
public static class XmlNamespaces
{
#region "Namespace prefixes"

	/// <summary>
	/// Namespace prefix used in all queries
	/// </summary>
	public const string NamespacePrefix = "adr";

	/// <summary>
	/// The namespace prefix including a colon
	/// </summary>
	public const string NamespacePrefixColon = NamespacePrefix + ":";

	/// <summary>
	/// The namespace prefix for a default namespace
	/// </summary>
	public const string XmlNS = "xmlns";

	/// <summary>
	/// The namespace prefix for the schema namespace
	/// </summary>
	public const string XmlNSXsi = XmlNS + ":xsi";

#endregion // "Namespace prefixes"

#region "Namespaces"

	/// <summary>
	/// The namespace for the report schema
	/// </summary>
	public const string SchemaNamespace = @"http://www.w3.org/2001/XMLSchema-instance";

	/// <summary>
	/// The namespace for the report configuration schema
	/// </summary>
	public const string Configuration = @"http://www.siemens.com/Automation/2004/09/Diagnostics/ReportConfiguration";

	/// <summary>
	/// The namespace for the report log schema
	/// </summary>
	public const string Logbook = @"http://www.siemens.com/Automation/2004/09/Diagnostics/ReportLog";

	/// <summary>
	/// The namespace for the report schema
	/// </summary>
	public const string ReportNamespace = @"http://www.siemens.com/Automation/2004/09/Diagnostics/Report";

#endregion // "Namespaces"
}

/// <summary>
/// Schema names used to verify the files used during the ErrorReport generation and rendering
/// </summary>
public static class XmlSchemaNames
{
	/// <summary>
	/// Name of the schema used to verify error reports
	/// </summary>
	public const string ReportSchemaName = "Siemens.Automation.Diagnostics.Automation-Diagnostics-Report-v1.0.xsd";

	/// <summary>
	/// Name of the schema used to verify report configuration files
	/// </summary>
	public const string ReportConfigurationSchemaName = "Siemens.Automation.Diagnostics.Automation-Diagnostics-ReportConfiguration-v1.0.xsd";

	/// <summary>
	/// Name of the schema used to verify the report log
	/// </summary>
	public const string LogbookSchemaName = "Siemens.Automation.Diagnostics.Automation-Diagnostics-ReportLogbook-v1.0.xsd";
}
}
