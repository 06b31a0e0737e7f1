namespace Siemens.Automation.Diagnostics {
    using System.Xml.XPath;
    using System.IO;
    using System.Text;
    using System.Globalization;
    using System.Web.UI;

    /// <summary>
    /// Builds the combined report: one HTML document holding the output of every plug-in's renderer
    /// in turn, framed by the header, styles, scripts and footer.
    /// </summary>
    public class PlugInDataReportRenderer : DefaultReportRenderer {

        public PlugInDataReportRenderer() {
        }

        protected override string InternalRenderReportInOne(XPathNavigator navigator, string destinationDirectory, string attachmentDirectory, string[] plugInNames, XPathNavigator[] plugInNavigators, IPlugInRendering[] plugInRenderers) {

            //Stuff everything into the StringBuilder.
            StringBuilder packBuilder = new StringBuilder();

            //Create the TextWriter to pack the stuff to be rendered to it.
            TextWriter packTextWriter = new StringWriter(packBuilder, CultureInfo.InvariantCulture);

            //Create the HtmlTextWriter to render the actual stuff with.
            HtmlTextWriter writer = new HtmlTextWriter(packTextWriter);

            // Tags opened with RenderBeginTag are closed by the matching RenderEndTag calls at the
            // end, so the html and body nesting depends on them staying paired.
            writer.RenderBeginTag(HtmlTextWriterTag.Html);

            //Call the method to render the header and footer. They should be same
            //as for the main page.
            writer.WriteLine(this.GetHtmlHeader(navigator.Clone()));
            // Style and script blocks come before the body so the collapse handlers and table
            // classes exist when the plug-in tables are parsed.
            if (this.HasStyle == true) {
                writer.RenderBeginTag(HtmlTextWriterTag.Style);
                writer.WriteLine(this.GetCssStyles());
                writer.RenderEndTag();
            }
            if (this.HasScript == true) {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
                writer.RenderBeginTag(HtmlTextWriterTag.Script);
                writer.WriteLine(this.GetScripts());
                writer.RenderEndTag();
            }

            // The background colour is set on the body only in the combined report, not on single
            // plug-in pages.
            writer.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "9faed1");
            writer.RenderBeginTag(HtmlTextWriterTag.Body);


            // plugInNames, plugInNavigators and plugInRenderers are parallel arrays read by the
            // same index, so the last two must be at least as long as plugInNames. A shorter one
            // throws IndexOutOfRangeException.
            int plugInCount = plugInNames.Length;

            //I do not use the foreach() here because I need 
            //the data to be rendered in a sorted way.
            for (int i = 0; i < plugInCount; i++) {

                //Get the renderer for the PlugIn. It is either
                //the one specific to the PlugIn or the default one
                //for all Plugins w/o their own Renderer.
                IPlugInRendering plugInRenderer = plugInRenderers[i];

                //Get the Xml data relevant to only this PlugIn data.
                XPathNavigator plugInNavigator = plugInNavigators[i];

                // A clone is passed so the renderer can move its navigator freely without shifting
                // the caller's position in the array entry.
                string plugInString = plugInRenderer.RenderData(plugInNavigator.Clone());
                // A plug-in with nothing to show adds no line at all, not even an empty one.
                if (plugInString != null && plugInString.Length > 0) {

                    writer.WriteLine(plugInString);

                }

            }


            writer.WriteLine(this.GetHtmlFooter());

            writer.RenderEndTag();  // body

            writer.RenderEndTag();  // html

            // Both writers are flushed before reading the StringBuilder, so no buffered output is
            // missing from the returned string.
            writer.Flush();
            packTextWriter.Flush();

            //Get and return the packed StringBuilder data as one string.
            return packBuilder.ToString();
        }


    }
}
