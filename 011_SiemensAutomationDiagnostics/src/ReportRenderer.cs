/*
 * Builds a diagnostic report as HTML from an XPath navigator over a batch document, plus
 * per-plug-in data supplied by the caller. Each piece (head, styles, script, each data section,
 * footer) is rendered into its own string by an HtmlTextWriter over a private StringBuilder, and
 * the report methods stitch those strings together in a fixed order. Public members check their
 * arguments and forward to protected virtual counterparts. RenderReport first has every plug-in
 * renderer write its own page, with previous and next links, into its StreamWriter, then builds a
 * main page that lists the plug-ins as links. RenderReportInOne instead writes every plug-in's
 * sections inline into the single main page. Section renderers move the navigator they receive, so
 * every caller here passes a clone.
 */
using Siemens.Automation.Diagnostics.Properties;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Every public member forwards to a protected virtual Internal method, so a subclass can
    /// change the markup of one section while keeping the public argument checks.
    /// </summary>
    public class ReportRenderer : IReportRendering
    {
        private const string m_ToolData = "ToolData";

        private const string m_ProductData = "ProductData";

        private const string m_CommonData = "CommonData";

        /// <summary>
        /// Element name looked up under the content element to find the free-text user comment
        /// section.
        /// </summary>
        private const string m_UserComment = "UserComment";

        private const string m_PlugInData = "PlugInData";

        /// <summary>
        /// Passed as the third argument of WriteSectionHeader when the custom data section header
        /// is written.
        /// </summary>
        private const string m_CustomData = "CustomData";

        private const string m_VendorLink = "VendorLink";

        private const string m_Vendor = "Vendor";

        private const string m_HeadLine = "HeadLine";

        private const string m_ProductTitle = "ProductTitle";

        private const string m_ProductTitlePrefix = "ProductTitlePrefix";

        public ReportRenderer()
        {
        }

        /// <summary>
        /// Render the css styles for the report.
        /// </summary>
        /// <returns>The generated html code for the css styles.</returns>
        protected virtual string InternalGetCssStyles()
        {
            // The builder methods share one pattern: an HtmlTextWriter wraps a StringWriter over a
            // local StringBuilder with invariant culture, and both writers are flushed before the
            // builder is read, so no buffered markup is left out of the returned string.
            StringBuilder builder = new StringBuilder();
            TextWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter html = new HtmlTextWriter(writer);

            html.RenderBeginTag(HtmlTextWriterTag.Style);
            // The text and xmltext classes are the header styles passed to OpenOuterTable, and
            // xmltext is also set on the closing-tag row of the custom section; even and odd give
            // alternating row backgrounds, and expandor is styled for a clickable header cell.
            html.WriteLine(@"
th.expandor
{
	color:red;
	font-weight:bold;
	cursor:hand;
}
th.text
{
	color:White;
	background-color:#003399;
	font-weight:bold;
}
th.xmltext
{
	color:brown;
	font-weight:bold;
	background-color:#E0E0E0;
}
tr.even
{
	color:Black;
	background-color:#EEEEEE;
}
tr.odd
{
	color:Black;
	background-color:Gainsboro;
}
");
            html.RenderEndTag();
            html.WriteLine();
            html.Flush();
            writer.Flush();

            return builder.ToString();
        }

        /// <summary>
        /// Render scripts for the report.
        /// </summary>
        /// <returns>The generated html code for the scripts.</returns>
        protected virtual string InternalGetScripts()
        {
            StringBuilder builder = new StringBuilder();
            TextWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter html = new HtmlTextWriter(writer);

            // AddAttribute only queues the attribute, and the next RenderBeginTag consumes it, so
            // the type lands on the script element opened right after.
            html.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
            html.RenderBeginTag(HtmlTextWriterTag.Script);
            html.WriteLine();

            // Clicking inside a header cell walks up to its TH, and if that cell has clickable='1'
            // it flips the cell text between '-' and '+', then hides or shows the element that
            // follows the cell's TR. A '-' means the block was open, so it is hidden and '+' is
            // shown. The code relies on window.event and innerText, and the body is wrapped in
            // HTML comment markers.
            html.WriteLine(@"<!--
function Collapse()
{
    var node;
    var origin;
    var mode;
    origin=window.event.srcElement;
    node = ThParent(origin);
    if (node != null)
    {
        if (node.getAttribute('clickable') =='1')
        {
            mode = GetDisplayMode(node);
            node = MoveToSubtable(node);
            if (node != null)
            {
                if (mode == 'Hide')
                {
                    node.style.display='none';
                }
                else
                {
                    node.style.display='';
                }
            }
        }
    }
}
function GetDisplayMode(node)
{
	var mode = 'Show';
	if (node.innerText.indexOf('-') >= 0)
	{
		mode = 'Hide';
		node.innerText = '+';
	}
	else
	{
		node.innerText = '-';
		mode = 'Show';
	}
	return mode;
}
function ThParent(node)
{
    var parentNode = node;
    while ((parentNode != null) && (parentNode.tagName != 'TH'))
    {
		parentNode = parentNode.parentNode;
    }
    return parentNode;
}
function MoveToSubtable(node)
{
	var tbody = null;
	node = node.parentNode;
	if ((node != null) && (node.tagName == 'TR'))
	{
		node = node.nextSibling;

		if (node != null)
		{
			tbody = node;
		}
	}
	return tbody;
}
-->");
            html.WriteLine();

            html.RenderEndTag();
            html.WriteLine();

            html.Flush();
            writer.Flush();

            return builder.ToString();
        }

        /// <summary>
        /// Renders the html header for the report.
        /// </summary>
        /// <param name="navigator">XPath navigator to read the data from.</param>
        /// <returns>The generated html code for the header.</returns>
        protected virtual string InternalGetHtmlHeader(XPathNavigator navigator)
        {
            StringBuilder builder = new StringBuilder();
            TextWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter html = new HtmlTextWriter(writer);

            html.RenderBeginTag(HtmlTextWriterTag.Head);
            html.RenderBeginTag(HtmlTextWriterTag.Title);
            string productName = null;
            // MoveToFirstChild moves this navigator in place, which is why callers hand in a
            // clone; Product is then searched for from the first child of the starting node.
            if (navigator.MoveToFirstChild())           //Content
            {
                XPathNavigator productNavigator = RenderingHelper.GetNavigator(navigator, "Product");
                if (productNavigator != null)
                {
                    productName = productNavigator.GetAttribute("Name", "");
                }
            }
            // The title is only filled when a Product element was found; GetAttribute returns an
            // empty string for a missing Name, so such a report gets just the prefix and a space.
            if (productName != null)
            {
                string prefix = ReportRendererResources.NT_HeadingProductTitlePrefix;
                html.WriteLine(prefix);
                html.WriteLine(" ");
                // The name is HTML-encoded before it is written, so a name such as A<B shows as
                // text instead of breaking the title markup.
                html.WriteLine(System.Web.HttpUtility.HtmlEncode(productName));
            }
            html.RenderEndTag();
            html.RenderEndTag();
            html.WriteLine();

            html.Flush();
            writer.Flush();

            return builder.ToString();
        }

        /// <summary>
        /// Render the html footer for the report.
        /// </summary>
        /// <returns>The rendered html code for the footer.</returns>
        protected virtual string InternalGetHtmlFooter()
        {
            StringBuilder builder = new StringBuilder();
            TextWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter html = new HtmlTextWriter(writer);
            html.RenderBeginTag(HtmlTextWriterTag.Br);
            html.RenderEndTag();
            html.RenderBeginTag(HtmlTextWriterTag.Hr);
            html.RenderEndTag();
            html.RenderBeginTag(HtmlTextWriterTag.Table);
            html.RenderBeginTag(HtmlTextWriterTag.Tbody);
            html.RenderBeginTag(HtmlTextWriterTag.Tr);
            html.RenderBeginTag(HtmlTextWriterTag.Td);
            html.Write("&copy;");
            html.Write("&nbsp;");
            string vendorLink = ReportRendererResources.NT_VendorLink;
            // The href is queued for the next RenderBeginTag, which opens the anchor around the
            // vendor heading.
            html.AddAttribute(HtmlTextWriterAttribute.Href, vendorLink);
            html.RenderBeginTag(HtmlTextWriterTag.A);
            string vendor = ReportRendererResources.NT_HeadingVendor;
            html.WriteLine(vendor);
            html.RenderEndTag();
            html.Write("&nbsp;");
            // The year comes from the UTC clock when the footer is rendered, so the same data
            // rendered in a different year gets a different footer.
            html.WriteLine(DateTime.UtcNow.Year);
            html.RenderEndTag();
            html.RenderEndTag();
            html.RenderEndTag();
            html.RenderEndTag();
            html.Flush();
            writer.Flush();
            return builder.ToString();
        }

        protected virtual string InternalRenderCommonData(XPathNavigator navigator)
        {
            StringBuilder htmlCommonData = new StringBuilder();

            // A null navigator produces an empty string, and the public RenderCommonData has no
            // null check because this method already handles that case.
            if (navigator != null)
            {
                TextWriter writer = new StringWriter(htmlCommonData, CultureInfo.InvariantCulture);
                HtmlTextWriter html = new HtmlTextWriter(writer);

                string title = ReportRendererResources.HeadingCommonData;

                RenderingHelper.WriteSectionHeader(html, title);
                RenderingHelper.OpenOuterTable(html, true, title, "text");

                // Unlike the product, tool, comment and custom sections, this one does not step to
                // a child first; it tables the navigator at the position it was given.
                RenderingHelper.WriteTable(html, navigator);

                RenderingHelper.CloseOuterTable(html);

                html.Flush();
                writer.Flush();
            }
            return htmlCommonData.ToString();
        }

        protected virtual string InternalRenderProduct(XPathNavigator navigator)
        {
            // The navigator is moved to its first child and the Product element is searched for
            // from there; with no child or no Product element the navigator becomes null and the
            // method returns an empty string.
            if (navigator.MoveToFirstChild())           //Content
            {
                navigator = RenderingHelper.GetNavigator(navigator, "Product");
            }
            else
            {
                navigator = null;
            }
            StringBuilder htmlProduct = new StringBuilder();
            if (navigator != null)
            {
                TextWriter writer = new StringWriter(htmlProduct, CultureInfo.InvariantCulture);
                HtmlTextWriter html = new HtmlTextWriter(writer);

                string title = ReportRendererResources.HeadingProductData;

                RenderingHelper.WriteSectionHeader(html, title);
                RenderingHelper.OpenOuterTable(html, true, title, "text");

                RenderingHelper.WriteTable(html, navigator);

                RenderingHelper.CloseOuterTable(html);

                html.Flush();
                writer.Flush();
            }
            return htmlProduct.ToString();
        }

        protected virtual string InternalRenderTool(XPathNavigator navigator)
        {
            // Same lookup as the product section, searching for a Tool element instead; a missing
            // element yields an empty string.
            if (navigator.MoveToFirstChild())           //Content
            {
                navigator = RenderingHelper.GetNavigator(navigator, "Tool");
            }
            else
            {
                navigator = null;
            }
            StringBuilder htmlTool = new StringBuilder();
            if (navigator != null)
            {
                TextWriter writer = new StringWriter(htmlTool, CultureInfo.InvariantCulture);
                HtmlTextWriter html = new HtmlTextWriter(writer);

                string title = ReportRendererResources.HeadingToolData;

                RenderingHelper.WriteSectionHeader(html, title);
                RenderingHelper.OpenOuterTable(html, true, title, "text");

                RenderingHelper.WriteTable(html, navigator);

                RenderingHelper.CloseOuterTable(html);

                html.Flush();
                writer.Flush();
            }
            return htmlTool.ToString();
        }

        protected virtual string InternalRenderComment(XPathNavigator navigator)
        {
            if (navigator.MoveToFirstChild())           //Content
            {
                // Looks up the UserComment element below the first child; absence leaves the
                // comment section out of the report entirely.
                navigator = RenderingHelper.GetNavigator(navigator, m_UserComment);
            }
            else
            {
                navigator = null;
            }
            StringBuilder htmlComment = new StringBuilder();
            if (navigator != null)
            {
                TextWriter writer = new StringWriter(htmlComment, CultureInfo.InvariantCulture);
                HtmlTextWriter html = new HtmlTextWriter(writer);

                string title = ReportRendererResources.HeadingUserComment;

                RenderingHelper.WriteSectionHeader(html, title); //Usercomment
                RenderingHelper.OpenOuterTable(html, true, title, "text");

                // The whole comment field should be surrounded by the 2 row box that
                // also has the title.
                html.RenderBeginTag(HtmlTextWriterTag.Table);
                html.RenderBeginTag(HtmlTextWriterTag.Tr);
                html.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                html.RenderBeginTag(HtmlTextWriterTag.Td);
                // Value is the concatenated text of the element and all its descendants,
                // HTML-encoded so the comment's own angle brackets and ampersands show as text.
                html.WriteLine(System.Web.HttpUtility.HtmlEncode(navigator.Value));
                html.RenderEndTag(); // td
                html.RenderEndTag(); // tr
                html.RenderEndTag(); // table

                RenderingHelper.CloseOuterTable(html);

                html.Flush();
                writer.Flush();
            }
            return htmlComment.ToString();
        }

        protected virtual string InternalRenderPlugIns(string[] plugInUrls, string[] plugInNames)
        {
            StringBuilder htmlPlugIns = new StringBuilder();
            // Empty URL arrays give an empty string with no header. plugInNames is indexed in step
            // with plugInUrls, so it must have at least as many entries; RenderReport enforces
            // equal lengths before calling here.
            if (plugInUrls.Length != 0)
            {
                TextWriter writer = new StringWriter(htmlPlugIns, CultureInfo.InvariantCulture);
                HtmlTextWriter html = new HtmlTextWriter(writer);

                string title = ReportRendererResources.HeadingPlugInData;

                RenderingHelper.WriteSectionHeader(html, title);
                RenderingHelper.OpenOuterTable(html, true, title, "text");

                RenderingHelper.WriteTableBegin(html);
                // The flag flips after each row, so with three plug-ins the rows are written with
                // even set to true, false, true.
                bool even = true;
                for (int i = 0; i < plugInUrls.Length; i++)
                {
                    RenderingHelper.WriteLinkRow(html, plugInUrls[i], plugInNames[i], even);
                    even = !even;
                }
                RenderingHelper.WriteTableEnd(html);

                RenderingHelper.CloseOuterTable(html);

                html.Flush();
                writer.Flush();
            }
            return htmlPlugIns.ToString();
        }

        /// <summary>
        /// Renders the custom part of the batch for the report.
        /// </summary>
        /// <param name="navigator">XPath navigator to read the data from.</param>
        /// <returns>The rendered html code for the custom xml part of the batch.</returns>
        protected virtual string InternalRenderCustomXml(XPathNavigator navigator)
        {
            if (navigator.MoveToFirstChild())           //Content
            {
                navigator = RenderingHelper.GetNavigator(navigator, "Custom");
            }
            else
            {
                navigator = null;
            }
            StringBuilder htmlCustom = new StringBuilder();
            // Value is the text of all descendants, so a Custom element whose descendants carry no
            // text is skipped with no section header, even if it has child elements.
            if (navigator != null && navigator.Value != null && navigator.Value.Length > 0)
            {
                TextWriter writer = new StringWriter(htmlCustom, CultureInfo.InvariantCulture);
                HtmlTextWriter html = new HtmlTextWriter(writer);

                string title = ReportRendererResources.HeadingCustomData;

                // This header call passes the extra m_CustomData argument; the other sections use
                // the two-argument overload.
                RenderingHelper.WriteSectionHeader(html, title, m_CustomData);

                // Steps into the Custom element's children and visits each sibling through
                // MoveToNext; every child element gets its own outer table.
                if (navigator.MoveToFirstChild())
                {
                    do
                    {
                        // Angle brackets are pre-escaped so an element named Setting shows in the
                        // table header as <Setting> and in the closing row as </Setting>.
                        string beginTag = "&lt;" + navigator.Name + "&gt;";
                        string endTag = "&lt;/" + navigator.Name + "&gt;";

                        RenderingHelper.OpenOuterTable(html, true, beginTag, "xmltext");

                        RenderingHelper.WriteTableBegin(html);

                        html.RenderBeginTag(HtmlTextWriterTag.Tr);
                        html.RenderBeginTag(HtmlTextWriterTag.Td);
                        // Each helper gets a clone because it may move the navigator, and the loop
                        // must keep its place on the current child for MoveToNext; the recursive
                        // rendering starts at depth 0.
                        RenderingHelper.WriteCustomTable(html, navigator.Clone());
                        html.RenderEndTag();
                        html.RenderEndTag();

                        RenderingHelper.RenderCustomDataRecursive(html, navigator.Clone(), 0);

                        // The closing-tag row mirrors the opening tag shown in the table header,
                        // styled with the same xmltext class and left aligned.
                        html.RenderBeginTag(HtmlTextWriterTag.Tr);
                        html.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                        html.AddAttribute(HtmlTextWriterAttribute.Class, "xmltext");
                        html.RenderBeginTag(HtmlTextWriterTag.Th);
                        html.RenderBeginTag(HtmlTextWriterTag.B);
                        html.WriteLine(endTag);
                        html.RenderEndTag();
                        html.RenderEndTag();
                        html.RenderEndTag();

                        RenderingHelper.WriteTableEnd(html);

                        RenderingHelper.CloseOuterTable(html);
                    } while (navigator.MoveToNext());
                }

                html.Flush();
                writer.Flush();
            }
            return htmlCustom.ToString();
        }

        /// <summary>
        /// Renders the complete batch for the report.
        /// </summary>
        /// <param name="navigator">XPath navigator to read the data from.</param>
        /// <param name="url">Url of the report. If the url is null, the internal Html does
        /// not refer to external Html pages.</param>
        /// <param name="attachmentDirectory">Directory of the attachments referenced by
        /// the plugIn report stored in the Html file.</param>
        /// <param name="plugInUrls">Url directory array with Urls for the single reports of the plugins.</param>
        /// <param name="plugInNames">Name array for the single reports of the plugins.</param>
        /// <param name="plugInNavigators">XPath navigator array to read the plugin specific batch data.</param>
        /// <param name="plugInRenderers">Renderer array for plugins to produce the html reports.</param>
        /// <param name="plugInWriters">StreamWriter array for plugins to write their attachment references.</param>
        /// <returns>The rendered html code for the complete batch and performs all actions to write the reports
        /// and attachment references.</returns>
        protected virtual string InternalRenderReport(
          XPathNavigator navigator,
          String url,
          String attachmentDirectory,
          String[] plugInUrls,
          String[] plugInNames,
          XPathNavigator[] plugInNavigators,
          IPlugInRendering[] plugInRenderers,
          StreamWriter[] plugInWriters)
        {
            // number of PlugIns
            int plugInCount = plugInNames.Length;
            // render all plugins in their own html
            for (int i = 0; i < plugInCount; i++)
            {
                // The first plug-in has no previous URL and the last has no next URL. With three
                // plug-ins, index 1 gets urls[0] as previous and urls[2] as next, index 0 gets
                // null and urls[1], and index 2 gets urls[1] and null.
                String prePlugIn;
                if (i < 1)
                {
                    prePlugIn = null;
                }
                else
                {
                    prePlugIn = plugInUrls[i - 1];
                }
                String postPlugIn;
                // plugInUrls.Length is the plug-in count here because RenderReport has already
                // required every array to match it.
                if (i >= plugInUrls.Length - 1)
                {
                    postPlugIn = null;
                }
                else
                {
                    postPlugIn = plugInUrls[i + 1];
                }

                StreamWriter writer = plugInWriters[i];
                IPlugInRendering renderer = plugInRenderers[i];
                XPathNavigator batchNavigator = plugInNavigators[i];
                String plugInName = plugInNames[i];
                // The renderer receives a clone of its own navigator together with the report URL,
                // its name, its neighbours' URLs and the attachment directory; the four trailing
                // flags are all passed as true.
                String plugInData =
                    renderer.RenderPlugIn(
                      batchNavigator.Clone(),
                      url,
                      plugInName,
                      prePlugIn,
                      postPlugIn,
                      attachmentDirectory,
                      true,
                      true,
                      true,
                      true);

                // Each plug-in's page goes to its own writer before the main page is built;
                // nothing of it is added to the returned string.
                writer.Write(plugInData);
            }

            StringBuilder htmlReport = new StringBuilder();
            TextWriter writerReport = new StringWriter(htmlReport, CultureInfo.InvariantCulture);
            HtmlTextWriter html = new HtmlTextWriter(writerReport);

            html.RenderBeginTag(HtmlTextWriterTag.Html);
            // GetHtmlHeader throws on null and the header code moves the navigator, so a clone is
            // passed and later sections still start from the original position.
            html.WriteLine(GetHtmlHeader(navigator.Clone()));

            // HasStyle and HasScript both return true in this class, so the style and script
            // blocks are always emitted unless a subclass hides the properties.
            if (HasStyle)
            {
                html.WriteLine(GetCssStyles());
            }

            if (HasScript)
            {
                html.WriteLine(GetScripts());
            }

            html.RenderBeginTag(HtmlTextWriterTag.Body);

            // Center
            html.AddAttribute(HtmlTextWriterAttribute.Align, "center");

            // title
            html.RenderBeginTag(HtmlTextWriterTag.H1);
            // The center alignment queued above is consumed by the H1 tag, so this name attribute
            // goes onto the anchor, which wraps the headline under the name DocBegin.
            html.AddAttribute(HtmlTextWriterAttribute.Name, "DocBegin");
            html.RenderBeginTag(HtmlTextWriterTag.A);
            string headline = ReportRendererResources.NT_HeadingHeadline;
            html.WriteLine(headline);
            html.RenderEndTag(); // a
            html.RenderEndTag(); // h1

            // render batch data
            html.WriteLine(RenderProduct(navigator.Clone()));
            // The sections follow in a fixed order: product, common data, tool, comment, plug-in
            // links, custom data. Each gets a fresh clone, and a section with no data returns an
            // empty string, which leaves only a blank line.
            html.WriteLine(RenderCommonData(navigator.Clone()));
            html.WriteLine(RenderTool(navigator.Clone()));
            html.WriteLine(RenderComment(navigator.Clone()));
            html.WriteLine(RenderPlugIns(plugInUrls, plugInNames));
            html.WriteLine(RenderCustomXml(navigator.Clone()));

            // The footer follows the last section, just before the body and html tags are closed.
            html.WriteLine(GetHtmlFooter());

            html.RenderEndTag(); // body
            html.RenderEndTag(); // html

            html.Flush();
            writerReport.Flush();

            return htmlReport.ToString();
        }

        /// <summary>
        /// Builds the same head, headline and batch sections as InternalRenderReport, but it writes
        /// no separate plug-in pages and no plug-in link list; instead each plug-in's sections are
        /// appended to this page after the custom data.
        /// </summary>
        protected virtual string InternalRenderReportInOne(XPathNavigator navigator,
              String destinationDirectory,
              String attachmentDirectory,
              String[] plugInNames,
              XPathNavigator[] plugInNavigators,
              IPlugInRendering[] plugInRenderers)
        {
            StringBuilder htmlReport = new StringBuilder();
            TextWriter writerReport = new StringWriter(htmlReport, CultureInfo.InvariantCulture);
            HtmlTextWriter html = new HtmlTextWriter(writerReport);

            html.RenderBeginTag(HtmlTextWriterTag.Html);
            html.WriteLine(GetHtmlHeader(navigator.Clone()));

            if (HasStyle)
            {
                html.WriteLine(GetCssStyles());
            }

            if (HasScript)
            {
                html.WriteLine(GetScripts());
            }

            html.RenderBeginTag(HtmlTextWriterTag.Body);

            // Center
            html.AddAttribute(HtmlTextWriterAttribute.Align, "center");

            // title
            html.RenderBeginTag(HtmlTextWriterTag.H1);
            html.AddAttribute(HtmlTextWriterAttribute.Name, "DocBegin");
            html.RenderBeginTag(HtmlTextWriterTag.A);
            string headline = ReportRendererResources.NT_HeadingHeadline;
            html.WriteLine(headline);
            html.RenderEndTag(); // a
            html.RenderEndTag(); // h1

            // render batch data
            html.WriteLine(RenderProduct(navigator.Clone()));
            html.WriteLine(RenderCommonData(navigator.Clone()));
            html.WriteLine(RenderTool(navigator.Clone()));
            html.WriteLine(RenderComment(navigator.Clone()));
            // Here the custom data comes before the plug-in output, whereas the linked report puts
            // the plug-in links before it.
            html.WriteLine(RenderCustomXml(navigator.Clone()));

            // render pluginSpecific data
            int plugInCount = plugInNames.Length;
            // For each plug-in, five section renderings are written in this order: plug-in data,
            // data, attachments, warnings, error. Each gets its own clone, and attachments are
            // rendered with the attachment directory and the flag false.
            for (int i = 0; i < plugInCount; i++)
            {
                IPlugInRendering renderer = plugInRenderers[i];
                XPathNavigator plugInDataNavigator = plugInNavigators[i];

                html.WriteLine(renderer.RenderPlugInData(plugInDataNavigator.Clone()));
                html.WriteLine(renderer.RenderData(plugInDataNavigator.Clone()));
                html.WriteLine(renderer.RenderAttachments(plugInDataNavigator.Clone(), attachmentDirectory, false));
                html.WriteLine(renderer.RenderWarnings(plugInDataNavigator.Clone()));
                html.WriteLine(renderer.RenderError(plugInDataNavigator.Clone()));
            }

            html.WriteLine(GetHtmlFooter());

            html.RenderEndTag(); // body
            html.RenderEndTag(); // html

            html.Flush();
            writerReport.Flush();

            return htmlReport.ToString();
        }
        
        #region Interface Implementation

        /// <summary>
        /// A constant true, so both report methods always include the style block.
        /// </summary>
        public bool HasStyle
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// A constant true, so both report methods always include the collapse script.
        /// </summary>
        public bool HasScript
        {
            get
            {
                return true;
            }
        }

        public string GetCssStyles()
        {
            return InternalGetCssStyles();
        }

        public string GetScripts()
        {
            return InternalGetScripts();
        }

        /// <summary>
        /// Renders the html header for the report.
        /// </summary>
        /// <param name="navigator">XPath navigator to read the data from.</param>
        /// <returns>The generated html code for the header.</returns>
        public string GetHtmlHeader(XPathNavigator navigator)
        {
            // A null navigator is rejected before the internal method calls MoveToFirstChild on
            // it.
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return InternalGetHtmlHeader(navigator);
        }

        public string GetHtmlFooter()
        {
            return InternalGetHtmlFooter();
        }

        /// <summary>
        /// There is no null check here; the internal method returns an empty string for a null
        /// navigator.
        /// </summary>
        public string RenderCommonData(XPathNavigator navigator)
        {
            return InternalRenderCommonData(navigator);
        }

        public string RenderProduct(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return InternalRenderProduct(navigator);
        }

        public string RenderTool(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return InternalRenderTool(navigator);
        }

        public string RenderCustomXml(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return InternalRenderCustomXml(navigator);
        }

        public string RenderComment(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return InternalRenderComment(navigator);
        }

        public string RenderPlugIns(String[] plugInUrls, String[] plugInNames)
        {
            // Only plugInUrls is checked for null; the internal loop also reads plugInNames at
            // each URL index.
            if (plugInUrls == null)
            {
                throw new ArgumentNullException("plugInUrls", "Object must not be null.");
            }
            return InternalRenderPlugIns(plugInUrls, plugInNames);
        }

        public string RenderReport(
          XPathNavigator navigator,
          String url,
          String attachmentDirectory,
          String[] plugInUrls,
          String[] plugInNames,
          XPathNavigator[] plugInNavigators,
          IPlugInRendering[] plugInRenderers,
          StreamWriter[] plugInWriters)
        {
            // Every argument must be non-null and every array must have the same length as
            // plugInUrls, because the plug-in loop and the link list read all arrays with one
            // shared index.
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            if (url == null)
            {
                throw new ArgumentNullException("url", "Object must not be null.");
            }
            if (attachmentDirectory == null)
            {
                throw new ArgumentNullException("attachmentDirectory", "Object must not be null.");
            }
            if (plugInUrls == null)
            {
                throw new ArgumentNullException("plugInUrls", "Object must not be null.");
            }
            if (plugInNames == null)
            {
                throw new ArgumentNullException("plugInNames", "Object must not be null.");
            }
            // For example, two URLs with three names fail here, before any plug-in page is
            // written.
            if (plugInUrls.Length != plugInNames.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInNames array", "plugInUrls");
            }
            if (plugInNavigators == null)
            {
                throw new ArgumentNullException("plugInNavigators", "Object must not be null.");
            }
            if (plugInUrls.Length != plugInNavigators.Length)
            {
                throw new ArgumentException("Length of arrays must be equal to length of plugInNavigators array", "plugInUrls");
            }
            if (plugInRenderers == null)
            {
                throw new ArgumentNullException("plugInRenderers", "Object must not be null.");
            }
            if (plugInUrls.Length != plugInRenderers.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInRenderers array", "plugInUrls");
            }
            if (plugInWriters == null)
            {
                throw new ArgumentNullException("plugInWriters", "Object must not be null.");
            }
            if (plugInUrls.Length != plugInWriters.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInWriters array", "plugInUrls");
            }
            return InternalRenderReport(
              navigator,
              url,
              attachmentDirectory,
              plugInUrls,
              plugInNames,
              plugInNavigators,
              plugInRenderers,
              plugInWriters);
        }

        public string RenderReportInOne(XPathNavigator navigator, String destinationDirectory, String attachmentDirectory,
          String[] plugInNames,
          XPathNavigator[] plugInNavigators,
          IPlugInRendering[] plugInRenderers)
        {
            // The navigator and both directories must be non-null, and every plug-in array must
            // have the same length as plugInNames, because the inline loop reads them all with one
            // index.
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            if (attachmentDirectory == null)
            {
                throw new ArgumentNullException("attachmentDirectory", "Object must not be null.");
            }
            if (destinationDirectory == null)
            {
                throw new ArgumentNullException("destinationDirectory", "Object must not be null.");
            }
            if (plugInNames == null)
            {
                throw new ArgumentNullException("plugInNames", "Object must not be null.");
            }
            if (plugInNames.Length != plugInNames.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInNames array", "plugInNames");
            }
            if (plugInNavigators == null)
            {
                throw new ArgumentNullException("plugInNavigators", "Object must not be null.");
            }
            if (plugInNames.Length != plugInNavigators.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInNavigators array", "plugInNames");
            }
            if (plugInRenderers == null)
            {
                throw new ArgumentNullException("plugInRenderers", "Object must not be null.");
            }
            if (plugInNames.Length != plugInRenderers.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInRenderers array", "plugInNames");
            }

            // Unlike RenderReport, this takes no report URL, plug-in URLs or writers, because
            // every plug-in section ends up in the returned page.
            return InternalRenderReportInOne(navigator, destinationDirectory, attachmentDirectory, plugInNames,
                plugInNavigators, plugInRenderers);
        }
        #endregion Interface Implementation
    }
}
