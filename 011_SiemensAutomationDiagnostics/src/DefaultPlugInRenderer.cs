/*
 * Turns one plug-in's XML result, read through an XPathNavigator, into a complete HTML page and
 * returns it as a string. RenderPlugIn checks its arguments and stores the display name in
 * m_DisplayName, which the header and the jump table read later. InternalRenderPlugIn then saves
 * three navigation bitmaps next to the main page. It writes the head, the style and the script,
 * and opens a page table. Into that table it writes link rows and up to six sections, each shown
 * only when its renderer returns non-empty text. Every public method validates its input and
 * delegates to a protected virtual Internal method, so subclasses can replace single parts. The
 * helpers open tags with HtmlTextWriter and leave some of them open for a partner method to close,
 * so calls must stay paired: OpenOuterTable with CloseOuterTable, OpenSection with CloseSection,
 * and WriteTableBegin with WriteTableEnd.
 */
namespace Siemens.Automation.Diagnostics
{
    // STANDARD INCLUDES
    using System;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Xml.Serialization;
    using System.Xml.XPath;

    using Siemens.Automation.Diagnostics.Properties;

    /// <summary>Default implementation of the IPlugInRendering interface.</summary>
    public class DefaultPlugInRenderer : IPlugInRendering
    {
        /// <summary>CSS styles.</summary>
        public const string StyleSection = "\r\nh1{font-face:Siemens sans;font-size:12pt;color:#ffffff}\r\nh2{font-face:Siemens sans;font-size:10pt;color:#00003f}\r\nbody,table{font-family:Siemens sans;font-size:8pt;color:#00003f}\r\n\r\n#header{\r\nbackground-color:#00003f;\r\ntext-align:left;\r\nleft:0px;\r\ntop:0px;\r\nwidth:100%;\r\nheight:22px;\r\npadding-top:18px;\r\npadding-bottom:2px;\r\npadding-left:10px;\r\npadding-right:0px;}\r\n\r\n#pluginmain{\r\nbackground-color:#b3c2e0;\r\ntext-align:left;\r\nleft:0px;\r\nwidth:100%;\r\nheight:100%;\r\npadding-top:5px;\r\npadding-bottom:0px;\r\npadding-left:0px;\r\npadding-right:0px;}\r\n\r\na:link{color:#00003f;text-decoration:none}\r\na:visited{color:#00003f;text-decoration:none}\r\na:hover {color:#000000;text-decoration:none}\r\na:active{color:#000000;text-decoration:none}\r\n";

        #region Members

        // Maximum number of columns
        protected const string MaxCols = "8";

        // The resource keys for the PlugIn specific section headlines.
        protected const string PlugInDataLink = "PlugInData";
        /// <summary>
        /// Each of these keys is written twice: as an anchor name by OpenSection and as a
        /// "#"-prefixed href by RenderInternalLink. A jump link reaches its section only while both
        /// uses get the same constant.
        /// </summary>
        protected const string PlugInCollectedDataLink = "PlugInCollectedData";
        protected const string PlugInWarningsLink = "PlugInWarnings";
        protected const string PlugInErrorLink = "PlugInError";
        protected const string PlugInCustomDataLink = "PlugInCustomData";
        protected const string PlugInAttachmentsLink = "PlugInAttachments";

        /// <summary>
        /// Set only by RenderPlugIn, before rendering starts. InternalGetHtmlHeader reads it for
        /// the page title and InternalRenderLinks reads it for the jump table heading. Each
        /// RenderPlugIn call on the same instance replaces the value left by the previous call.
        /// </summary>
        string m_DisplayName;

        /// <summary>
        /// Cache behind ImageResourceKeys; stays null until that property is first read.
        /// </summary>
        Collection<Bitmap> m_Images;
        #endregion

        #region Properties

        /// <summary>
        /// Despite its name, this holds the bitmaps themselves, in a fixed order: index 0 is Next,
        /// 1 is Previous and 2 is Report. InternalRenderPlugIn saves them by index under the
        /// matching file names, so an override must keep that order and at least three entries.
        /// </summary>
        protected virtual Collection<Bitmap> ImageResourceKeys
        {
            get
            {
                // Built once, on first access; every later read returns the same collection
                // instance.
                if (m_Images == null)
                {
                    // The order of these three Add calls fixes the indexes that
                    // InternalRenderPlugIn relies on.
                    this.m_Images = new Collection<Bitmap>();
                    this.m_Images.Add(DefaultPlugInRendererResources.Next);
                    this.m_Images.Add(DefaultPlugInRendererResources.Previous);
                    this.m_Images.Add(DefaultPlugInRendererResources.Report);
                }
                return this.m_Images;
            }
        }
        #endregion

        #region Creation and Destruction

        /// <summary>Creation and Destruction.</summary>
        public DefaultPlugInRenderer()
            : base()
        {
        }

        #endregion

        /// <summary>Method to get an pe script section to show or hide the different sections, depending on the given id.</summary>
        /// <param name="sectionIds">The ids of the sections to be shown or hidden.</param>
        public string GetPEScriptSection(string[] sectionIds)
        {
            // Builds the client script as one string. The show(id) function first hides every
            // element whose id is in sectionIds, then shows the element with the given id. For ids
            // {"a","b"}, show emits one display = "none" statement for 'a', one for 'b', and then
            // resets display for id.
            StringBuilder sb = new StringBuilder();

            // The whole body of show runs only when an element with the requested id exists;
            // otherwise calling show does nothing.
            sb.Append("function show (id){if (document.getElementById(id)){");

            // Write javascript calls
            if (sectionIds != null)
            {
                // Each id yields one hide statement, in array order, inserted between single
                // quotes exactly as given. A null or empty array leaves show with only the final
                // statement that reveals the target.
                foreach (string sectionId in sectionIds)
                {
                    sb.Append("document.getElementById('");
                    sb.Append(sectionId);
                    sb.Append("').style.display = \"none\";");
                }
            }

            // show only the current section
            sb.Append("document.getElementById(id).style.display = \"\";}}");

            // Collaps the actual node.
            sb.Append(@"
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
}");

            // The text also carries Collapse and its helpers. OpenOuterTable binds Collapse to a
            // table's onclick. Collapse walks from the clicked element up to the nearest TH and
            // acts only when that cell has clickable='1'. It flips the cell text between '-' and
            // '+' and then hides or shows the next sibling of the cell's row.
            return sb.ToString();
        }

        /// <summary>
        /// Supplies the text placed inside the style element. The default returns the StyleSection
        /// constant unchanged; overriding this is how a subclass changes the page styles.
        /// </summary>
        protected virtual string InternalGetCssStyles()
        {
            return DefaultPlugInRenderer.StyleSection;
        }

        /// <summary>
        /// Passes null, so the emitted show function hides no other sections and only reveals the
        /// requested one.
        /// </summary>
        protected virtual string InternalGetScripts()
        {
            return this.GetPEScriptSection(null);
        }

        /// <summary>
        /// Writes a head element holding a title and a content-type meta line. The navigator is not
        /// read here, but GetHtmlHeader still rejects null before calling.
        /// </summary>
        protected virtual string InternalGetHtmlHeader(XPathNavigator navigator)
        {
            StringBuilder sb = new StringBuilder();
            // The same writer stack is used in every rendering method. A StringWriter with
            // invariant culture wraps sb, and an HtmlTextWriter wraps the StringWriter. Both are
            // flushed before sb is read, so buffered output ends up in the result.
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter writer = new HtmlTextWriter(sw);

            writer.RenderBeginTag(HtmlTextWriterTag.Head);

            writer.RenderBeginTag(HtmlTextWriterTag.Title);
            // The title comes from m_DisplayName, so it reflects the most recent RenderPlugIn call
            // rather than any value in the navigator.
            writer.WriteLine(m_DisplayName);
            writer.RenderEndTag();

            // Written as raw text, so it bypasses the writer's tag tracking and needs no end call.
            writer.WriteLine(@"<meta http-equiv=""Content-Type"" content=""text/html; charset=iso-8859-1""></meta>");

            writer.RenderEndTag();
            writer.WriteLine();

            // Flushes the HtmlTextWriter first and the StringWriter second, so all text reaches sb
            // before sb.ToString runs.
            writer.Flush();
            sw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// The default footer is empty. InternalRenderPlugIn writes it after the page table is
        /// closed and before the body ends.
        /// </summary>
        protected virtual string InternalGetHtmlFooter()
        {
            return String.Empty;
        }

        /// <summary>
        /// Renders only the attributes of the node the navigator stands on, one row per attribute,
        /// in a bordered table. For &lt;PlugIn Name="X" Version="1"&gt; this gives the rows Name |
        /// X and Version | 1; a null navigator yields an empty string.
        /// </summary>
        protected virtual string InternalRenderPlugInData(XPathNavigator navigator)
        {
            StringBuilder sb = new StringBuilder();

            if (navigator != null)
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter writer = new HtmlTextWriter(sw);

                // Passing true gives the bordered, coloured table style from WriteTableBegin.
                this.WriteTable(writer, navigator, true);

                writer.Flush();
                sw.Flush();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Moves the received navigator itself, which is why InternalRenderPlugIn hands every
        /// renderer its own clone. If the current node has no children, or the helper returns null,
        /// the result is an empty string and the page omits the section.
        /// </summary>
        protected virtual string InternalRenderData(XPathNavigator navigator)
        {
            // The move to the first child positions the navigator among the result node's children
            // before the "Data" lookup is made.
            if (navigator.MoveToFirstChild())
            {
                // skip current node
                navigator = RenderingHelper.GetNavigator(navigator, "Data");
            }
            else
            {
                navigator = null;
            }

            StringBuilder sb = new StringBuilder();

            if (navigator != null)
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter writer = new HtmlTextWriter(sw);

                // Each child of the Data node becomes one collapsible outer table, titled with
                // that child's Name attribute. A missing Name gives "" from GetAttribute, so the
                // title is blank rather than an error.
                if (navigator.MoveToFirstChild())
                {
                    do
                    {
                        string tableName = navigator.GetAttribute("Name", "");

                        // True adds onclick="Collapse()" to this top-level table. Clicks on nested
                        // toggle cells bubble up to it, and Collapse locates the cell from the
                        // event source.
                        this.OpenOuterTable(writer, true, tableName, "text");

                        // A borderless inner table; WriteTableEnd below closes it before
                        // CloseOuterTable runs.
                        this.WriteTableBegin(writer, false);

                        // Property children come first, then Item children. Both helpers get
                        // clones because each calls MoveToFirstChild; handing over the loop
                        // navigator would leave it one level down, and MoveToNext would then walk
                        // the wrong siblings.
                        this.WritePropertyTable(writer, navigator.Clone(), tableName);

                        // The depth argument starts at 0 and grows by 2 for each nested Item
                        // level.
                        this.WriteTableRecursive(writer, navigator.Clone(), tableName, 0, "text");

                        this.WriteTableEnd(writer);

                        // Closes the four tags that OpenOuterTable left open. It must run after
                        // WriteTableEnd so the closings match the opening order.
                        this.CloseOuterTable(writer);
                    } while (navigator.MoveToNext());
                }

                writer.Flush();
                sw.Flush();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same layout as InternalRenderData, but the tables are built from the children of the
        /// "Warning" node.
        /// </summary>
        protected virtual string InternalRenderWarnings(XPathNavigator navigator)
        {
            // An empty result node produces an empty string, so the page shows no warnings
            // section.
            if (navigator.MoveToFirstChild())
            {
                // skip current node
                navigator = RenderingHelper.GetNavigator(navigator, "Warning");
            }
            else
            {
                navigator = null;
            }

            StringBuilder sb = new StringBuilder();

            if (navigator != null)
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter writer = new HtmlTextWriter(sw);

                // Each warning child becomes an outer table titled with its Name attribute and
                // holding its Property rows and nested Items.
                if (navigator.MoveToFirstChild())
                {
                    do
                    {
                        string tableName = navigator.GetAttribute("Name", "");

                        this.OpenOuterTable(writer, true, tableName, "text");

                        this.WriteTableBegin(writer, false);

                        this.WritePropertyTable(writer, navigator.Clone(), tableName);

                        this.WriteTableRecursive(writer, navigator.Clone(), tableName, 0, "text");

                        this.WriteTableEnd(writer);

                        this.CloseOuterTable(writer);
                    }
                    while (navigator.MoveToNext());
                }

                writer.Flush();
                sw.Flush();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shows each child of the "Custom" node as pseudo-XML, with an opening-tag heading, its
        /// content and a closing-tag row.
        /// </summary>
        protected virtual string InternalRenderCustomXml(XPathNavigator navigator)
        {
            if (navigator.MoveToFirstChild())
            {
                // skip current node
                navigator = RenderingHelper.GetNavigator(navigator, "Custom");
            }
            else
            {
                navigator = null;
            }

            StringBuilder sb = new StringBuilder();

            // An element's Value is the concatenated text of all its descendant text nodes. A
            // Custom node whose children hold only attributes or empty elements therefore renders
            // nothing, even though it has child elements.
            if ((navigator != null) && (navigator.Value != null) && (navigator.Value.Length > 0))
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter writer = new HtmlTextWriter(sw);

                if (navigator.MoveToFirstChild())
                {
                    do
                    {
                        // The angle brackets are written as entities so the element name shows as
                        // a tag. For an element named Foo the heading is "&lt;Foo&gt;" and the
                        // closing row shows "&lt;/Foo&gt;".
                        string startText = string.Format(CultureInfo.InvariantCulture, "&lt;{0}&gt;", navigator.Name);
                        string endText = string.Format(CultureInfo.InvariantCulture, "&lt;/{0}&gt;", navigator.Name);

                        // This section uses the RenderingHelper versions of the table helpers with
                        // the "xmltext" style. They are paired with the RenderingHelper close
                        // calls at the end of the loop.
                        RenderingHelper.OpenOuterTable(writer, true, startText, "xmltext");
                        RenderingHelper.WriteTableBegin(writer);

                        // A full-width row, spanning MaxCols columns, that holds the output of
                        // RenderingHelper.WriteCustomTable for this element.
                        writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                        writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        // Gets a clone, so the loop navigator stays on the current sibling for the
                        // MoveToNext call.
                        RenderingHelper.WriteCustomTable(writer, navigator.Clone());
                        writer.RenderEndTag();
                        writer.RenderEndTag();

                        // The element's descendants are rendered after the table row, starting at
                        // depth 0, again from a clone.
                        RenderingHelper.RenderCustomDataRecursive(writer, navigator.Clone(), 0);

                        // The closing row is a left-aligned bold header cell holding the
                        // closing-tag text, which mirrors the heading passed to OpenOuterTable.
                        writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                        writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, "xmltext");
                        writer.RenderBeginTag(HtmlTextWriterTag.Th);
                        writer.RenderBeginTag(HtmlTextWriterTag.B);
                        writer.WriteLine(endText);
                        writer.RenderEndTag();
                        writer.RenderEndTag();
                        writer.RenderEndTag();

                        // Closes the table and the outer table opened by the RenderingHelper calls
                        // at the top of this iteration, in reverse order.
                        RenderingHelper.WriteTableEnd(writer);
                        RenderingHelper.CloseOuterTable(writer);

                    } while (navigator.MoveToNext());
                }

                writer.Flush();
                sw.Flush();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Collects every child of the "Error" node into one collapsible table titled "Error", with
        /// one "Message" row per child.
        /// </summary>
        protected virtual string InternalRenderError(XPathNavigator navigator)
        {
            // No children under the result node means the page gets no error section.
            if (navigator.MoveToFirstChild())
            {
                // skip current node
                navigator = RenderingHelper.GetNavigator(navigator, "Error");
            }
            else
            {
                navigator = null;
            }

            StringBuilder sb = new StringBuilder();

            if (navigator != null)
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter writer = new HtmlTextWriter(sw);

                // The outer table and its header are written only once a first child exists, so an
                // Error node without children produces an empty string.
                if (navigator.MoveToFirstChild())
                {
                    // Opened once before the loop, unlike the per-child tables in the data and
                    // warnings renderers, so all messages share one table.
                    this.OpenOuterTable(writer, true, "Error", "text");
                    this.WriteTableBegin(writer, true);

                    do
                    {
                        // Value is the text of the child and all its descendants joined together,
                        // so nested markup inside a message shows as plain text.
                        string value = navigator.Value;

                        writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                        writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                        writer.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        writer.WriteLine("Message");
                        writer.RenderEndTag();

                        writer.RenderBeginTag(HtmlTextWriterTag.Td);

                        if (value != null)
                        {
                            // Encoded, so characters such as < and & in a message appear literally
                            // instead of being read as markup.
                            writer.WriteLine(HttpUtility.HtmlEncode(value));
                        }
                        writer.RenderEndTag();
                        writer.RenderEndTag();
                    } while (navigator.MoveToNext());

                    this.WriteTableEnd(writer);
                    this.CloseOuterTable(writer);
                }

                writer.Flush();
                sw.Flush();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Renders one nested table per child of the "Attachments" node, all inside a single
        /// collapsible table titled with the attachments heading.
        /// </summary>
        protected virtual string InternalRenderAttachments(XPathNavigator navigator, string attachmentBaseDirUrl, bool linkNewWindow)
        {
            if (navigator.MoveToFirstChild())
            {
                // skip current node
                navigator = RenderingHelper.GetNavigator(navigator, "Attachments");
            }
            else
            {
                navigator = null;
            }

            StringBuilder sb = new StringBuilder();

            // Both conditions are needed: the Attachments node must be found and must have at
            // least one child. Otherwise the result is empty and the section is left out.
            if ((navigator != null) && (navigator.MoveToFirstChild()))
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter writer = new HtmlTextWriter(sw);


                // The same resource string is used as the section heading by InternalRenderPlugIn,
                // so it appears both as the section title and as this table's title.
                string tblHeadLine = DefaultPlugInRendererResources.HeadingPlugInAttachments;

                this.OpenOuterTable(writer, true, tblHeadLine, "text");

                this.WriteTableBegin(writer, false);

                do
                {
                    // Mark link rows
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    // The cell spans MaxCols columns so each attachment's nested table uses the
                    // full width of the outer table.
                    writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);

                    // No onclick here. The handler on the enclosing table already receives clicks
                    // on this toggle cell, and a second handler would run Collapse twice per
                    // click, undoing the toggle.
                    this.OpenOuterTable(writer, false, "Attachment", "text");

                    this.WriteTableBegin(writer, true);

                    string excluded = navigator.GetAttribute("Excluded", "");
                    // Only the text "true", in any letter case, counts as excluded. A missing
                    // attribute gives "" and "1" does not match, so both of those are treated as
                    // not excluded.
                    bool isExcluded = string.Equals(excluded, "true", StringComparison.InvariantCultureIgnoreCase);

                    if (!isExcluded)
                    {
                        string linkLeft = "FileName";
                        string urlName = navigator.GetAttribute("OriginalName", "");
                        string currFileName = navigator.GetAttribute("FileName", "");
                        // Joins the base and the stored file name with the platform separator. For
                        // example, "att" and "log.txt" give "att\log.txt" on Windows. The link
                        // points at the stored file, while its text shows the original name.
                        string attachmentFilePath = Path.Combine(attachmentBaseDirUrl, currFileName);

                        // The FileName label is written unencoded, and the OriginalName text is
                        // HTML-encoded inside WriteLinkRow. GetAttribute returns "" for a missing
                        // attribute, so the null checks there do not fire for these values.
                        this.WriteLinkRow(writer, linkLeft, attachmentFilePath, urlName, linkNewWindow);
                    }
                    else
                    {
                        // An excluded attachment gets no link, only its FileName attribute as
                        // plain text.
                        this.WriteAttribute(writer, navigator, "FileName", "FileName");
                    }

                    // Only the first child element is read, and its Type attribute is shown under
                    // the label "Error".
                    if (navigator.MoveToFirstChild())
                    {
                        this.WriteAttribute(writer, navigator, "Type", "Error");
                        // Returns to the attachment element. Without this step, the following
                        // attribute rows would read the child, and the MoveToNext at the end of
                        // the loop would walk the children instead of the attachments.
                        navigator.MoveToParent();
                    }

                    // A missing attribute still produces a row, holding "&nbsp" from GetWbrValue.
                    this.WriteAttribute(writer, navigator, "OriginalPath", "FilePath");

                    this.WriteAttribute(writer, navigator, "Purpose", "Purpose");

                    this.WriteAttribute(writer, navigator, "Excluded", "Excluded");

                    // Closes the per-attachment table first and then the per-attachment outer
                    // table, before the enclosing cell and row.
                    this.WriteTableEnd(writer);

                    this.CloseOuterTable(writer);

                    // Closes the cell and row opened at the top of this iteration, so each
                    // attachment sits in its own row of the enclosing table.
                    writer.RenderEndTag();
                    writer.RenderEndTag();

                } while (navigator.MoveToNext());

                // Closes the table and outer table opened before the loop; these two calls pair
                // with the ones just before the do statement.
                this.WriteTableEnd(writer);

                this.CloseOuterTable(writer);

                writer.Flush();
                sw.Flush();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the navigation rows as a standalone string. InternalRenderPlugIn passes only the
        /// file name of the main page here, so the links are relative to the page's own folder.
        /// </summary>
        protected virtual string InternalRenderLinks(XPathNavigator navigator, string mainUrl, string previousUrl, string nextUrl, bool renderInternalLinks)
        {
            StringBuilder sb = new StringBuilder();
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter writer = new HtmlTextWriter(sw);

            // This row is meant to sit inside the page table that RenderTopRow leaves open, not in
            // a table of its own.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            // Main URL & PlugIn name
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "90%");
            // Attributes queued with AddAttribute are applied to the next RenderBeginTag call.
            // These four therefore land on the first cell, which takes 90% of the width.
            writer.AddAttribute(HtmlTextWriterAttribute.Height, "33");
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
            writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // The report image links back to the main page.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, mainUrl);
            writer.RenderBeginTag(HtmlTextWriterTag.A);

            // Report image
            writer.AddAttribute(HtmlTextWriterAttribute.Src, DefaultPlugInRendererResources.NT_PictureReport);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            // The image source is the bare resource file name. It resolves only because
            // InternalRenderPlugIn saves the bitmap under that name in the main page's folder.
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();

            writer.RenderEndTag();
            writer.RenderEndTag();

            //	Previous URL

            writer.AddAttribute(HtmlTextWriterAttribute.Width, "10%");
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "right");
            writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            writer.AddAttribute(HtmlTextWriterAttribute.Href, previousUrl);
            writer.RenderBeginTag(HtmlTextWriterTag.A);

            // Same pattern for the Previous image: the src names the file written from index 1 of
            // ImageResourceKeys.
            writer.AddAttribute(HtmlTextWriterAttribute.Src, DefaultPlugInRendererResources.NT_PicturePrevious);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();

            writer.RenderEndTag();

            // Plain text between the two links keeps the Previous and Next images apart.
            writer.WriteLine("&nbsp");

            //	Next URL

            writer.AddAttribute(HtmlTextWriterAttribute.Href, nextUrl);
            // The Next link wraps the image saved from index 0 of ImageResourceKeys.
            writer.RenderBeginTag(HtmlTextWriterTag.A);

            writer.AddAttribute(HtmlTextWriterAttribute.Src, DefaultPlugInRendererResources.NT_PictureNext);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();

            writer.RenderEndTag();

            writer.RenderEndTag();

            // Internal jump table
            if (renderInternalLinks)
            {
                // A horizontal rule row separates the navigation images from the jump table below
                // it.
                this.RenderHRRow(writer);

                // Valign is queued here, so it lands on the following Tr.
                writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "8");
                writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);

                writer.AddAttribute(HtmlTextWriterAttribute.Valign, "center");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddAttribute(HtmlTextWriterAttribute.Width, "180");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                writer.RenderBeginTag(HtmlTextWriterTag.H1);
                // The heading shows the stored display name, followed by three non-breaking spaces
                // as padding.
                writer.Write(m_DisplayName);
                writer.WriteLine("&nbsp;&nbsp;&nbsp;");
                writer.RenderEndTag();
                writer.RenderEndTag();

                // Rendering the internal links only when we have some stuff to render.
                if (navigator.MoveToFirstChild())
                {
                    // Each call checks for its section among the result node's children and writes
                    // a link cell only if the section exists. The links appear in this order:
                    // Data, Attachments, Warning, Error, Custom. This is not the order in which
                    // the sections appear on the page.
                    this.RenderInternalLink(writer, navigator, "Data", PlugInCollectedDataLink, DefaultPlugInRendererResources.HeadingPlugInCollectedData);
                    this.RenderInternalLink(writer, navigator, "Attachments", PlugInAttachmentsLink, DefaultPlugInRendererResources.HeadingPlugInAttachments);
                    this.RenderInternalLink(writer, navigator, "Warning", PlugInWarningsLink, DefaultPlugInRendererResources.HeadingPlugInWarnings);
                    this.RenderInternalLink(writer, navigator, "Error", PlugInErrorLink, DefaultPlugInRendererResources.HeadingPlugInError);
                    this.RenderInternalLink(writer, navigator, "Custom", PlugInCustomDataLink, DefaultPlugInRendererResources.HeadingPlugInCustomData);
                }

                // Closes the inner jump-table row, the inner table and the cell opened for it, in
                // reverse order.
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag();
            }

            writer.Flush();
            sw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// Writes the whole page. It saves the images, writes the head, style and script, and opens
        /// the body with the page table. It then writes the optional upper links, the sections in a
        /// fixed order, the optional lower links, and finally the closing tags and footer.
        /// </summary>
        protected virtual string InternalRenderPlugIn(XPathNavigator navigator, string mainUrl, string displayName, string previousUrl, string nextUrl, string attachmentBaseDirUrl, bool createUpperLinkSection, bool createLowerLinkSection, bool renderInternalLinks, bool linkNewWindow)
        {
            // mainUrl is treated as a file path. For example, "C:\out\index.html" gives the folder
            // "C:\out" for the images and "index.html" for the links. A bare file name gives an
            // empty folder, so the images are saved relative to the process's current directory.
            string mainFilePath = System.IO.Path.GetDirectoryName(mainUrl);

            string mainFile = System.IO.Path.GetFileName(mainUrl);

            // Reading the property fills the cache on first use; the indexes below depend on its
            // fixed order.
            Collection<Bitmap> keys = this.ImageResourceKeys;

            // The bitmaps are written to disk on every call, under the same names the link images
            // use as their src. Any existing files with those names are replaced.
            keys[0].Save(System.IO.Path.Combine(mainFilePath, DefaultPlugInRendererResources.NT_PictureNext));
            keys[1].Save(System.IO.Path.Combine(mainFilePath, DefaultPlugInRendererResources.NT_PicturePrevious));
            keys[2].Save(System.IO.Path.Combine(mainFilePath, DefaultPlugInRendererResources.NT_PictureReport));

            StringBuilder sb = new StringBuilder();
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter writer = new HtmlTextWriter(sw);

            // The headline text for the top banner comes from the resources, not from the display
            // name.
            string navigationText = DefaultPlugInRendererResources.NT_HeadingHeadline;

            writer.RenderBeginTag(HtmlTextWriterTag.Html);

            // The head is written inside html. The navigator is cloned even though the default
            // header does not move it, so an override that does move it cannot disturb the later
            // sections.
            writer.WriteLine(this.GetHtmlHeader(navigator.Clone()));

            // HasStyle and HasScript always return true in this class, so the style block and the
            // script block are always written.
            if (HasStyle)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Style);
                writer.WriteLine(this.GetCssStyles());
                writer.RenderEndTag();
            }

            if (this.HasScript)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
                writer.RenderBeginTag(HtmlTextWriterTag.Script);
                writer.WriteLine(this.GetScripts());
                writer.RenderEndTag();
            }

            // The page background is set on the body tag itself, in addition to the stylesheet.
            writer.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "#b3c2e0");
            writer.RenderBeginTag(HtmlTextWriterTag.Body);

            // RenderTopRow leaves its table open. Every later link row and section row becomes a
            // row of that table, which is closed further down after the last section.
            this.RenderTopRow(writer, navigationText, "pluginmain");

            if (createUpperLinkSection)
            {
                // The upper link section includes the jump table (true). The lower one, further
                // down, omits it. Both receive only the file name of the main page.
                writer.WriteLine(this.RenderLinks(navigator.Clone(), mainFile, previousUrl, nextUrl, true));
            }

            // Each section follows one pattern. A fresh clone goes to the renderer, because every
            // renderer moves its navigator. The heading, anchor, content and separator rule are
            // written only when the returned text is non-null and non-empty.
            string rd = string.Empty;
            string in_HeadingText = string.Empty;

            // The first section shows the result node's own attributes and uses the PlugInDataLink
            // anchor, which the jump table never links to.
            rd = this.RenderPlugInData(navigator.Clone());

            // The null check covers overrides; the default renderers always return a string,
            // possibly empty.
            if (rd != null && (rd.Length > 0))
            {
                in_HeadingText = DefaultPlugInRendererResources.HeadingPlugInData;

                this.OpenSection(writer, in_HeadingText, PlugInDataLink);
                writer.WriteLine(rd);
                this.CloseSection(writer, true);
            }

            // The section order on the page is: plug-in attributes, collected data, warnings,
            // error, attachments, custom data.
            rd = this.RenderData(navigator.Clone());

            if (rd != null && (rd.Length > 0))
            {
                in_HeadingText = DefaultPlugInRendererResources.HeadingPlugInCollectedData;

                this.OpenSection(writer, in_HeadingText, PlugInCollectedDataLink);
                writer.WriteLine(rd);
                this.CloseSection(writer, true);
            }

            rd = this.RenderWarnings(navigator.Clone());

            if (rd != null && (rd.Length > 0))
            {
                in_HeadingText = DefaultPlugInRendererResources.HeadingPlugInWarnings;

                this.OpenSection(writer, in_HeadingText, PlugInWarningsLink);
                writer.WriteLine(rd);
                this.CloseSection(writer, true);
            }

            rd = this.RenderError(navigator.Clone());

            if (rd != null && (rd.Length > 0))
            {
                in_HeadingText = DefaultPlugInRendererResources.HeadingPlugInError;

                this.OpenSection(writer, in_HeadingText, PlugInErrorLink);
                writer.WriteLine(rd);
                this.CloseSection(writer, true);
            }

            // attachmentBaseDirUrl is used only here; RenderPlugIn has already rejected null for
            // it.
            rd = this.RenderAttachments(navigator.Clone(), attachmentBaseDirUrl, linkNewWindow);

            if (rd != null && (rd.Length > 0))
            {
                in_HeadingText = DefaultPlugInRendererResources.HeadingPlugInAttachments;

                this.OpenSection(writer, in_HeadingText, PlugInAttachmentsLink);
                writer.WriteLine(rd);
                this.CloseSection(writer, true);
            }

            // Custom data comes last and is rendered only if its Custom node has some text
            // content.
            rd = this.RenderCustomXml(navigator.Clone());

            if (rd != null && (rd.Length > 0))
            {
                in_HeadingText = DefaultPlugInRendererResources.HeadingPlugInCustomData;

                this.OpenSection(writer, in_HeadingText, PlugInCustomDataLink);
                writer.WriteLine(rd);
                this.CloseSection(writer, true);
            }

            if (createLowerLinkSection)
            {
                // Passing false leaves out the HR row and the jump table, so the lower links are
                // just the image row.
                writer.WriteLine(this.RenderLinks(navigator.Clone(), mainFile, previousUrl, nextUrl, false));
            }

            // Closes the page table that RenderTopRow opened. The current tag is that table
            // because every section helper closes what it opens.
            writer.RenderEndTag();

            // The footer is written inside the body, after the page table has been closed.
            writer.WriteLine(this.GetHtmlFooter());

            // Closes the body and then html, the last two tags still open on this writer.
            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.Flush();
            sw.Flush();

            return sb.ToString();
        }

        #region IPlugInRending Members
        /// <summary>Represents whether the IPlugInRendering implimentation expose a CSS or not.</summary>
        public bool HasStyle
        {
            get
            {
                // Constant true, so InternalRenderPlugIn always writes the style element.
                return true;
            }
        }

        /// <summary>Represents whether the IPlugInRendering implimentation expose a Javascript or not.</summary>
        public bool HasScript
        {
            get
            {
                // Constant true, so InternalRenderPlugIn always writes the script element.
                return true;
            }
        }

        /// <summary>Method to get the CSS style sheet used by the renderer.</summary>
        public string GetCssStyles()
        {
            // The public entry point only forwards the call, so subclasses change styles by
            // overriding InternalGetCssStyles.
            return this.InternalGetCssStyles();
        }

        /// <summary>Method to get the script used by the renderer.</summary>
        public string GetScripts()
        {
            return this.InternalGetScripts();
        }

        /// <summary>Method to render the HTML header.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        public string GetHtmlHeader(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                // Rejecting null here lets every override of InternalGetHtmlHeader assume a
                // navigator is present.
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return this.InternalGetHtmlHeader(navigator);
        }

        /// <summary>Method to render the HTML footer.</summary>
        public string GetHtmlFooter()
        {
            return this.InternalGetHtmlFooter();
        }

        /// <summary>Method to render the PlugIn data.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        public string RenderData(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            // The internal renderer moves the navigator it receives, so a caller who wants to keep
            // its position should pass a clone.
            return this.InternalRenderData(navigator);
        }

        /// <summary>Method to render the PlugIn warnings.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        public string RenderWarnings(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return this.InternalRenderWarnings(navigator);
        }

        /// <summary>Method to render the PlugIn custom XML data.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        public string RenderCustomXml(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return this.InternalRenderCustomXml(navigator);
        }

        /// <summary>Method to render the PlugIn error.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        public string RenderError(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return this.InternalRenderError(navigator);
        }

        /// <summary>Method to render the HTML attachments.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        /// <param name="attachmentBaseDirUrl">The base URL of the attachment directory.</param>
        /// <param name="linkNewWindow">True if a link should open in a new window; otherwise, false.</param>
        public string RenderAttachments(XPathNavigator navigator, string attachmentBaseDirUrl, bool linkNewWindow)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            // Rejected early because InternalRenderAttachments combines this value with each file
            // name.
            if (attachmentBaseDirUrl == null)
            {
                throw new ArgumentNullException("attachmentBaseDirUrl", "Value must not be null.");
            }
            return this.InternalRenderAttachments(navigator, attachmentBaseDirUrl, linkNewWindow);
        }

        /// <summary>Method to render the PlugIn information.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        public string RenderPlugInData(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Object must not be null.");
            }
            return this.InternalRenderPlugInData(navigator);
        }

        /// <summary>Method to render the HTML links.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        /// <param name="mainUrl">The file path of the main page of diagnostics results.</param>
        /// <param name="previousUrl">The file path of the previous plugins page of diagnostics results.</param>
        /// <param name="nextUrl">The file path of the next plugins pages of diagnostics results.</param>
        /// <param name="renderInternalLinks">True to render internal links; otherwise, false.</param>
        public string RenderLinks(XPathNavigator navigator, string mainUrl, string previousUrl, string nextUrl, bool renderInternalLinks)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }
            // Only mainUrl is required; previousUrl and nextUrl are passed through unchecked.
            if (mainUrl == null)
            {
                throw new ArgumentNullException("mainUrl", "Value must not be null.");
            }
            return this.InternalRenderLinks(navigator, mainUrl, previousUrl, nextUrl, renderInternalLinks);
        }

        /// <summary>Method to render the HTML PlugIn information.</summary>
        /// <param name="navigator">The PlugIn's XML result navigator.</param>
        /// <param name="mainUrl">The file path of the main page of diagnostics results.</param>
        /// <param name="displayName">PlugIn name.</param>
        /// <param name="previousUrl">The file path of the previous PlugIn page of diagnostics results.</param>
        /// <param name="nextUrl">The file path of the next PlugIn page of diagnostics results.</param>
        /// <param name="attachmentBaseDirUrl">The base URL of the attachment directory.</param>
        /// <param name="createUpperLinkSection">True if the upper navigation section should be created, otherwise false.</param>
        /// <param name="createLowerLinkSection">True if the lower navigation section should be created, otherwise false.</param>
        /// <param name="renderInternalLinks">True to render internal links, otherwise, false.</param>
        /// <param name="linkNewWindow">True if a link should open in a new window; otherwise, false.</param>
        public string RenderPlugIn(System.Xml.XPath.XPathNavigator navigator, string mainUrl, string displayName, string previousUrl, string nextUrl, string attachmentBaseDirUrl, bool createUpperLinkSection, bool createLowerLinkSection, bool renderInternalLinks, bool linkNewWindow)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }
            if (mainUrl == null)
            {
                throw new ArgumentNullException("mainUrl", "Value must not be null.");
            }
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName", "Value must not be null.");
            }
            if (attachmentBaseDirUrl == null)
            {
                throw new ArgumentNullException("attachmentBaseDirUrl", "Value must not be null.");
            }

            // Stored before rendering starts, because the header and the jump table read this
            // field rather than a parameter.
            this.m_DisplayName = displayName;

            return this.InternalRenderPlugIn(navigator, mainUrl, displayName, previousUrl, nextUrl, attachmentBaseDirUrl, createUpperLinkSection, createLowerLinkSection, renderInternalLinks, linkNewWindow);
        }
        #endregion

        #region Helper

        /// <summary>Method to renderer a internal link to the chartered subparts of a renderd diagnostics result.</summary>
        /// <param name="writer">the HTML subbranch writer.</param>
        /// <param name="navigator">The XPath navigator of the PlugIn diagnostics XML result.</param>
        /// <param name="nodeName">The name of the section node.</param>
        /// <param name="linkResourceKey">The key of the link section title.</param>
        /// <param name="displayName">The display name of diagnostics subparts like Data, Attachments etc.</param>
        protected void RenderInternalLink(HtmlTextWriter writer, XPathNavigator navigator, string nodeName, string linkResourceKey, string displayName)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }
            if (linkResourceKey == null)
            {
                throw new ArgumentNullException("linkResourceKey", "Value must not be null.");
            }
            if (nodeName == null)
            {
                throw new ArgumentNullException("nodeName", "Value must not be null.");
            }

            // Scans a clone, so the caller's navigator stays on the first child and the next link
            // check starts from the same place.
            if (this.CheckIfSectionExists(navigator.Clone(), nodeName))
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.AddAttribute(HtmlTextWriterAttribute.Align, "center");
                // The Align attribute queued just before this call lands on the H2, not on the
                // enclosing cell.
                writer.RenderBeginTag(HtmlTextWriterTag.H2);
                // The href targets the anchor that OpenSection writes with the same key.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "#" + linkResourceKey);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteLine(displayName);
                writer.WriteLine("&nbsp;");
                writer.WriteLine("&nbsp;");
                writer.WriteLine("&nbsp;");
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
        }

        /// <summary>Method to check if a node exists in a section.</summary>
        /// <param name="navigator">The XPath navigator of the PlugIn diagnostics XML result.</param>
        /// <param name="nodeName">The name of the section node.</param>
        protected bool CheckIfSectionExists(XPathNavigator navigator, string nodeName)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }
            if (nodeName == null)
            {
                throw new ArgumentNullException("nodeName", "Value must not be null.");
            }

            // LocalName is compared, so a namespace prefix is ignored. Only the current node and
            // its following siblings are checked, never earlier siblings or descendants. For the
            // children Data, Warning, looking for "Warning" fails on Data, moves on, and succeeds
            // on the next sibling.
            if (navigator.LocalName == nodeName)
            {
                return true;
            }
            else if (navigator.MoveToNext())
            {
                // Recurses once per sibling and moves the received navigator forward, so callers
                // pass a clone.
                return this.CheckIfSectionExists(navigator, nodeName);
            }
            else
            {
                return false;
            }
        }

        /// <summary>Method to write a table.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="navigator">The current position of this navigator is used to render the HTML table.</param>
        /// <param name="content">True if the style of the outer table should be content; otherwise false.</param>
        protected void WriteTable(HtmlTextWriter writer, XPathNavigator navigator, bool content)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }

            if (navigator != null)
            {
                this.WriteTableBegin(writer, content);

                // Only attributes become rows, never child elements. The navigator ends up on the
                // attribute axis, so the caller should not reuse this navigator afterwards.
                if (navigator.MoveToFirstAttribute())
                {
                    do
                    {
                        // Name is the attribute's qualified name, and Value is its text, which
                        // WriteRow encodes and breaks up.
                        this.WriteRow(writer, navigator.Name, navigator.Value);
                    } while (navigator.MoveToNextAttribute());
                }
                this.WriteTableEnd(writer);
            }
        }

        /// <summary>Method to write the srart of a table.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="content">True if the style of the outer table should be content; otherwise false.</param>
        protected void WriteTableBegin(HtmlTextWriter writer, bool content)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            // The queued attributes all apply to the Table opened at the end of this method.
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "2px");
            // content = true gives a bordered, coloured table for property and attribute rows.
            // false gives a borderless table used only for layout.
            if (content)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Border, "1");
                writer.AddAttribute(HtmlTextWriterAttribute.Bordercolor, "#FFFFFF");
                writer.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "#e3e9f4");
            }
            else
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            }
            // The table is left open; a matching WriteTableEnd must close it after the rows are
            // written.
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

        }

        /// <summary>Method to write the end of a table.</summary>
        /// <param name="writer">The HTML writer.</param>
        protected void WriteTableEnd(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            // Closes whatever tag is innermost. It ends the table only if everything opened after
            // WriteTableBegin has already been closed.
            writer.RenderEndTag();
        }

        /// <summary>Method to write a simple attribute row.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="name">The name of the Attribute.</param>
        /// <param name="value">The value of the Attribute.</param>
        protected void WriteRow(HtmlTextWriter writer, string name, string value)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name", "Value must not be null.");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value must not be null.");
            }

            // GetWbrValue HTML-encodes the value, inserts break tags and replaces an empty value
            // with "&nbsp", so the value is written without further encoding.
            value = this.GetWbrValue(value);

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "30%");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // The attribute name is encoded here because it does not pass through GetWbrValue.
            writer.WriteLine(HttpUtility.HtmlEncode(name));
            writer.RenderEndTag();

            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            if (value != null && value.Length > 0)
            {
                writer.WriteLine(value);
            }
            else
            {
                writer.WriteLine("&nbsp");
            }
            writer.RenderEndTag();
            writer.RenderEndTag();

        }

        /// <summary>Method to open an outer table.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="addScriptFunction">Add script function.</param>
        /// <param name="tableName">Attribute table name to be inserted.</param>
        /// <param name="style">The style to be used, e.g. text.</param>
        protected void OpenOuterTable(HtmlTextWriter writer, bool addScriptFunction, string tableName, string style)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName", "Value must not be null.");
            }
            if (style == null)
            {
                throw new ArgumentNullException("style", "Value must not be null.");
            }

            // Opens Table, Tbody and Tr, writes two header cells, closes that row, then opens a
            // second Tr and its content Td. Table, Tbody, Tr and Td stay open for CloseOuterTable
            // to close.
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");

            if (addScriptFunction)
            {
                // Only the outermost table of each group gets the handler; nested ones rely on the
                // click bubbling up to it.
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "Collapse()");
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            // Written with WriteBeginTag and WriteAttribute so the custom clickable attribute can
            // be set. Collapse acts only on a TH that has clickable='1'.
            writer.WriteBeginTag(HtmlTextWriterTag.Th.ToString());
            writer.WriteAttribute(HtmlTextWriterAttribute.Align.ToString(), "middle");
            writer.WriteAttribute(HtmlTextWriterAttribute.Width.ToString(), "12");
            writer.WriteAttribute("clickable", "1");
            // WriteBeginTag leaves the start tag unfinished, so this ">" completes it.
            writer.WriteLine(">");
            writer.RenderBeginTag(HtmlTextWriterTag.B);
            // GetDisplayMode checks this text for '-' to decide whether to hide, then swaps it
            // with '+'. So the initial "-" means the content starts out visible.
            writer.WriteLine("-");
            writer.RenderEndTag();
            writer.WriteEndTag(HtmlTextWriterTag.Th.ToString());

            // The title cell gets the style as its CSS class, and its text is HTML-encoded.
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, style);
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
            writer.RenderBeginTag(HtmlTextWriterTag.B);
            writer.WriteLine(HttpUtility.HtmlEncode(tableName));
            writer.RenderEndTag();
            writer.RenderEndTag();

            // Ends the header row. The content row is the next sibling that Collapse's
            // MoveToSubtable hides or shows.
            writer.RenderEndTag();

            // The empty first cell sits under the toggle, so the content lines up with the title
            // column.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();
            // The content Td is left open; the caller writes the body of the outer table into it.
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

        }

        /// <summary>Method to close an outer table.</summary>
        /// <param name="writer">The HTML writer.</param>
        protected void CloseOuterTable(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            // Closes Td, Tr, Tbody and Table, the four tags OpenOuterTable left open. Anything
            // opened after OpenOuterTable must already be closed.
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>Method to write properties table.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="navigator">The current position of this navigator is used to render the property table.</param>
        /// <param name="tableName">Attribute table name to be inserted.</param>
        protected void WritePropertyTable(HtmlTextWriter writer, XPathNavigator navigator, string tableName)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName", "Value must not be null.");
            }

            // The wrapping row, cell and bordered table are started lazily at the first Property
            // child. An element without Property children therefore adds nothing to the output.
            bool tabelStarted = false;

            if (navigator.MoveToFirstChild())
            {
                do
                {
                    // Name includes any prefix, so only unprefixed Property elements are picked
                    // up. Other children, such as Item, are skipped here and handled by
                    // WriteTableRecursive.
                    if (navigator.Name == "Property")
                    {
                        if (!tabelStarted)
                        {
                            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                            writer.RenderBeginTag(HtmlTextWriterTag.Td);

                            this.WriteTableBegin(writer, true);
                            tabelStarted = true;
                        }

                        // Each Property becomes one name/value row inside the shared bordered
                        // table.
                        this.WritePropertyAttributes(writer, navigator);
                    }
                } while (navigator.MoveToNext());

                // Closes the table, cell and row only if they were opened, which keeps the tag
                // nesting balanced when no Property child exists.
                if (tabelStarted)
                {
                    this.WriteTableEnd(writer);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
            }
        }

        /// <summary>Method to write property table attributes.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="navigator">The current position of this navigator is used for rendering.</param>
        protected void WritePropertyAttributes(HtmlTextWriter writer, XPathNavigator navigator)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // GetAttribute leaves the navigator on the element and returns "" when the attribute
            // is missing.
            string value = navigator.GetAttribute("Name", "");

            writer.WriteLine(HttpUtility.HtmlEncode(value));
            writer.RenderEndTag();

            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // The Value attribute goes through GetWbrValue, so it is encoded, long values get
            // break points, and an empty value shows as "&nbsp".
            value = navigator.GetAttribute("Value", "");

            value = this.GetWbrValue(value);
            writer.WriteLine(value);

            writer.RenderEndTag();

            writer.RenderEndTag();
        }

        /// <summary>Method to write table recursive.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="navigator">The current position of this navigator is used to render the table.</param>
        /// <param name="tableName">Attribute table name to be inserted.</param>
        /// <param name="colspan">Number of columns to write into table.</param>
        /// <param name="style">The style to be used, e.g. text.</param>
        protected void WriteTableRecursive(HtmlTextWriter writer, XPathNavigator navigator, string tableName, int colspan, string style)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName", "Value must not be null.");
            }

            if (navigator.MoveToFirstChild())
            {
                do
                {
                    // Only Item children are nested. Each one gets a row containing its own outer
                    // table, its Property rows and, recursively, its own Items, so the recursion
                    // depth equals the Item nesting depth.
                    if (navigator.Name == "Item")
                    {
                        string itemName = navigator.GetAttribute("Name", "");

                        writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        // No onclick here, because the click reaches the handler on the top-level
                        // table through event bubbling.
                        this.OpenOuterTable(writer, false, itemName, style);
                        this.WriteTableBegin(writer, false);

                        // Clones keep the loop navigator on the current Item so MoveToNext
                        // continues with its siblings.
                        this.WritePropertyTable(writer, navigator.Clone(), itemName);
                        this.WriteTableRecursive(writer, navigator.Clone(), itemName, colspan + 2, style);

                        this.WriteTableEnd(writer);
                        this.CloseOuterTable(writer);
                        // Closes the cell and row opened for this Item after its outer table has
                        // been fully closed.
                        writer.RenderEndTag();
                        writer.RenderEndTag();
                    }
                } while (navigator.MoveToNext());
            }
        }

        /// <summary>Method to write URL entry row.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="navigator">The current position of this navigator is used to get attribute to write.</param>
        /// <param name="attributeName">The name of the Attribute.</param>
        /// <param name="displayName">The display name of the Attribute.</param>
        protected void WriteAttribute(HtmlTextWriter writer, XPathNavigator navigator, string attributeName, string displayName)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }
            if (attributeName == null)
            {
                throw new ArgumentNullException("attributeName", "Value must not be null.");
            }
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName", "Value must not be null.");
            }

            // A missing attribute comes back as "", which still produces a row with a placeholder.
            string value = navigator.GetAttribute(attributeName, "");

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // The label is written unencoded; the value is encoded through GetWbrValue.
            writer.WriteLine(displayName);
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // GetAttribute returns an empty string for a missing attribute, never null. A missing
            // attribute therefore becomes "&nbsp" through GetWbrValue.
            if (value != null)
            {
                value = this.GetWbrValue(value);
                writer.WriteLine(value);
            }
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>Method to write URL entry row.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="leftValue">Left side of the row entry.</param>
        /// <param name="url">Url to be linked.</param>
        /// <param name="rightValue">The displayed right side of the row entry.</param>
        /// <param name="linkNewWindow">True if a link should open in a new window; otherwise, false.</param>
        protected void WriteLinkRow(HtmlTextWriter writer, string leftValue, string url, string rightValue, bool linkNewWindow)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (leftValue == null)
            {
                throw new ArgumentNullException("leftValue", "Value must not be null.");
            }
            if (url == null)
            {
                throw new ArgumentNullException("url", "Value must not be null.");
            }
            if (rightValue == null)
            {
                throw new ArgumentNullException("rightValue", "Value must not be null.");
            }

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.WriteLine(leftValue);
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // Target and href are queued together and both land on the A tag opened below.
            if (linkNewWindow)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Target, "_blank");
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            // The link text is encoded, while the left label is written as given.
            writer.WriteLine(HttpUtility.HtmlEncode(rightValue));
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>Method to renderer HR (horizontal rule) row.</summary>
        /// <param name="writer">The HTML writer.</param>
        protected void RenderHRRow(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            // The height goes on the row. The cell spans MaxCols columns so the rule crosses the
            // full page table.
            writer.AddAttribute(HtmlTextWriterAttribute.Height, "3");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
            writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // The rule is raw markup written inside the cell.
            writer.WriteLine(@"<hr color=""#FFFFFF""></hr>");

            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>Method to renderer TopRow.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="headline">The name of the headline.</param>
        /// <param name="id">The Id (DIV Tag with CSS Properties).</param>
        protected void RenderTopRow(HtmlTextWriter writer, string headline, string id)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (headline == null)
            {
                throw new ArgumentNullException("headline", "Value must not be null.");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id", "Value must not be null.");
            }

            // The id ties the table to the "#pluginmain" rule in StyleSection, and the header div
            // below matches "#header".
            writer.AddAttribute(HtmlTextWriterAttribute.Id, id);
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
            writer.AddAttribute(HtmlTextWriterAttribute.Height, "100%");
            // The table is opened but never closed here; InternalRenderPlugIn closes it after the
            // last section.
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);
            writer.AddAttribute(HtmlTextWriterAttribute.Height, "33");
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, "header");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.RenderBeginTag(HtmlTextWriterTag.H1);

            // The anchor name "DocBegin" marks the top of the page.
            writer.AddAttribute(HtmlTextWriterAttribute.Name, "DocBegin");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteLine(headline);
            writer.RenderEndTag();

            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();

            // Ends the banner row only, leaving the page table open for the rows that follow.
            writer.RenderEndTag();
        }

        /// <summary>Method to renderer a URL (inserting word-breaking opportunities into text for Netscape browser).</summary>
        /// <param name="value">URL string.</param>
        protected string GetWbrValue(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value must not be null.");
            }

            // Values of 30 characters or fewer are only encoded. Longer values are split into a
            // 30-character first chunk followed by 20-character chunks, with "<wbr>" between them
            // so the browser may wrap there.
            if (value != null && value.Length > 30)
            {

                StringBuilder sb = new StringBuilder();
                // The base iteration count is the length divided by 30, using integer division; a
                // 65-character value gives 2.
                int wordLength = value.Length / 30; // 30 Length
                int valueRepeat = 30; // 30 Length
                int counter = 0;
                int start = 0;
                for (int i = 0; i < wordLength; i++)
                {
                    // The start position advances by 20 per step (valueRepeat +25, counter*5 +5),
                    // giving cut points at 30, 50, 70 and so on. For 65 characters the output is
                    // 30 chars, <wbr>, 20 chars, <wbr>, and the last 15 chars.
                    int position = valueRepeat - (counter * 5);
                    // Each chunk is HTML-encoded before "<wbr>" is added, so only the inserted
                    // tags reach the page as raw markup. Encoding happens after the split, which
                    // keeps an entity such as "&amp;" from being cut in half.
                    sb.Append(HttpUtility.HtmlEncode(value.Substring(start, position - start)));
                    sb.Append("<wbr>");
                    start = position;
                    // Together with the counter increment, this keeps every chunk after the first
                    // at 20 characters.
                    valueRepeat += 25; // 25 Length
                    counter++;
                    // 'breaking' lonely long strings if grater than available space
                    if (counter % 6 == 0)
                    {
                        i--;
                    }
                }
                // The tail after the last cut is encoded and appended without a trailing break.
                sb.Append(HttpUtility.HtmlEncode(value.Substring(start)));
                value = sb.ToString();
            }
            else
            {
                // The short path encodes only; for example, "a<b" becomes "a&lt;b".
                value = HttpUtility.HtmlEncode(value);
            }

            // An empty input encodes to an empty string. "&nbsp" is returned instead so the table
            // cell still renders.
            if (value == null || value.Length == 0)
            {
                value = "&nbsp";
            }

            return value;

        }

        /// <summary>Method to determines beginning of section.</summary>
        /// <param name="writer">The HTML writer.</param>
        /// <param name="sectionHeadline">The section headline.</param>
        /// <param name="internalLink">The internal link.</param>
        protected void OpenSection(HtmlTextWriter writer, string sectionHeadline, string internalLink)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (sectionHeadline == null)
            {
                throw new ArgumentNullException("sectionHeadline", "Value must not be null.");
            }
            if (internalLink == null)
            {
                throw new ArgumentNullException("internalLink", "Value must not be null.");
            }

            // The first row holds the section heading, in a cell spanning MaxCols columns.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            writer.RenderBeginTag(HtmlTextWriterTag.H2);
            // Queued after the H2 start, so the name lands on the A tag. This anchor is the target
            // of the jump links.
            writer.AddAttribute(HtmlTextWriterAttribute.Name, internalLink);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteLine(sectionHeadline);
            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.RenderEndTag();

            writer.RenderEndTag();

            // The second row's cell is left open for the section content; CloseSection closes it.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);

            // The open Td and Tr must be closed by CloseSection after the caller writes the
            // content.
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
        }

        /// <summary>Method to determines end of section.</summary>
        /// <param name="writer">the HTML writer.</param>
        /// <param name="addHRRow">True if a HR row should be added; otherwise, false.</param>
        protected void CloseSection(HtmlTextWriter writer, bool addHRRow)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            // Closes the content cell and row that OpenSection left open.
            writer.RenderEndTag();
            writer.RenderEndTag();

            // InternalRenderPlugIn always passes true, so each section ends with a rule row.
            if (addHRRow)
            {
                this.RenderHRRow(writer);
            }
        }
        #endregion
    }
}
