namespace Siemens.Automation.Diagnostics
{
/// <summary>
/// XPath queries used to access the Error Report XML
/// </summary>
public static class XPathReportQueries
{
#region "Error Report"

	/// <summary>
	/// Path to the report element
	/// </summary>
	public const string RootElementQuery = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.RootElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ReportElement;

	/// <summary>
	/// Path to the plugin element
	/// </summary>
	public const string RootPlugInsElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.RootElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ReportElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PlugInsElement;

	/// <summary>
	/// Select all Attachment elements.
	/// </summary>
	public const string PlugInAttachmentList = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.AttachmentsElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.AttachmentElement;

	/// <summary>
	/// Cut off after the property element.
	/// </summary>
	public const string PlugInDataItemProperty = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.DataElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ItemElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PropertyElement;

	/// <summary>
	/// The item elements
	/// </summary>
	public const string DataItemList = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.DataElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ItemElement;//"adr:Data/adr:Item";

	/// <summary>
	/// Simple data element
	/// </summary>
	public const string DataElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.DataElement;

	/// <summary>
	/// Report element
	/// </summary>
	public const string ReportElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ReportElement;

	/// <summary>
	/// Plugins element
	/// </summary>
	public const string PlugInsElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PlugInsElement;

	/// <summary>
	/// Plugin element
	/// </summary>
	public const string PlugInElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PlugInElement;

	/// <summary>
	/// Custom element
	/// </summary>
	public const string CustomElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.CustomElement;

	/// <summary>
	/// Error element
	/// </summary>
	public const string ErrorElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ErrorElement;

	/// <summary>
	/// The error message elemeent.
	/// </summary>
	public const string ErrorMessageElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ErrorMessageElement;

	/// <summary>
	/// Warning element
	/// </summary>
	public const string WarningElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.WarningElement;

	/// <summary>
	/// Accessing the attachments element.
	/// </summary>
	public const string AttachmentsElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.AttachmentsElement;

	/// <summary>
	/// XPath query for use with the <see cref="System.Xml.XPath.XPathNavigator"/> to select the
	/// Collect element - relative to the PlugIns element thereby defining the direction.
	/// </summary>
	public const string CollectElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PlugInsElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.CollectElement;

	/// <summary>
	/// Using the class names.
	/// </summary>
	public const string PlugInSpecific = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PlugInElement + @"[@" + XmlDefinitionsReport.PlugInClassName + @"='{0}']";
#endregion // "Error Report"

}


/// <summary>
/// Predefined Xpath queries used by the report manager.
/// All queries are relative to the configuration root element.
/// </summary>
public static class XPathConfigQueries
{
	/// <summary>
	/// Selecting the one and only one report node which does not contain a reason
	/// </summary>
	public const string ReportConfigurationDefault = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsConfiguration.ReportSection + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ReportElement + "[count(attribute::" + XmlDefinitionsConfiguration.Reason + ") = 0]";

	/// <summary>
	/// A query to select the report start element only when the reason matches a specific int value
	/// </summary>
	public const string ReportConfigurationReason = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsConfiguration.ReportSection + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.ReportElement + @"[@" + XmlDefinitionsConfiguration.Reason + @"='{0}']";

	/// <summary>
	/// Relative query for the merge plugins
	/// </summary>
	public const string RelativePlugInsMerge = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.MergeElement + XmlDefinitionsReport.PlugInsElement + "/" + XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.MergeElement + XmlDefinitionsReport.PlugInElement;

	/// <summary>
	/// Relative query for the collection plugins
	/// </summary>
	public const string RelativePlugInsCollect = CollectPlugIns + "/" + PlugInCollectElement;

	/// <summary>
	/// The name given to the pluginelement enclosing all plugins.
	/// </summary>
	public const string CollectPlugIns = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.CollectElement + XmlDefinitionsReport.PlugInsElement;

	/// <summary>
	/// Queries for all collection plugins below any element
	/// </summary>
	public const string CollectPlugIn = "*" + "/" + PlugInCollectElement;

	/// <summary>
	/// Relative query for the send plugins
	/// </summary>
	public const string RelativePlugInsSend = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.SendElement + XmlDefinitionsReport.PlugInsElement + "/" + PlugInDestinationElement;

	/// <summary>
	/// Relative query for the preprocess plugins
	/// </summary>
	public const string RelativePlugInsPreprocess = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PreprocessElement + XmlDefinitionsReport.PlugInsElement + "/" + PlugInPreprocessElement;

	/// <summary>
	/// Relative query for the postprocess plugins
	/// </summary>
	public const string RelativePlugInsPostprocess = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PostprocessElement + XmlDefinitionsReport.PlugInsElement + "/" + PlugInPostprocessElement;

	/// <summary>
	/// Select all plugins of a specific type
	/// </summary>
	public const string AllPlugInsOfType = XmlNamespaces.NamespacePrefixColon + @"{0}s" + "/" + XmlNamespaces.NamespacePrefixColon + @"{1}";

	/// <summary>
	/// Relative query for a specific plugin
	/// </summary>
	public const string RelativePlugIn = AllPlugInsOfType + "[@" + XmlDefinitionsReport.PlugInLoadPath + @"='{2}' and @" + XmlDefinitionsReport.PlugInType + @"='{3}']";

	/// <summary>
	/// Relative query for the initialization of a specific plugin
	/// </summary>
	public const string RelativePlugInInitialization = RelativePlugIn + "/" + PlugInRelativeInitialization;

	/// <summary>
	/// Return element.
	/// </summary>
	public const string PlugInDestinationElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.SendElement + XmlDefinitionsReport.PlugInElement;

	/// <summary>
	/// Return element.
	/// </summary>
	public const string PlugInPreprocessElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PreprocessElement + XmlDefinitionsReport.PlugInElement;

	/// <summary>
	/// Return element.
	/// </summary>
	public const string PlugInPostprocessElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.PostprocessElement + XmlDefinitionsReport.PlugInElement;

	/// <summary>
	/// Return element.
	/// </summary>
	public const string PlugInCollectElement = XmlNamespaces.NamespacePrefixColon + XmlDefinitionsReport.CollectElement + XmlDefinitionsReport.PlugInElement;

	/// <summary>
	/// The name of a subelement
	/// </summary>
	public const string PlugInRelativeInitialization = XmlNamespaces.NamespacePrefixColon + @"Initialization";
	
}
}
