using System;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// The default values of the Report Viewer.
	/// </summary>
	public static class RenderDefaults
	{	
		/// <summary>
		/// Used to identify the default report rendering module in the main configuration file.
		/// </summary>
		public const string RenderClassReport = "Siemens.Automation.Diagnostics.DefaultReportRenderer";
		/// <summary>
		/// Used to identify the default report rendering assembly in the main configuration file.
		/// </summary>
		public const string RenderAssemblyReport = "Siemens.Automation.Diagnostics.Implementation.dll";
		/// <summary>
		/// Used to identify the default plugin rendering module in the main configuration file.
		/// </summary>
		public const string RenderClassPlugIn = "Siemens.Automation.Diagnostics.DefaultPlugInRenderer";
		/// <summary>
		/// Used to identify the default plugin rendering assembly in the main configuration file.
		/// </summary>
		public const string RenderAssemblyPlugIn = "Siemens.Automation.Diagnostics.Implementation.dll";

		/// <summary>
		/// Used as header for the plugin data node.
		/// </summary>
		public const string PlugInData = "PlugIn Data";
		/// <summary>
		/// Used as header for the collected data node.
		/// </summary>
		public const string PlugInCollectedData = "Collected Data";
		/// <summary>
		/// Used as header for the warnings node.
		/// </summary>
		public const string PlugInWarnings = "Warnings";
		/// <summary>
		/// Used as header for the custom data node.
		/// </summary>
		public const string PlugInCustomData = "Custom Data";
		/// <summary>
		/// Used as header for the error node.
		/// </summary>
		public const string PlugInError = "Error";
		/// <summary>
		/// Used as header for the attachments node.
		/// </summary>
		public const string PlugInAttachments = "Attachments";
		/// <summary>
		/// Used as main header for the whole report.
		/// </summary>
		public const string Headline = "Siemens Automation Diagnostics";
		/// <summary>
		/// Used as header for the tool data node.
		/// </summary>
		public const string ToolData = "Tool Data";
		/// <summary>
		/// Used as header for the product data node.
		/// </summary>
		public const string ProductData = "Product Data";
		/// <summary>
		/// Used as header for the common data node.
		/// </summary>
		public const string CommonData = "Common Data";
		/// <summary>
		/// Used as header for the user comment node.
		/// </summary>
		public const string UserComment = "User Comment";
		/// <summary>
		/// Used as header for the plugin summary node.
		/// </summary>
		public const string PlugInSummary = "Report Summary";
		/// <summary>
		/// Used as header for the cutom data node.
		/// </summary>
		public const string CustomData = "Custom Data";
		/// <summary>
		/// Used as product title.
		/// </summary>
		public const string ProductTitle = "Automation Diagnostics";
		/// <summary>
		/// prefix "Siemens Automation Diagnostics - ".
		/// </summary>
		public const string ProductTitlePrefix = "Siemens Automation Diagnostics - ";
		/// <summary>
		/// postfix "Print".
		/// </summary>
		public const string PrintPostfix = "Print";
		/// <summary>
		/// ".html".
		/// </summary>
		public const string HtmlExtension = ".html";
		/// <summary>
		/// The year.
		/// </summary>
		public const string Date = "2006";
		/// <summary>
		/// Script type of the embedded scripts.
		/// </summary>
		public const string Javascript = "text/javascript";
		/// <summary>
		/// Script call printing the page.
		/// </summary>
		public const string JavascriptAutoPrint = "javascript:window.print()";
		/// <summary>
		/// Codepage of the meta information.
		/// </summary>
		public const string MetaInformation = @"<meta http-equiv=""Content-Type"" content=""text/html; charset=iso-8859-1""></meta>";
		/// <summary>
		/// Used as title for the printing version of the report, when button is just clicked.
		/// </summary>
		public const string ErrorReportPrintFileName = "ErrorReportPrint.html";
		}
}
