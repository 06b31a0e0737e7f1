using System;

namespace Siemens.Automation.Diagnostics
{
/// <summary>
/// XML element name definitions of the Report Viewer.
/// </summary>
public static class XmlDefinitionsReport
	{
#region "Error specific"

	/// <summary>
	/// Root element tag name
	/// </summary>
	public const string RootElement = "ErrorReport";

	/// <summary>
	/// Version information, attribute of root element
	/// </summary>
	public const string RootAttributeVersion = "Version";

	/// <summary>
	/// Report element tag name
	/// </summary>
	public const string ReportElement = "Report";

	/// <summary>
	/// Reason
	/// </summary>
	public const string ReportAttributeReason = "Reason";

	/// <summary>
	/// Report Folder Path
	/// </summary>
	public const string ReportAttributeReportFolderPath = "ReportFolderPath";

	/// <summary>
	/// ReportID attribute name
	/// </summary>
	public const string ReportAttributeReportId = "ReportID";

	/// <summary>
	/// DateTimeLocal attribute name
	/// </summary>
	public const string ReportAttributeDateTimeLocal = "DateTimeLocal";

	/// <summary>
	/// DateTimeUtc attribute name
	/// </summary>
	public const string ReportAttributeDateTimeUtc = "DateTimeUTC";

	/// <summary>
	/// Report element rendering class name (ReportRendering).
	/// </summary>
	public const string ReportRenderClassName = "RenderClassName";

	/// <summary>
	/// Report element rendering assembly name.
	/// </summary>
	public const string ReportRenderAssemblyName = "RenderAssemblyName";

	/// <summary>
	/// Product tag name
	/// </summary>
	public const string ProductElement = "Product";

	/// <summary>
	/// Product name
	/// </summary>
	public const string ProductAttributeName = "Name";

	/// <summary>
	/// Product version
	/// </summary>
	public const string ProductAttributeVersion = "Version";

	/// <summary>
	/// Product file
	/// </summary>
	public const string ProductAttributeFile = "File";

	/// <summary>
	/// Product file version
	/// </summary>
	public const string ProductAttributeFileVersion = "FileVersion";

	///<summary>
	/// Tool tag name
	/// </summary>
	public const string ToolElement = "Tool";

	/// <summary>
	/// Attribute name.
	/// </summary>
	public const string ToolAttributeName = "Name";

	/// <summary>
	/// Attribute name.
	/// </summary>
	public const string ToolAttributeVersion = "Version";

	/// <summary>
	/// Attribute name.
	/// </summary>
	public const string ToolAttributeCulture = "Culture";

	/// <summary>
	/// Attribute name.
	/// </summary>
	public const string ToolAttributePublicKeyToken = "PublicKeyToken";

	/// <summary>
	/// Comment tag name
	/// </summary>
	public const string CommentElement = "UserComment";

	/// <summary>
	/// PlugIn tag name
	/// </summary>
	public const string PlugInsElement = "PlugIns";

	/// <summary>
	/// Plug in element tag name
	/// </summary>
	public const string PlugInElement = "PlugIn";

	/// <summary>
	/// Initialization element attribute which declares the runtime load path of the assembly
	/// </summary>
	public const string PlugInLoadPath = "Path";

	/// <summary>
	/// Initialization element attribute which declares the type of the assembly
	/// </summary>
	public const string PlugInType = "Type";

	/// <summary>
	/// PlugIn element attribute
	/// </summary>
	public const string PlugInClassName = "ClassName";

	/// <summary>
	/// PlugIn element attribute
	/// </summary>
	public const string PlugInAssemblyName = "AssemblyName";

	/// <summary>
	/// PlugIn rendering element attribute
	/// </summary>
	public const string PlugInRenderClassName = "RenderClassName";

	/// <summary>
	/// PlugIn rendering element attribute
	/// </summary>
	public const string PlugInRenderAssemblyName = "RenderAssemblyName";

	/// <summary>
	/// Attribute to identify whether a PlugIn was excluded by the execution policy or not
	/// </summary>
	public const string PlugInExcluded = "Excluded";

	/// <summary>
	/// Attributed defining where the PlugIn has been created from.
	/// </summary>
	public const string PlugInOrigin = "Origin";

	/// <summary>
	/// Attribute defining the purpose of a PlugInElement.
	/// </summary>
	public const string PlugInPurpose = "Purpose";

	/// <summary>
	/// Attribute defining the particular guid for a PlugInElement.
	/// </summary>
	public const string PlugInGuid = "Guid";

	/// <summary>
	/// Name tag name
	/// </summary>
	public const string NameElement = "Name";

	/// <summary>
	/// Identifier name
	/// </summary>
	public const string NameAttributeAssemblyName = "Name";

	/// <summary>
	/// Identifier version
	/// </summary>
	public const string NameAttributeAssemblyVersion = "Version";

	/// <summary>
	/// Identifier culture
	/// </summary>
	public const string NameAttributeAssemblyCulture = "Culture";

	/// <summary>
	/// Identifier public key
	/// </summary>
	public const string NameAttributeAssemblyPublicKeyToken = "PublicKeyToken";

	/// <summary>
	/// Data tag name
	/// </summary>
	public const string DataElement = "Data";

	/// <summary>
	/// Item tag name
	/// </summary>
	public const string ItemElement = "Item";

	/// <summary>
	/// Attribute of item element.
	/// </summary>
	public const string ItemAttributeName = "Name";

	/// <summary>
	/// Property tag name
	/// </summary>
	public const string PropertyElement = "Property";

	/// <summary>
	/// Name attribute of property.
	/// </summary>
	public const string PropertyAttributeName = "Name";

	/// <summary>
	/// Value attribute of property.
	/// </summary>
	public const string PropertyAttributeValue = "Value";

	/// <summary>
	/// CompareHint attribute of property element.
	/// </summary>
	public const string PropertyAttributeCompareHint = "CompareHint";

	/// <summary>
	/// Attachments tag name
	/// </summary>
	public const string AttachmentsElement = "Attachments";

	/// <summary>
	/// Attachment element
	/// </summary>
	public const string AttachmentElement = "Attachment";

	/// <summary>
	/// Attachment filename attributed
	/// </summary>
	public const string AttachmentFileName = "FileName";

	/// <summary>
	/// Attachment path attritubte.
	/// </summary>
	public const string AttachmentFilePath = "FilePath";

	/// <summary>
	/// Attachment name attribute.
	/// </summary>
	public const string AttachmentOriginalName = "OriginalName";

	/// <summary>
	/// Attachment path attribute.
	/// </summary>
	public const string AttachmentOriginalPath = "OriginalPath";

	/// <summary>
	/// Attachment excluded attribute.
	/// </summary>
	public const string AttachmentExcluded = "Excluded";

	/// <summary>
	/// Attachment purpose attribute.
	/// </summary>
	public const string AttachmentPurpose = "Purpose";

	/// <summary>
	/// Warning tag name
	/// </summary>
	public const string WarningElement = "Warning";

	/// <summary>
	/// Error tag name
	/// </summary>
	public const string ErrorElement = "Error";

	/// <summary>
	/// Attribute of error element.
	/// </summary>
	public const string ErrorAttributeType = "Type";

	/// <summary>
	/// Error message
	/// </summary>
	public const string ErrorMessageElement = "Message";

	/// <summary>
	/// Additional data before exception
	/// </summary>
	public const string ErrorDataElement = "DataNode";

	/// <summary>
	/// Custom tag name
	/// </summary>
	public const string CustomElement = "Custom";

	/// <summary>
	/// Merge phase:
	/// </summary>
	public const string MergeElement = "Merge";

	/// <summary>
	/// Collect phase:
	/// </summary>
	public const string CollectElement = "Collect";

	/// <summary>
	/// Preprocess phase:
	/// </summary>
	public const string PreprocessElement = "PreProcess";

	/// <summary>
	/// Send phase:
	/// </summary>
	public const string SendElement = "Send";

	/// <summary>
	/// Postprocess phase:
	/// </summary>
	public const string PostprocessElement = "PostProcess";

#endregion // "Error specific"

	}
}
