/*
 * Turns one plug-in's XML node into HTML strings, either a whole page built by
 * InternalRenderPlugIn or separate sections that a caller can join. Each Internal method writes
 * into its own StringBuilder through a fresh HtmlTextWriter, so sections are independent strings
 * and the page simply concatenates them in a fixed order. The public IPlugInRendering members
 * forward to protected virtual Internal methods, which can be overridden section by section;
 * except RenderLinks, those taking a navigator throw ArgumentNullException on null. Section
 * methods move the navigator they receive, so callers hand each one a Clone of the plug-in node.
 * Section anchors come from the private constants, which the link bar reuses as fragment targets.
 */
namespace Siemens.Automation.Diagnostics {
    using System;
    using System.Xml.XPath;
    using System.IO;
    using System.Text;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;

    using Siemens.Automation.Diagnostics.Properties;

    /// <summary>
    /// Holds no instance state besides constants, so one instance can render any number of plug-ins
    /// one after another.
    /// </summary>
    public class PlugInRenderer : IPlugInRendering {

        /// <summary>
        /// Anchor name of the plug-in data section. Each of these six constants is passed to
        /// WriteSectionHeader for its section, and five of them are also used by
        /// InternalRenderLinks as '#name' hrefs, so the same value serves as both the anchor and
        /// its link target.
        /// </summary>
        private const string m_PlugInData = "PlugInData";
        private const string m_PlugInCollectedData = "PlugInCollectedData";
        private const string m_PlugInWarnings = "PlugInWarnings";
        private const string m_PlugInCustomData = "PlugInCustomData";
        private const string m_PlugInError = "PlugInError";
        private const string m_PlugInAttachments = "PlugInAttachments";

        public PlugInRenderer() {
        }

        /// <summary>
        /// Returns a complete style element: the CSS text is wrapped in opening and closing style
        /// tags here, so callers write the result as it is. The text and xmltext classes match the
        /// heading class names passed to OpenOuterTable elsewhere in this class, and tr.even and
        /// tr.odd define two row background shades.
        /// </summary>
        protected virtual string InternalGetCssStyles() {
            StringBuilder builder = new StringBuilder();
            TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Style);

            htmlWriter.Write(
                @"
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

            // Closes the style element; the WriteLine makes the next fragment start on its own
            // line.
            htmlWriter.RenderEndTag();
            htmlWriter.WriteLine();

            // Both writers are flushed before the builder is read, so nothing still held in the
            // writer chain is missing from the returned string; every section method below ends
            // the same way.
            htmlWriter.Flush();
            textWriter.Flush();

            return builder.ToString();
        }

        /// <summary>
        /// Returns a complete script element of type text/javascript. When Collapse runs on a
        /// click, ThParent climbs from the clicked element to the nearest TH; only if that TH has
        /// clickable='1' does GetDisplayMode flip its text, and MoveToSubtable finds the next
        /// sibling of the TH's row to hide or show.
        /// </summary>
        protected virtual string InternalGetScripts() {
            StringBuilder builder = new StringBuilder();
            TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Script);
            htmlWriter.WriteLine();

            // Written raw, not encoded, so the script reaches the page unchanged. Example: a
            // heading showing '-' is clicked, GetDisplayMode sets it to '+' and returns Hide, so
            // the following row gets display 'none'; a second click sets '-', returns Show and
            // clears display again.
            htmlWriter.Write(
@"<!--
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
            htmlWriter.WriteLine();

            htmlWriter.RenderEndTag();
            htmlWriter.WriteLine();

            htmlWriter.Flush();
            textWriter.Flush();

            return builder.ToString();
        }

        /// <summary>
        /// Builds a head element holding only a title. The title is the HTML-encoded ClassName
        /// attribute of the node the navigator points to; XPathNavigator.GetAttribute returns an
        /// empty string when the attribute is missing, which gives an empty title rather than an
        /// error.
        /// </summary>
        protected virtual string InternalGetHtmlHeader(XPathNavigator navigator) {
            StringBuilder builder = new StringBuilder();
            TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Head);
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Title);

            string plugInName = navigator.GetAttribute("ClassName", string.Empty);

            if (plugInName != null) {
                htmlWriter.WriteEncodedText(plugInName);
            }

            // Closes the title first and then the head, matching the opening order in reverse.
            htmlWriter.RenderEndTag();
            htmlWriter.RenderEndTag();

            htmlWriter.WriteLine();

            htmlWriter.Flush();
            textWriter.Flush();

            return builder.ToString();
        }

        protected virtual string InternalGetHtmlFooter() {
            StringBuilder builder = new StringBuilder();
            TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Br);
            htmlWriter.RenderEndTag();

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Hr);
            htmlWriter.RenderEndTag();

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Table);
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tbody);

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);


            // The entities are written raw so the browser shows them as symbols rather than
            // literal ampersand text.
            htmlWriter.Write(@"&copy;");
            htmlWriter.Write(@"&nbsp;");
            string href = PlugInRendererResources.NT_VendorLink;
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Href, href);
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.A);
            string vendorName = PlugInRendererResources.NT_HeadingVendor;
            htmlWriter.Write(vendorName);
            htmlWriter.RenderEndTag();
            htmlWriter.Write(@"&nbsp;");
            // The year comes from the clock at render time, not from the report data.
            htmlWriter.Write(DateTime.UtcNow.Year);


            // These four closes unwind Td, Tr, Tbody and Table, the reverse of the opening order;
            // dropping one would leave the table open for whatever is written after the footer.
            htmlWriter.RenderEndTag();
            htmlWriter.RenderEndTag();
            htmlWriter.RenderEndTag();
            htmlWriter.RenderEndTag();

            htmlWriter.Flush();
            textWriter.Flush();

            return builder.ToString();
        }

        /// <summary>
        /// Renders the plug-in node itself, without moving to a child, as one outer table under the
        /// plug-in data heading. A null navigator gives an empty string, though the public
        /// RenderPlugInData wrapper throws before that can happen.
        /// </summary>
        protected virtual string InternalRenderPlugInData(XPathNavigator navigator) {

            StringBuilder builder = new StringBuilder();

            if (navigator != null) {

                TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);

                HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

                string sectionHeading = PlugInRendererResources.HeadingPlugInData;

                RenderingHelper.WriteSectionHeader(
                       htmlWriter, sectionHeading, m_PlugInData);

                // The outer table uses the section heading as its title and the 'text' heading
                // class; WriteTable fills it from the navigator, and CloseOuterTable must follow
                // to balance it.
                RenderingHelper.OpenOuterTable(htmlWriter, true, sectionHeading, "text");

                RenderingHelper.WriteTable(htmlWriter, navigator);

                RenderingHelper.CloseOuterTable(htmlWriter);

                htmlWriter.Flush();
                textWriter.Flush();

            }

            return builder.ToString();
        }

        /// <summary>
        /// Moves to the first child of the plug-in node and asks RenderingHelper.GetNavigator for
        /// the 'Data' node from there. A node without children, or a null result, produces an empty
        /// string. The argument is moved in place, which is why callers pass a clone.
        /// </summary>
        protected virtual string InternalRenderData(XPathNavigator navigator) {

            if (navigator.MoveToFirstChild()) {
                navigator = RenderingHelper.GetNavigator(navigator, "Data");
            }
            else {
                navigator = null;
            }

            StringBuilder builder = new StringBuilder();

            if (navigator != null) {

                TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);

                HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

                string sectionHeading = PlugInRendererResources.HeadingPlugInCollectedData;

                RenderingHelper.WriteSectionHeader(
                       htmlWriter, sectionHeading, m_PlugInCollectedData);

                // Each child of the Data node becomes its own titled outer table, headed by its
                // Name attribute (empty when missing). The section header is written even when
                // Data has no children, leaving the anchor with nothing under it.
                if (navigator.MoveToFirstChild()) {

                    do {

                        string sectionName = navigator.GetAttribute("Name", string.Empty);
                        RenderingHelper.OpenOuterTable(htmlWriter, true, sectionName, "text");

                        RenderingHelper.WriteTableBegin(htmlWriter);
                        // Clones go to the helpers so they can move freely; the loop's own
                        // navigator must stay on the current child for MoveToNext to reach the
                        // next sibling. WritePropertyTable runs first, then WriteTableRecursive
                        // starting at depth 0 with class 'text'.
                        RenderingHelper.WritePropertyTable(htmlWriter, navigator.Clone(), sectionName);
                        RenderingHelper.WriteTableRecursive(htmlWriter, navigator.Clone(), sectionName, 0, "text");
                        RenderingHelper.WriteTableEnd(htmlWriter);

                        RenderingHelper.CloseOuterTable(htmlWriter);

                    } while (navigator.MoveToNext());

                }

                htmlWriter.WriteLine();

                htmlWriter.Flush();
                textWriter.Flush();

            }

            return builder.ToString();

        }

        /// <summary>
        /// Same shape as InternalRenderData, but for the 'Warning' node. Example: a Warning node
        /// with children named A and B gives the warnings heading, then outer tables titled A and B
        /// in document order.
        /// </summary>
        protected virtual string InternalRenderWarnings(XPathNavigator navigator) {

            if (navigator.MoveToFirstChild()) {
                navigator = RenderingHelper.GetNavigator(navigator, "Warning");
            }
            else {
                navigator = null;
            }

            StringBuilder builder = new StringBuilder();

            if (navigator != null) {

                TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);

                HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

                string sectionHeading = PlugInRendererResources.HeadingPlugInWarnings;

                RenderingHelper.WriteSectionHeader(
                       htmlWriter, sectionHeading, m_PlugInWarnings);

                if (navigator.MoveToFirstChild()) {

                    do {

                        string sectionName = navigator.GetAttribute("Name", string.Empty);
                        RenderingHelper.OpenOuterTable(htmlWriter, true, sectionName, "text");

                        RenderingHelper.WriteTableBegin(htmlWriter);
                        // Cloned for the same reason as in InternalRenderData: the helpers' moves
                        // must not shift the sibling loop.
                        RenderingHelper.WritePropertyTable(htmlWriter, navigator.Clone(), sectionName);
                        RenderingHelper.WriteTableRecursive(htmlWriter, navigator.Clone(), sectionName, 0, "text");
                        RenderingHelper.WriteTableEnd(htmlWriter);

                        RenderingHelper.CloseOuterTable(htmlWriter);

                    } while (navigator.MoveToNext());

                }

                htmlWriter.WriteLine();

                htmlWriter.Flush();
                textWriter.Flush();

            }


            return builder.ToString();
        }

        /// <summary>
        /// Renders the 'Custom' node as a readable XML tree. The whole section, header included, is
        /// skipped when the node's string value, the joined text of all its descendants, is empty.
        /// A Custom node holding only attributes or empty elements therefore produces nothing.
        /// </summary>
        protected virtual string InternalRenderCustomXml(XPathNavigator navigator) {

            if (navigator.MoveToFirstChild()) {
                navigator = RenderingHelper.GetNavigator(navigator, "Custom");
            }
            else {
                navigator = null;
            }

            StringBuilder builder = new StringBuilder();

            if (navigator != null && navigator.Value != null && navigator.Value.Length > 0) {
                TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);

                HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

                // Render section header
                string sectionHeading = PlugInRendererResources.HeadingPlugInCustomData;
                RenderingHelper.WriteSectionHeader(
                                htmlWriter, sectionHeading, m_PlugInCustomData);



                if (navigator.MoveToFirstChild()) {

                    do {
                        // Element names are HTML-encoded and wrapped in escaped angle brackets so
                        // the browser shows them as text. Example: a child named Settings gives
                        // the heading &lt;Settings&gt;, shown as <Settings>, and a closing row
                        // shown as </Settings>.
                        string startTag = string.Format(
                                                CultureInfo.InvariantCulture,
                                                "&lt;{0}&gt;",
                                                new object[] { HttpUtility.HtmlEncode(navigator.Name) });

                        string endTag = string.Format(
                                                CultureInfo.InvariantCulture,
                                                "&lt;/{0}&gt;",
                                                new object[] { HttpUtility.HtmlEncode(navigator.Name) });


                        // The opening tag becomes the outer table's heading with class 'xmltext'.
                        // Inside, the first row holds WriteCustomTable's output for this element,
                        // RenderCustomDataRecursive then adds rows for its content starting at
                        // depth 0, and a final row shows the closing tag.
                        RenderingHelper.OpenOuterTable(htmlWriter, true, startTag, "xmltext");
                        RenderingHelper.WriteTableBegin(htmlWriter);
                        htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
                        htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                        RenderingHelper.WriteCustomTable(htmlWriter, navigator.Clone());
                        htmlWriter.RenderEndTag();
                        htmlWriter.RenderEndTag();
                        RenderingHelper.RenderCustomDataRecursive(htmlWriter, navigator.Clone(), 0);

                        // The closing-tag row uses the same xmltext class as the heading, so the
                        // opening and closing tags look alike around the nested rows.
                        htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
                        htmlWriter.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                        htmlWriter.AddAttribute(HtmlTextWriterAttribute.Class, "xmltext");
                        htmlWriter.RenderBeginTag(HtmlTextWriterTag.Th);
                        htmlWriter.RenderBeginTag(HtmlTextWriterTag.B);
                        htmlWriter.Write(endTag);
                        htmlWriter.RenderEndTag();
                        htmlWriter.RenderEndTag();
                        htmlWriter.RenderEndTag();

                        RenderingHelper.WriteTableEnd(htmlWriter);
                        RenderingHelper.CloseOuterTable(htmlWriter);

                    } while (navigator.MoveToNext());
                }

                htmlWriter.Flush();
                textWriter.Flush();
            }

            return builder.ToString();
        }

        /// <summary>
        /// Renders the 'Error' node as one table with a row per child: the fixed label 'Message' in
        /// a cell 15% wide, and the child's encoded value. The header is written whenever the Error
        /// node is found, but the table only when it has at least one child.
        /// </summary>
        protected virtual string InternalRenderError(XPathNavigator navigator) {

            if (navigator.MoveToFirstChild()) {
                navigator = RenderingHelper.GetNavigator(navigator, "Error");
            }
            else {
                navigator = null;
            }

            StringBuilder builder = new StringBuilder();

            if (navigator != null) {
                TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);

                HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);


                // Render section header
                string sectionHeading = PlugInRendererResources.HeadingPlugInError;
                RenderingHelper.WriteSectionHeader(
                                htmlWriter, sectionHeading, m_PlugInError);


                // The table is opened before the loop and closed after it, so all messages share
                // one table. The data and warning sections instead open one table per child.
                if (navigator.MoveToFirstChild()) {
                    RenderingHelper.OpenOuterTable(htmlWriter, true, "Error", "text");
                    RenderingHelper.WriteTableBegin(htmlWriter);

                    do {
                        // An XPath string value joins all descendant text. Example: two children
                        // with text x and y give rows Message|x and Message|y.
                        string nodeValue = navigator.Value;

                        htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
                        htmlWriter.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                        htmlWriter.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
                        htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                        htmlWriter.Write("Message");
                        htmlWriter.RenderEndTag();
                        htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);

                        if (nodeValue != null) {
                            htmlWriter.WriteEncodedText(nodeValue);
                        }
                        htmlWriter.RenderEndTag();
                        htmlWriter.RenderEndTag();

                    } while (navigator.MoveToNext());

                    RenderingHelper.WriteTableEnd(htmlWriter);
                    RenderingHelper.CloseOuterTable(htmlWriter);

                }

                htmlWriter.Flush();
                textWriter.Flush();
            }

            return builder.ToString();
        }

        /// <summary>
        /// Renders the 'Attachments' node as one inner table per child, all inside a single outer
        /// table. Nothing is written, not even the header, unless that node exists and has at least
        /// one child. linkNewWindow is passed through to WriteLinkRow.
        /// </summary>
        protected virtual string InternalRenderAttachments(
                                        XPathNavigator navigator,
                                        string attachmentBaseDirUrl,
                                        bool linkNewWindow) {

            if (navigator.MoveToFirstChild()) {
                navigator = RenderingHelper.GetNavigator(navigator, "Attachments");
            }
            else {
                navigator = null;
            }

            StringBuilder builder = new StringBuilder();

            if (navigator != null && navigator.MoveToFirstChild()) {
                TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);

                HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);


                //
                // Render section header
                //
                string sectionHeading = PlugInRendererResources.HeadingPlugInAttachments;
                RenderingHelper.WriteSectionHeader(
                                htmlWriter, sectionHeading, m_PlugInAttachments);

                RenderingHelper.OpenOuterTable(htmlWriter, true, sectionHeading, "text");
                RenderingHelper.WriteTableBegin(htmlWriter);

                do {
                    // The row colour flag restarts at true for every attachment and flips after
                    // rows, so each attachment alternates the same way. Example with a child
                    // element: FileName true, Error false, FilePath true, Purpose false, Excluded
                    // true; without one: FileName true, FilePath false, Purpose true, Excluded
                    // false.
                    bool attributeColor = true;

                    htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
                    htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);

                    RenderingHelper.OpenOuterTable(htmlWriter, false, "Attachment", "text");
                    RenderingHelper.WriteTableBegin(htmlWriter);

                    // Only the value 'true', ignoring case, excludes an attachment, so 'True' or
                    // 'TRUE' exclude it. A missing attribute (empty string) or any other value
                    // leaves the attachment linked.
                    string excludedString = navigator.GetAttribute("Excluded", string.Empty);
                    bool excluded = string.Equals(excludedString, "true", StringComparison.InvariantCultureIgnoreCase);

                    // Non-excluded attachments get a link row; excluded ones get only a plain
                    // FileName row read from the attribute.
                    if (!excluded) {

                        //
                        // Render name of the file to the source directory
                        // for the linked file
                        //

                        string tableRowLabel = "FileName";
                        string originalName = navigator.GetAttribute("OriginalName", string.Empty);
                        string name = navigator.GetAttribute("FileName", string.Empty);
                        // The link target is attachmentBaseDirUrl joined with FileName, while
                        // OriginalName is the visible text. Path.Combine returns FileName alone
                        // when it is rooted, and throws ArgumentNullException if either part is
                        // null.
                        string tableRowData = Path.Combine(attachmentBaseDirUrl, name);

                        RenderingHelper.WriteLinkRow(
                                htmlWriter,
                                tableRowLabel,
                                tableRowData,
                                originalName,
                                attributeColor,
                                linkNewWindow);
                    }
                    else {

                        //
                        // Render file name only in source directory
                        //

                        RenderingHelper.WriteAttribute(htmlWriter, navigator, "FileName", "FileName", attributeColor);

                    }

                    attributeColor = !attributeColor;

                    // If the attachment element has a child, the first child's Type attribute is
                    // shown as an Error row. MoveToParent must follow, because the rows below read
                    // the attachment element's attributes and the loop's MoveToNext has to step
                    // among attachments, not among the child's siblings.
                    if (navigator.MoveToFirstChild()) {
                        RenderingHelper.WriteAttribute(htmlWriter, navigator, "Type", "Error", attributeColor);
                        attributeColor = !attributeColor;

                        navigator.MoveToParent();
                    }

                    RenderingHelper.WriteAttribute(htmlWriter, navigator, "OriginalPath", "FilePath", attributeColor);
                    attributeColor = !attributeColor;

                    RenderingHelper.WriteAttribute(htmlWriter, navigator, "Purpose", "Purpose", attributeColor);
                    attributeColor = !attributeColor;

                    RenderingHelper.WriteAttribute(htmlWriter, navigator, "Excluded", "Excluded", attributeColor);

                    RenderingHelper.WriteTableEnd(htmlWriter);
                    RenderingHelper.CloseOuterTable(htmlWriter);

                    // Closes the Td and Tr that hold this attachment's inner table.
                    htmlWriter.RenderEndTag();
                    htmlWriter.RenderEndTag();
                } while (navigator.MoveToNext());

                // Closes the single outer table opened before the loop.
                RenderingHelper.WriteTableEnd(htmlWriter);
                RenderingHelper.CloseOuterTable(htmlWriter);

                htmlWriter.WriteLine();

                htmlWriter.Flush();
                textWriter.Flush();

            }

            return builder.ToString();
        }

        /// <summary>
        /// Builds the navigation bar: a centered full-width rule, a Report link to mainUrl,
        /// Previous and Next items, and, when renderInternalLinks is true, a second line of jump
        /// links to the sections this plug-in has. The navigator is read only in that last case.
        /// </summary>
        protected virtual string InternalRenderLinks(
                                            XPathNavigator navigator,
                                            string mainUrl,
                                            string previousUrl,
                                            string nextUrl,
                                            bool renderInternalLinks) {

            StringBuilder builder = new StringBuilder();
            TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Align, "center");
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Hr);
            htmlWriter.RenderEndTag();

            //
            // The main link is static as it is outside the frameset window
            //
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Href, mainUrl);
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.A);
            htmlWriter.Write("Report");
            htmlWriter.RenderEndTag();
            // Four non-breaking spaces separate the items; they are written raw so the entities
            // survive.
            htmlWriter.Write("&nbsp;&nbsp;&nbsp;&nbsp;");


            //
            // The previous plugin url is changing dynamically due to
            // different frame substructure, elements can be missing
            //
            if (previousUrl != null && previousUrl.Length > 0) {
                htmlWriter.AddAttribute(HtmlTextWriterAttribute.Href, previousUrl);
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.A);
                htmlWriter.Write("Previous PlugIn");
                htmlWriter.RenderEndTag();
            }
            else {
                // With a null or empty URL the label is still printed as plain text, so the bar
                // keeps the same three items whether or not neighbouring plug-ins exist.
                htmlWriter.Write("Previous PlugIn");
            }
            htmlWriter.Write("&nbsp;&nbsp;&nbsp;&nbsp;");

            //
            // The next plugin url is changing dynamically due to
            // different frame substructure, elements can be missing
            //
            if (nextUrl != null && nextUrl.Length > 0) {
                htmlWriter.AddAttribute(HtmlTextWriterAttribute.Href, nextUrl);
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.A);
                htmlWriter.Write("Next PlugIn");
                htmlWriter.RenderEndTag();
            }
            else {
                htmlWriter.Write("Next PlugIn");
            }


            if (renderInternalLinks) {
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Br);
                htmlWriter.RenderEndTag();

                // Each section name is checked against the plug-in node's children by its own
                // clone. The links appear in the order of the calls below, whatever the order in
                // the document, and only for names that are found.
                if (navigator.MoveToFirstChild()) {
                    RenderInternalLink(htmlWriter, navigator, "Data", m_PlugInCollectedData, PlugInRendererResources.HeadingPlugInCollectedData);
                    RenderInternalLink(htmlWriter, navigator, "Attachment", m_PlugInAttachments, PlugInRendererResources.HeadingPlugInAttachments);
                    RenderInternalLink(htmlWriter, navigator, "Warning", m_PlugInWarnings, PlugInRendererResources.HeadingPlugInWarnings);
                    RenderInternalLink(htmlWriter, navigator, "Error", m_PlugInError, PlugInRendererResources.HeadingPlugInError);
                    RenderInternalLink(htmlWriter, navigator, "Custom", m_PlugInCustomData, PlugInRendererResources.HeadingPlugInCustomData);
                }
            }

            htmlWriter.WriteEndTag(HtmlTextWriterTag.Hr.ToString());

            htmlWriter.Flush();
            textWriter.Flush();

            return builder.ToString();
        }

        /// <summary>
        /// Builds a complete page for one plug-in: head, styles and scripts, then a body with a
        /// centered H1 anchored as DocBegin. The sections follow in the order plug-in data,
        /// collected data, warnings, error, attachments and custom data, between optional link
        /// bars, and the footer ends the page. Each section gets its own Clone because each section
        /// method moves the navigator it receives.
        /// </summary>
        protected virtual string InternalRenderPlugIn(XPathNavigator navigator,
                                                      string displayName,
                                                      string mainUrl,
                                                      string previousUrl,
                                                      string nextUrl,
                                                      string attachmentBaseDirUrl,
                                                      bool createUpperLinkSection,
                                                      bool createLowerLinkSection,
                                                      bool renderInternalLinks,
                                                      bool linkNewWindow) {

            StringBuilder builder = new StringBuilder();

            TextWriter textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);

            HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Html);

            htmlWriter.Write(GetHtmlHeader(navigator.Clone()));

            // HasStyle and HasScript both return true in this class, so the style and script
            // elements are always written here.
            if (HasStyle) {
                htmlWriter.Write(GetCssStyles());
            }

            if (HasScript) {
                htmlWriter.Write(GetScripts());
            }

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Body);

            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Align, "center");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.H1);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Name, "DocBegin");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.A);
            string title = PlugInRendererResources.NT_HeadingHeadline;
            htmlWriter.Write(title);
            htmlWriter.RenderEndTag();
            htmlWriter.RenderEndTag();


            if (createUpperLinkSection) {
                // The upper and lower bars come from the same call, so with both flags set the
                // page shows identical bars at the top and the bottom.
                htmlWriter.Write(RenderLinks(navigator.Clone(), mainUrl, previousUrl, nextUrl, renderInternalLinks));
            }

            htmlWriter.Write(RenderPlugInData(navigator.Clone()));

            htmlWriter.Write(RenderData(navigator.Clone()));

            htmlWriter.Write(RenderWarnings(navigator.Clone()));

            htmlWriter.Write(RenderError(navigator.Clone()));

            htmlWriter.Write(RenderAttachments(navigator.Clone(), attachmentBaseDirUrl, linkNewWindow));

            htmlWriter.Write(RenderCustomXml(navigator.Clone()));

            if (createLowerLinkSection) {
                htmlWriter.Write(RenderLinks(navigator.Clone(), mainUrl, previousUrl, nextUrl, renderInternalLinks));
            }

            htmlWriter.Write(GetHtmlFooter());

            htmlWriter.RenderEndTag();  // body

            htmlWriter.RenderEndTag();  // html

            htmlWriter.Flush();
            textWriter.Flush();

            return builder.ToString();
        }


        #region IPlugInRendering Members

        /// <summary>
        /// Always true; InternalRenderPlugIn checks it before writing the style element.
        /// </summary>
        public bool HasStyle {
            get {
                return true;
            }
        }

        public bool HasScript {
            get {
                return true;
            }
        }

        public string GetCssStyles() {
            return InternalGetCssStyles();
        }

        public string GetScripts() {
            return InternalGetScripts();
        }

        /// <summary>
        /// Rejects null before delegating; the other navigator-taking wrappers below follow the
        /// same pattern, except RenderLinks.
        /// </summary>
        public string GetHtmlHeader(XPathNavigator navigator) {
            if (navigator == null) {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }

            return InternalGetHtmlHeader(navigator);
        }

        public string GetHtmlFooter() {
            return InternalGetHtmlFooter();
        }

        public string RenderData(XPathNavigator navigator) {
            if (navigator == null) {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }

            return InternalRenderData(navigator);
        }

        public string RenderWarnings(XPathNavigator navigator) {
            if (navigator == null) {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }

            return InternalRenderWarnings(navigator);
        }

        public string RenderCustomXml(XPathNavigator navigator) {
            if (navigator == null) {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }

            return InternalRenderCustomXml(navigator);
        }

        public string RenderError(XPathNavigator navigator) {
            if (navigator == null) {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }

            return InternalRenderError(navigator);
        }

        public string RenderAttachments(XPathNavigator navigator,
                                        string attachmentBaseDirUrl,
                                        bool linkNewWindow) {
            if (navigator == null) {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }

            return InternalRenderAttachments(navigator, attachmentBaseDirUrl, linkNewWindow);
        }

        public string RenderPlugInData(XPathNavigator navigator) {
            if (navigator == null) {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }

            return InternalRenderPlugInData(navigator);
        }

        /// <summary>
        /// No null check here. InternalRenderLinks dereferences the navigator only when
        /// renderInternalLinks is true, so a null navigator is accepted otherwise.
        /// </summary>
        public string RenderLinks(XPathNavigator navigator,
                                   string mainUrl,
                                   string previousUrl,
                                   string nextUrl,
                                   bool renderInternalLinks) {

            return InternalRenderLinks(navigator,
                                       mainUrl,
                                       previousUrl,
                                       nextUrl,
                                       renderInternalLinks);
        }

        /// <summary>
        /// Entry point for a whole page: rejects a null navigator, then hands the arguments to
        /// InternalRenderPlugIn.
        /// </summary>
        public string RenderPlugIn(XPathNavigator navigator,
                                   string mainUrl,
                                   string displayName,
                                   string previousUrl,
                                   string nextUrl,
                                   string attachmentBaseDirUrl,
                                   bool createUpperLinkSection,
                                   bool createLowerLinkSection,
                                   bool renderInternalLinks,
                                   bool linkNewWindow) {
            if (navigator == null) {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }

            return InternalRenderPlugIn(navigator,
                                        displayName,
                                        mainUrl,
                                        previousUrl,
                                        nextUrl,
                                        attachmentBaseDirUrl,
                                        createUpperLinkSection,
                                        createLowerLinkSection,
                                        renderInternalLinks,
                                        linkNewWindow);
        }

        /// <summary>
        /// Writes an anchor to '#'+link with the given text, followed by spacing, only when a
        /// sibling named nodeName exists from the navigator's position onward. The navigator is
        /// cloned, so each check made by InternalRenderLinks starts again from the first child.
        /// </summary>
        private void RenderInternalLink(
                                    HtmlTextWriter writer,
                                    XPathNavigator navigator,
                                    string nodeName,
                                    string link,
                                    string displayName) {

            if (CheckIfSectionExists(navigator.Clone(), nodeName)) {
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "#" + link);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(displayName);
                writer.RenderEndTag();
                writer.Write("&nbsp;&nbsp;&nbsp;&nbsp;");
            }

        }

        /// <summary>
        /// Walks forward through siblings, starting at the current node, and compares each
        /// LocalName. Only the current node and later siblings are checked, never earlier ones or
        /// children, and the recursion goes one level deeper for each sibling passed. Example: at
        /// the first child of [Data, Error], looking for Error, Data fails, MoveToNext succeeds,
        /// Error matches, true.
        /// </summary>
        private bool CheckIfSectionExists(
                        XPathNavigator navigator,
                        string nodeName) {

            if (navigator.LocalName == nodeName) {
                return true;
            }
            else {
                if (navigator.MoveToNext()) {
                    return CheckIfSectionExists(navigator, nodeName);
                }
            }
            return false;
        }

        #endregion
    }
}
