using System;
using System.Xml.XPath;
using System.IO;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// Interface for checking dlls during load time by the executables using the <see cref="IPlugInRegistration.GetRenderClass"/> method.
	/// Used in the <see cref="IPlugInRegistration"/> interface.
	/// </summary>
	public interface IReportRendering
	{
		/// <summary>
		/// Checks if an external style sheet is available.
		/// </summary>
		bool HasStyle
			{
			// Callers should read this before using GetCssStyles. Even when it is true,
			// GetCssStyles may return null or an empty string, so render code must handle both
			// without failing and without writing an empty style block. Keep this flag in step
			// with what GetCssStyles returns. If the flag and the method disagree, the HTML page
			// either links to a style that does not exist or drops one that does. The value
			// describes the renderer itself, not any one report, so it should not change between
			// calls on the same instance.
			get;
			}
		/// <summary>
		/// Checks if an external script is available
		/// </summary>
		bool HasScript
			{
			// This works the same way as HasStyle, but for GetScripts. A true value does not
			// guarantee content: GetScripts may still return null or an empty string, and callers
			// must cope with both. Embedded scripts use the type in RenderDefaults.Javascript, and
			// the print version calls RenderDefaults.JavascriptAutoPrint. A page that relies on
			// that print call therefore needs the script part to be present. If this flag is false
			// while the page still expects scripts, the print button and any script-driven parts
			// of the report do nothing. Renderers that provide no external script should return
			// false here, and null or an empty string from GetScripts.
			get;
			}
		/// <summary>
		/// The content of the external style sheet.
		/// </summary>
		/// <returns>Returns an empty string or null if no external style file is provided.</returns>
		string GetCssStyles();
		/// <summary>
		/// The content of the external jacascript.
		/// </summary>
		/// <returns>Returns an empty string or null if no external script file is provided.</returns>
		string GetScripts();
		/// <summary>
		/// Rendering the header information.
		/// </summary>
		/// <param name="navigator"><see cref="XPathNavigator"/> to Report.</param>
		/// <returns>The header in HTML.</returns>
		string GetHtmlHeader(XPathNavigator navigator);
		/// <summary>
		/// Rendering the footer information.
		/// </summary>
		/// <returns>The footer in HTML. </returns>
		string GetHtmlFooter();

		/// <summary>
		/// Rendering the Common Data element.
		/// </summary>
		/// <param name="navigator"><see cref="XPathNavigator"/> to Report.</param>
		/// <returns>The Common Data element in HTML.</returns>
		string RenderCommonData(XPathNavigator navigator);
		/// <summary>
		/// Rendering the Product Data element.
		/// </summary>
		/// <param name="navigator"><see cref="XPathNavigator"/> to Report.</param>
		/// <returns>The Product Data element in HTML.</returns>
		string RenderProduct(XPathNavigator navigator);
		/// <summary>
		/// Rendering the Tool Data element.
		/// </summary>
		/// <param name="navigator"><see cref="XPathNavigator"/> to Report.</param>
		/// <returns>The Tool Data element in HTML.</returns>
		string RenderTool(XPathNavigator navigator); 
		/// <summary>
		/// Rendering the Custom Data element.
		/// </summary>
		/// <param name="navigator"><see cref="XPathNavigator"/> to Report.</param>
		/// <returns>The Custom Data element in HTML.</returns>
		string RenderCustomXml(XPathNavigator navigator); 
		/// <summary>
		/// Rendering the User Comment element.
		/// </summary>
		/// <param name="navigator"><see cref="XPathNavigator"/> to Report.</param>
		/// <returns>The Comment element in HTML.</returns>
		string RenderComment(XPathNavigator navigator); 
		/// <summary>
		/// Rendering the list of the PlugIns.
		/// </summary>
		/// <param name="plugInUrls">Array of urls for the file attachments of those plugins collecting and/or sending files. </param>
		/// <param name="plugInNames">Array of names of the PlugIns</param>
		/// <returns>List of all PlugIn names. </returns>
		string RenderPlugIns(string[] plugInUrls, string[] plugInNames); 
		/// <summary>
		/// Rendering all PlugIns
		/// </summary>
		/// <param name="navigator"><see cref="XPathNavigator"/> to the Report.</param>
		/// <param name="url">The url to the attachments of the report.</param>
		/// <param name="attachmentDirectory">The directory where PlugIns store their associated files.</param>
		/// <param name="plugInUrls">Urls to file attachments for all PlugIns.</param>
		/// <param name="plugInNames">Display names of the PlugIns.</param>
		/// <param name="plugInNavigators">Array of <see cref="XPathNavigator"/>s to the results of all PlugIns.</param>
		/// <param name="plugInRenderers">Array of objects providing a specialized rendering to all PlugIns.</param>
		/// <param name="plugInWriters">Array of <see cref="StreamWriter"/>s to the results of all PlugIns.</param>
		string RenderReport(
			XPathNavigator navigator,
			string url,
			string attachmentDirectory,
			string[] plugInUrls,
			string[] plugInNames,
			XPathNavigator[] plugInNavigators,
			IPlugInRendering[] plugInRenderers,
			StreamWriter[] plugInWriters
			); 

		/// <summary>
		/// Rendering all PlugIns in one HTML file.
		/// </summary>
		/// <param name="navigator"><see cref="XPathNavigator"/> to the Report.</param>
		/// <param name="destinationDirectory">The dir where the rendered report should be put.</param>
		/// <param name="attachmentDirectory">The directory where PlugIns store their associated files.</param>
		/// <param name="plugInNames">Display names of the PlugIns.</param>
		/// <param name="plugInNavigators">Array of <see cref="XPathNavigator"/>s to the results of all PlugIns.</param>
		/// <param name="plugInRenderers">Array of objects providing a specialized rendering to all PlugIns.</param>
		/// <returns> A string containing the url to the html report file.</returns>
		string RenderReportInOne(
			XPathNavigator navigator,
			string destinationDirectory,
			string attachmentDirectory,
			string[] plugInNames,
			XPathNavigator[] plugInNavigators,
			IPlugInRendering[] plugInRenderers
			);
	}
}
