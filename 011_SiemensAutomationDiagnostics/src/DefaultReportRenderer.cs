using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Xml.XPath;
using Siemens.Automation.Diagnostics.Properties;
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    ///     class provides rendering functionality for the so called 'default' report
    /// </summary>
    /// <remarks>
    ///     supplies all methods to render a complete html report
    ///     <para>
    ///         <bold>default report</bold> stands for the html report which is grouped into several sections
    ///     </para>
    /// </remarks>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Needed for report implementation")]
    public class DefaultReportRenderer : IReportRendering
    {
        #region Fields

        private Collection<string> m_SectionIds;
        private Collection<string> m_SectionNames;
        public const string StyleSection = @"
h1{font-face:Siemens sans;font-size:12pt;color:#ffffff}
h2{font-face:Siemens sans;font-size:10pt;color:#00003f}
body,table{font-family:Siemens sans;font-size:8pt;color:#00003f}


#maintable{
height:100%;
width:100%;
border:0;
left:0px;
top:0px;}

#header{
background-color:#00003f;
text-align:left;
left:0px;
top:0px;
width:100%;
height:22px;
padding-top:18px;
padding-bottom:2px;
padding-left:10px;
padding-right:0px;}

#entry{
background-color:#b3c2e0;
padding-top:2px;
padding-bottom:2px;
padding-left:5px;
font-face:Siemens sans;
font-size:10pt;
color:#00003f;
width:160px;
cursor:pointer;}

#entryselected{
background-color:#b3c2e0;
padding-top:2px;
padding-bottom:2px;
padding-left:15px;
padding-right:5px;
font-face:Siemens sans;
font-size:10pt;
color:#ffffff;
width:160px;
cursor:pointer;}

#main{
height:100%;
background-color:#b3c2e0;
padding-top:30px;
padding-bottom:30px;
padding-left:30px;
padding-right:30px;}

a:link{color:#00003f;text-decoration:none}
a:visited{color:#00003f;text-decoration:none}
a:hover {color:#000000;text-decoration:none}
a:active{color:#000000;text-decoration:none}
";
        protected const string MaxCols = @"8";
        public const string Entry = @"entry";
        public const string EntrySelected = @"entryselected";
        public const string MainTable = @"maintable";
        public const string Header = @"header";
        public const string Main = @"main";
        private Collection<System.Drawing.Bitmap> m_Images;

        #endregion

        #region Properties
        /// <summary>
        /// Section ids double as element ids of the section divs and as arguments to show(). The
        /// list is built once per instance.
        /// </summary>
        protected Collection<string> SectionIds
        {
            get
            {
                if (m_SectionIds == null)
                {
                    // This order is also the menu order, and it must line up index by index with
                    // SectionNames.
                    m_SectionIds = new Collection<string>();
                    m_SectionIds.Add("Common");
                    m_SectionIds.Add("Tool");
                    m_SectionIds.Add("Product");
                    m_SectionIds.Add("Comment");
                    m_SectionIds.Add("ReportSummary");
                }
                return m_SectionIds;
            }
        }

        /// <summary>
        /// These are the menu labels for the ids in SectionIds, in the same order. RenderMenu finds
        /// the selected entry by comparing these strings, so two equal labels would both be marked
        /// selected.
        /// </summary>
        protected Collection<string> SectionNames
        {
            get
            {
                if (m_SectionNames == null)
                {
                    m_SectionNames = new Collection<string>();
                    m_SectionNames.Add(DefaultReportRendererResources.HeadingCommonData);
                    m_SectionNames.Add(DefaultReportRendererResources.HeadingToolData);
                    m_SectionNames.Add(DefaultReportRendererResources.HeadingProductData);
                    m_SectionNames.Add(DefaultReportRendererResources.HeadingUserComment);
                    m_SectionNames.Add(DefaultReportRendererResources.HeadingPlugInSummary);
                }
                return m_SectionNames;
            }
        }
        #endregion


        #region Members

        /// <summary>
        ///     returns a string which renders expanding sections for 'default' output
        /// </summary>
        /// <param name="sectionIds"> </param>
        /// <returns> a string of html code </returns>
        /// <remarks>
        ///     this method renders html output which groups output from called toolsets by
        ///     collapsible sections
        /// </remarks>
        public string GetPEScriptSection(Collection<string> sectionIds)
        {
            // show(id) does nothing when no element has that id. Otherwise it hides every listed
            // section and then shows the requested one.
            StringBuilder sb = new StringBuilder();
            sb.Append("function show (id){if (document.getElementById(id)){");
            if (sectionIds != null)
            {
                foreach (string id in sectionIds)
                {
                    // Ids are placed between single quotes in the script without escaping, so an
                    // id must not contain a quote or a backslash.
                    sb.Append("document.getElementById('");
                    sb.Append(id);
                    sb.Append("').style.display = \"none\";");
                }
            }
            // An empty display value restores the element's default display.
            sb.Append("document.getElementById(id).style.display = \"\";}}");
            // Collapse() toggles a sub-table. The click is traced up to the enclosing TH; if that
            // TH carries clickable='1', its '+' or '-' text is flipped and the element that
            // follows its row is hidden or shown.
            sb
                .Append(
                    @"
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

            // With a null or empty list, show() only reveals the target and hides nothing.
            return sb.ToString();
        }

        /// <summary>
        /// Gets a collection of Images, which are stored as Resource
        /// </summary>
        protected virtual Collection<System.Drawing.Bitmap> ImageResourceKeys
        {
            // The bitmaps are loaded from resources the first time and cached for the lifetime of
            // this instance. InternalRenderReport reads them by index 0, 1 and 2.
            get
            {
                if (m_Images == null)
                {
                    m_Images = new Collection<System.Drawing.Bitmap>();
                    m_Images.Add(DefaultReportRendererResources.Back);
                    m_Images.Add(DefaultReportRendererResources.Forward);
                    m_Images.Add(DefaultReportRendererResources.Print);
                }
                return m_Images;
            }
        }

        #endregion

        /// <summary>
        /// builds the cascading style sheet
        /// </summary>
        /// <returns>cascading style sheet as string</returns>
        protected virtual string InternalGetCssStyles()
        {
            StringBuilder sb = new StringBuilder();
            // The invariant culture keeps formatting independent of the machine that builds the
            // report.
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
            htmlWriter.WriteLine(StyleSection);
            htmlWriter.WriteLine();
            // Both writers are flushed before the builder is read; otherwise buffered text could
            // be missing from the result.
            htmlWriter.Flush();
            sw.Flush();
            return sb.ToString();
        }

        /// <summary>
        /// builds the script
        /// </summary>
        /// <returns>JavaScript as string</returns>
        protected virtual string InternalGetScripts()
        {
            StringBuilder sb = new StringBuilder();
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
            htmlWriter.WriteLine(GetPEScriptSection(SectionIds));
            htmlWriter.Flush();
            sw.Flush();
            return sb.ToString();
        }

        /// <summary>
        /// builds the html header with the product name as title
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>header</returns>
        protected virtual string InternalGetHtmlHeader(XPathNavigator navigator)
        {
            StringBuilder sb = new StringBuilder();
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Head);
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Title);
            string productName = null;
            // This moves the navigator it is given; callers pass a clone. Without a child or a
            // Product element the title falls back to the fixed text.
            if (navigator.MoveToFirstChild())
            {
                navigator = RenderingHelper.GetNavigator(navigator, "Product");
                if (navigator != null)
                {
                    // GetAttribute returns an empty string, not null, when the attribute is
                    // absent, so a Product element without Name still gives a prefix-only title.
                    productName = navigator.GetAttribute("Name", string.Empty);
                }
            }
            if (productName != null)
            {
                string titlePrefix = DefaultReportRendererResources.NT_HeadingProductTitlePrefix;
                htmlWriter.WriteLine(titlePrefix);
                htmlWriter.WriteLine(" ");
                // The product name comes from the data and is HTML-encoded before it goes into the
                // title.
                htmlWriter.WriteLine(HttpUtility.HtmlEncode(productName));
            }
            else
            {
                htmlWriter.WriteLine("Automation Diagnostics");
            }
            htmlWriter.RenderEndTag();
            // The meta tag is written as raw text inside head, after the title is closed.
            htmlWriter.WriteLine(@"<meta http-equiv=""Content-Type"" content=""text/html; charset=iso-8859-1""></meta>");
            htmlWriter.RenderEndTag();
            htmlWriter.WriteLine();
            htmlWriter.Flush();
            sw.Flush();
            return sb.ToString();
        }

        /// <summary>
        /// builds the html footer
        /// </summary>
        /// <returns>footer</returns>
        protected virtual string InternalGetHtmlFooter()
        {
            // The default footer is empty. Subclasses can override it; it is written on the main
            // page and the print page.
            return string.Empty;
        }

        /// <summary>
        /// renders the common data section
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        protected virtual string InternalRenderCommonData(XPathNavigator navigator)
        {
            // With a null navigator the result is an empty string; RenderCommonData passes null
            // through without checking.
            StringBuilder sb = new StringBuilder();
            if (navigator != null)
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
                string heading = DefaultReportRendererResources.HeadingCommonData;
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.H2);
                htmlWriter.WriteLine(heading);
                htmlWriter.RenderEndTag();
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Br);
                htmlWriter.RenderEndTag();
                // The table lists the attributes of the element the navigator is on, so the caller
                // decides which element that is.
                WriteTable(htmlWriter, navigator);
                htmlWriter.Flush();
                sw.Flush();
            }
            return sb.ToString();
        }

        /// <summary>
        /// renders the product data section
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        protected virtual string InternalRenderProduct(XPathNavigator navigator)
        {
            // This moves the caller's navigator to its first child. When there is no child or no
            // Product element, the whole section, heading included, is left out.
            if (navigator.MoveToFirstChild())
            {
                navigator = RenderingHelper.GetNavigator(navigator, "Product");
            }
            else
            {
                navigator = null;
            }
            StringBuilder sb = new StringBuilder();
            if (navigator != null)
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
                string heading = DefaultReportRendererResources.HeadingProductData;
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.H2);
                htmlWriter.WriteLine(heading);
                htmlWriter.RenderEndTag();
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Br);
                htmlWriter.RenderEndTag();
                WriteTable(htmlWriter, navigator);
                htmlWriter.Flush();
                sw.Flush();
            }
            return sb.ToString();
        }

        /// <summary>
        /// renders the tool data section
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        protected virtual string InternalRenderTool(XPathNavigator navigator)
        {
            // This works like the product section but looks for the Tool element; without it the
            // result is empty.
            if (navigator.MoveToFirstChild())
            {
                navigator = RenderingHelper.GetNavigator(navigator, "Tool");
            }
            else
            {
                navigator = null;
            }
            StringBuilder sb = new StringBuilder();
            if (navigator != null)
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
                string heading = DefaultReportRendererResources.HeadingToolData;
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.H2);
                htmlWriter.WriteLine(heading);
                htmlWriter.RenderEndTag();
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Br);
                htmlWriter.RenderEndTag();
                WriteTable(htmlWriter, navigator);
                htmlWriter.Flush();
                sw.Flush();
            }
            return sb.ToString();
        }

        /// <summary>
        /// renders the user comment section
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        protected virtual string InternalRenderComment(XPathNavigator navigator)
        {
            // Unlike the other sections, the heading is written even when there is no UserComment
            // element, so the comment page is never blank.
            if (navigator.MoveToFirstChild())
            {
                navigator = RenderingHelper.GetNavigator(navigator, "UserComment");
            }
            else
            {
                navigator = null;
            }
            StringBuilder sb = new StringBuilder();
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
            string heading = DefaultReportRendererResources.HeadingUserComment;
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.H2);
            htmlWriter.WriteLine(heading);
            htmlWriter.RenderEndTag();
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Br);
            htmlWriter.RenderEndTag();
            if (navigator != null)
            {
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Table);
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                // The comment text is user input and is HTML-encoded.
                htmlWriter.WriteLine(HttpUtility.HtmlEncode(navigator.Value));
                htmlWriter.RenderEndTag();
                htmlWriter.RenderEndTag();
                htmlWriter.RenderEndTag();
            }
            htmlWriter.Flush();
            sw.Flush();
            return sb.ToString();
        }

        /// <summary>
        /// renders the plug in summary with links to the plug in pages
        /// </summary>
        /// <param name="plugInUrls">urls for plugin</param>
        /// <param name="plugInNames">names for plugin</param>
        /// <returns>string of html output</returns>
        protected virtual string InternalRenderPlugIns(string[] plugInUrls, string[] plugInNames)
        {
            StringBuilder sb = new StringBuilder();
            // With no plug-ins the summary is empty, heading included. plugInNames must be at
            // least as long as plugInUrls, or the loop runs past its end.
            if (plugInUrls.Length != 0)
            {
                TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
                HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
                string heading = DefaultReportRendererResources.HeadingPlugInSummary;
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.H2);
                htmlWriter.WriteLine(heading);
                htmlWriter.RenderEndTag();
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Br);
                htmlWriter.RenderEndTag();
                WriteTableBegin(htmlWriter);
                for (int i = 0; i < plugInUrls.Length; i++)
                {
                    // The link text is written as given, without HTML encoding.
                    WriteLinkRow(htmlWriter, plugInUrls[i], plugInNames[i]);
                }
                WriteTableEnd(htmlWriter);
                htmlWriter.Flush();
                sw.Flush();
            }
            return sb.ToString();
        }

        /// <summary>
        /// renders the custom xml section
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        protected virtual string InternalRenderCustomXml(XPathNavigator navigator)
        {
            // The default custom section is empty; subclasses can override it.
            return string.Empty;
        }

        /// <summary>
        ///     post rendering method prints the generated output to file
        /// </summary>
        /// <param name="url"> full path to output file which is to be written </param>
        /// <param name="navigator">
        ///     an XPathNavigator to the data which is to be rendered
        ///     <para>
        ///         navigator must be located at 'Tool/Content' because data for common section accesses at
        ///         'Tool/Content/Product'
        ///     </para>
        /// </param>
        /// <param name="attachmentDirectory"> path to attachment files of called toolsets </param>
        /// <param name="plugInUrls"> url for link to plug in data </param>
        /// <param name="plugInNames"> names of called toolsets </param>
        /// <param name="plugInNavigators">
        ///     arrays of XPathNavigator which is to be used for accessing all data of a
        ///     called toolset
        ///     <para>
        ///         the order is same as order of plugInUrls and determines which navigator renderers
        ///         data of URL in array plugInUrls
        ///     </para>
        /// </param>
        /// <param name="plugInRenderers">
        ///     array of IPlugInRendering objects which supply rendering of plug in data
        ///     <para>
        ///         the order is same as order of plugInUrls and determines which renderer takes care
        ///         of rendering the data at the appropriate navigator
        ///     </para>
        /// </param>
        /// <param name="plugInWriters"> array of StreamWriters used for rendering the plugin data </param>
        /// <returns> a string of html output </returns>
        protected virtual string InternalRenderReport(
            XPathNavigator navigator,
            string url,
            string attachmentDirectory,
            string[] plugInUrls,
            string[] plugInNames,
            XPathNavigator[] plugInNavigators,
            IPlugInRendering[] plugInRenderers,
            StreamWriter[] plugInWriters)
        {
            // The three navigation images are saved into the report's own directory because the
            // pages refer to them by bare file name. Any existing files with those names are
            // overwritten.
            string destinationDirectory = Path.GetDirectoryName(url);
            Collection<System.Drawing.Bitmap> images = ImageResourceKeys;
            // The indexes follow the order in which ImageResourceKeys adds its images: 0 is back,
            // 1 is forward and 2 is print. An override that changes that order changes which
            // picture is saved under which name.
            images[0].Save(Path.Combine(destinationDirectory,DefaultReportRendererResources.NT_PictureBack));
            images[1].Save(Path.Combine(destinationDirectory, DefaultReportRendererResources.NT_PictureForward));
            images[2].Save(Path.Combine(destinationDirectory, DefaultReportRendererResources.NT_PicturePrint));
            // The printable copy of every plug-in is collected here during the plug-in loop. It is
            // written out later in the print file, after the main sections.
            StringBuilder sbPrint = new StringBuilder();

            // Each plug-in page links to its neighbours as a ring. With three plug-ins, page 0
            // points back to url 2 and forward to url 1, and page 2 points forward to url 0. With
            // a single plug-in both links point to its own page. With none the loop does not run.
            for (int i = 0, length = plugInNames.Length; i < length; i++)
            {
                string templateAbove = null;
                if (i >= 1)
                {
                    templateAbove = plugInUrls[i - 1];
                }
                else
                {
                    // The first page wraps around to the last url, so the back link never falls
                    // off the start of the array.
                    templateAbove = plugInUrls[plugInUrls.Length - 1];
                }

                string templateBelow = null;
                if (i < plugInUrls.Length - 1)
                {
                    templateBelow = plugInUrls[i + 1];
                }
                else
                {
                    // The last page wraps around to the first url.
                    templateBelow = plugInUrls[0];
                }
                // The writer, renderer and navigator are matched to the url by index. RenderReport
                // has already checked that all the arrays have the same length.
                StreamWriter plugInWriter = plugInWriters[i];
                IPlugInRendering plugInRenderer = plugInRenderers[i];
                XPathNavigator plugInNavigator = plugInNavigators[i];
                // Each render call gets a fresh clone, so a renderer that moves its navigator
                // cannot shift where the next call starts reading.
                string data = plugInRenderer.RenderPlugIn(
                    plugInNavigator.Clone(),
                    url,
                    plugInNames[i],
                    templateAbove,
                    templateBelow,
                    attachmentDirectory,
                    true,
                    true,
                    true,
                    true);
                plugInWriter.Write(data);

                // The plug-in name goes into the print markup as given, without HTML encoding.
                sbPrint.Append(@"<tr><td><hr></hr><h1>");
                sbPrint.Append(plugInNames[i]);
                sbPrint.Append("</h1></td></tr>");
                // The print copy repeats the parts of the plug-in page in a fixed order: plug-in
                // data, collected data, attachments, warnings, errors and custom data. Attachments
                // are rendered with the last flag false here, while the page call above passes
                // true.
                sbPrint.Append(plugInRenderer.RenderPlugInData(plugInNavigator.Clone()));
                sbPrint.Append(plugInRenderer.RenderData(plugInNavigator.Clone()));
                sbPrint.Append(plugInRenderer.RenderAttachments(plugInNavigator.Clone(), attachmentDirectory, false));
                sbPrint.Append(plugInRenderer.RenderWarnings(plugInNavigator.Clone()));
                sbPrint.Append(plugInRenderer.RenderError(plugInNavigator.Clone()));
                sbPrint.Append(plugInRenderer.RenderCustomXml(plugInNavigator.Clone()));
            }

            StringBuilder sb = new StringBuilder();
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);

            // The main page stacks one hidden div for each section. The show() script from
            // GetScripts displays one of them at a time, so a section id passed to RenderTopRow
            // must also appear in SectionIds for the menu and arrows to hide it again.
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Html);
            // The header and each section receive their own clone, because the section renderers
            // move the navigator they are given.
            htmlWriter.WriteLine(GetHtmlHeader(navigator.Clone()));
            // HasStyle and HasScript are always true in this class. The blocks stay guarded by
            // them so the interface contract is kept.
            if (HasStyle)
            {
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Style);
                htmlWriter.WriteLine(GetCssStyles());
                htmlWriter.RenderEndTag();
            }
            if (HasScript)
            {
                htmlWriter.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Script);
                htmlWriter.WriteLine(GetScripts());
                htmlWriter.RenderEndTag();
            }
            // AddAttribute is consumed by the next RenderBeginTag, so attributes must always be
            // added just before the tag they belong to.
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "9faed1");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Body);

            //heading
            string headline = DefaultReportRendererResources.NT_HeadingHeadline;
            // Only the first section is rendered visible; every other one starts with display:none
            // until show() is called.
            RenderTopRow(htmlWriter, headline, "Common", true);
            string selectedEntry = DefaultReportRendererResources.HeadingCommonData;
            RenderMenu(htmlWriter, SectionIds, SectionNames, selectedEntry);
            // This cell sits in the row that RenderTopRow leaves open, next to the menu cell. The
            // id links it to the #main style rule.
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top"); htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderCommonData(navigator.Clone()));
            htmlWriter.RenderEndTag();
            // The back and forward arrows form a ring over the five menu sections: Common, Tool,
            // Product, Comment, ReportSummary and back to Common. Change these ids together with
            // SectionIds.
            RenderBottomRow(htmlWriter, "ReportSummary", "Tool");

            RenderTopRow(htmlWriter, headline, "Tool", false);
            selectedEntry = DefaultReportRendererResources.HeadingToolData;
            RenderMenu(htmlWriter, SectionIds, SectionNames, selectedEntry);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderTool(navigator.Clone()));
            htmlWriter.RenderEndTag();
            RenderBottomRow(htmlWriter, "Common", "Product");

            RenderTopRow(htmlWriter, headline, "Product", false);
            selectedEntry = DefaultReportRendererResources.HeadingProductData;
            RenderMenu(htmlWriter, SectionIds, SectionNames, selectedEntry);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderProduct(navigator.Clone()));
            htmlWriter.RenderEndTag();
            RenderBottomRow(htmlWriter, "Tool", "Comment");

            RenderTopRow(htmlWriter, headline, "Comment", false);
            selectedEntry = DefaultReportRendererResources.HeadingUserComment;
            RenderMenu(htmlWriter, SectionIds, SectionNames, selectedEntry);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderComment(navigator.Clone()));
            htmlWriter.RenderEndTag();
            RenderBottomRow(htmlWriter, "Product", "ReportSummary");

            RenderTopRow(htmlWriter, headline, "ReportSummary", false);
            selectedEntry = DefaultReportRendererResources.HeadingPlugInSummary;
            RenderMenu(htmlWriter, SectionIds, SectionNames, selectedEntry);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderPlugIns(plugInUrls, plugInNames));
            htmlWriter.RenderEndTag();
            RenderBottomRow(htmlWriter, "Comment", "Common");

            // This section's id is not in SectionIds, and its heading is not in SectionNames, so
            // the menu marks no entry as selected while it is shown.
            RenderTopRow(htmlWriter, headline, "CustomXml", false);
            selectedEntry = DefaultReportRendererResources.HeadingCustomData;
            RenderMenu(htmlWriter, SectionIds, SectionNames, selectedEntry);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderCustomXml(navigator.Clone()));
            htmlWriter.RenderEndTag();
            RenderBottomRow(htmlWriter, "Comment", "Common");

            // The footer is written after the last section div but inside body.
            htmlWriter.WriteLine(GetHtmlFooter());

            // These two calls close body and then html, in that order.
            htmlWriter.RenderEndTag();
            htmlWriter.RenderEndTag();
            htmlWriter.Flush();
            sw.Flush();

            #region Printview
            // The print file name is derived from the report name. For a url ending in
            // "Report.html", the copy is written as "ReportPrint.html" in the same directory.
            string sDestinationDirectory = Path.GetDirectoryName(url);
            string printTargetFileName = Path.GetFileNameWithoutExtension(url);
            printTargetFileName = printTargetFileName + "Print";
            // ChangeExtension appends ".html" because the name at this point has no extension.
            printTargetFileName = Path.ChangeExtension(printTargetFileName, ".html");
            printTargetFileName = Path.Combine(sDestinationDirectory, printTargetFileName);
            // An existing print file is overwritten. The writer is closed below only if every step
            // before that succeeds.
            StreamWriter sttw = new StreamWriter(printTargetFileName);
            HtmlTextWriter htwPrint = new HtmlTextWriter(sttw);
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Html);
            htwPrint.Write(GetHtmlHeader(navigator.Clone()));
            // The script block repeats the page script so that the shared section markup still
            // finds show(). The print call runs as soon as the browser parses the script.
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Script);
            htwPrint.WriteLine(GetScripts());
            htwPrint.WriteLine("javascript:window.print()");
            htwPrint.RenderEndTag();
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Body);
            htwPrint.RenderBeginTag(HtmlTextWriterTag.H1);
            htwPrint.Write("Siemens Automation Diagnostics - Report Summary");
            htwPrint.RenderEndTag();
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Table);
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Tr);
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Td);
            // Each section sits in its own table row so that the printed copy shows all sections
            // one after another instead of as toggled divs.
            htwPrint.WriteLine(RenderCommonData(navigator.Clone()));
            htwPrint.RenderEndTag();
            htwPrint.RenderEndTag();
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Tr);
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Td);
            htwPrint.WriteLine(RenderTool(navigator.Clone()));
            htwPrint.RenderEndTag();
            htwPrint.RenderEndTag();
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Tr);
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Td);
            htwPrint.WriteLine(RenderProduct(navigator.Clone()));
            htwPrint.RenderEndTag();
            htwPrint.RenderEndTag();
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Tr);
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Td);
            htwPrint.WriteLine(RenderComment(navigator.Clone()));
            htwPrint.RenderEndTag();
            htwPrint.RenderEndTag();
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Tr);
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Td);
            htwPrint.WriteLine(RenderCustomXml(navigator.Clone()));
            htwPrint.RenderEndTag();
            htwPrint.RenderEndTag();

            // The plug-in markup gathered in the loop above is placed after the report sections.
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Tr);
            htwPrint.WriteLine(sbPrint.ToString());
            htwPrint.RenderEndTag();
            htwPrint.RenderBeginTag(HtmlTextWriterTag.Tr);
            htwPrint.WriteLine(GetHtmlFooter());
            htwPrint.RenderEndTag();
            // The last three end tags close table, body and html.
            htwPrint.RenderEndTag();
            htwPrint.RenderEndTag();
            htwPrint.RenderEndTag();
            htwPrint.Flush();
            sttw.Flush();
            htwPrint.Close();
            sttw.Close();
            #endregion

            // Only the main page is returned. The caller writes it, while the print copy and the
            // plug-in pages are written here as side effects.
            return sb.ToString();
        }


        /// <summary>
        ///     post rendering method prints the generated output to file - designed to use all
        ///     generated output in one single document
        /// </summary>
        /// <param name="navigator">
        ///     an XPathNavigator to the data which is to be rendered
        ///     <para>
        ///         navigator must be located at 'Tool/Content' because data for common section accesses at
        ///         'Tool/Content/Product'
        ///     </para>
        /// </param>
        /// <param name="destinationDirectory"> directory for the report </param>
        /// <param name="attachmentDirectory"> path to attachment files of called toolsets </param>
        /// <param name="plugInNames"> names of called toolsets </param>
        /// <param name="plugInNavigators">
        ///     arrays of XPathNavigator which is to be used for accessing all data of a
        ///     called toolset
        /// </param>
        /// <param name="plugInRenderers">
        ///     array of IPlugInRendering objects which supply rendering of plug in data
        ///     <para>
        ///         the order is same as order of plugInUrls and determines which renderer takes care
        ///         of rendering the data at the appropriate navigator
        ///     </para>
        /// </param>
        /// <returns> a string of html output </returns>
        /// <remarks>
        ///     method currently is not used because function of this method is not fully integrated
        ///     in main system application <see cref="IReportRendering.RenderReportInOne" />
        ///     <bold>not yet used and supported</bold>
        /// </remarks>
        protected virtual string InternalRenderReportInOne(
            XPathNavigator navigator,
            string destinationDirectory,
            string attachmentDirectory,
            string[] plugInNames,
            XPathNavigator[] plugInNavigators,
            IPlugInRendering[] plugInRenderers)
        {
            // This builds everything into one document with no menu and no navigation. Each
            // plug-in part is wrapped in a titled section only when its renderer returned text.
            StringBuilder sb = new StringBuilder();
            TextWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);

            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Html);
            htmlWriter.WriteLine(GetHtmlHeader(navigator.Clone()));
            if (HasStyle)
            {
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Style);
                htmlWriter.WriteLine(GetCssStyles());
                htmlWriter.RenderEndTag();
            }
            if (HasScript)
            {
                htmlWriter.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Script);
                htmlWriter.WriteLine(GetScripts());
                htmlWriter.RenderEndTag();
            }
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "9faed1");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Body);

            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderCommonData(navigator.Clone()));
            htmlWriter.RenderEndTag();

            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderTool(navigator.Clone()));
            htmlWriter.RenderEndTag();

            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderProduct(navigator.Clone()));
            htmlWriter.RenderEndTag();

            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderComment(navigator.Clone()));
            htmlWriter.RenderEndTag();

            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, Main);
            htmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlWriter.WriteLine(RenderCustomXml(navigator.Clone()));
            htmlWriter.RenderEndTag();

            // i holds the count and j is the index, so the loop runs once per plug-in name.
            for (int i = plugInNames.Length, j = 0; j < i; j++)
            {
                IPlugInRendering plugInRenderer = plugInRenderers[j];
                XPathNavigator plugInNavigator = plugInNavigators[j];

                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.Hr);
                htmlWriter.RenderEndTag();
                htmlWriter.RenderBeginTag(HtmlTextWriterTag.H1);
                htmlWriter.WriteLine(plugInNames[j]);
                htmlWriter.RenderEndTag();
                htmlWriter.RenderEndTag();
                htmlWriter.RenderEndTag();

                string s = plugInRenderer.RenderPlugInData(plugInNavigator.Clone());
                // A null or empty part adds no section, so no empty headings appear.
                if (s != null && s.Length > 0)
                {
                    // The headline also becomes the anchor name of the section.
                    OpenSection(htmlWriter, @"PlugIn Data", "PlugIn Data");
                    htmlWriter.WriteLine(s);
                    CloseSection(htmlWriter, true);
                }
                s = plugInRenderer.RenderData(plugInNavigator.Clone());
                if (s != null && s.Length > 0)
                {
                    OpenSection(htmlWriter, @"Collected Data", "Collected Data");
                    htmlWriter.WriteLine(s);
                    CloseSection(htmlWriter, true);
                }
                s = plugInRenderer.RenderAttachments(plugInNavigator.Clone(), attachmentDirectory, false);
                if (s != null && s.Length > 0)
                {
                    OpenSection(htmlWriter, @"Attachments", "Attachments");
                    htmlWriter.WriteLine(s);
                    CloseSection(htmlWriter, true);
                }
                s = plugInRenderer.RenderWarnings(plugInNavigator.Clone());
                if (s != null && s.Length > 0)
                {
                    OpenSection(htmlWriter, @"Warnings", "Warnings");
                    htmlWriter.WriteLine(s);
                    CloseSection(htmlWriter, true);
                }
                s = plugInRenderer.RenderError(plugInNavigator.Clone());
                if (s != null && s.Length > 0)
                {
                    OpenSection(htmlWriter, @"Error", "Error");
                    htmlWriter.WriteLine(s);
                    CloseSection(htmlWriter, true);
                }
                s = plugInRenderer.RenderCustomXml(plugInNavigator.Clone());
                if (s != null && s.Length > 0)
                {
                    OpenSection(htmlWriter, @"Custom Data", "Custom Data");
                    htmlWriter.WriteLine(s);
                    CloseSection(htmlWriter, true);
                }
            }

            htmlWriter.WriteLine(GetHtmlFooter());

            // These close body and then html.
            htmlWriter.RenderEndTag();
            htmlWriter.RenderEndTag();
            htmlWriter.Flush();
            sw.Flush();
            return sb.ToString();
        }

        #region IReportRendering Members

        /// <summary>
        ///     post rendering method prints the generated output to file
        /// </summary>
        /// <param name="url"> full path to output file which is to be written </param>
        /// <param name="navigator">
        ///     an XPathNavigator to the data which is to be rendered
        ///     <para>
        ///         navigator must be located at 'Tool/Content' because data for common section accesses at
        ///         'Tool/Content/Product'
        ///     </para>
        /// </param>
        /// <param name="attachmentDirectory"> path to attachment files of called toolsets </param>
        /// <param name="plugInUrls"> url for link to plug in data </param>
        /// <param name="plugInNames"> names of called toolsets </param>
        /// <param name="plugInNavigators">
        ///     arrays of XPathNavigator which is to be used for accessing all data of a
        ///     called toolset
        ///     <para>
        ///         the order is same as order of plugInUrls and determines which navigator renderers
        ///         data of URL in array plugInUrls
        ///     </para>
        /// </param>
        /// <param name="plugInRenderers">
        ///     array of IPlugInRendering objects which supply rendering of plug in data
        ///     <para>
        ///         the order is same as order of plugInUrls and determines which renderer takes care
        ///         of rendering the data at the appropriate navigator
        ///     </para>
        /// </param>
        /// <param name="plugInWriters"> array of StreamWriters used for rendering the plugin data </param>
        /// <returns> a string of html output </returns>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     if lenght of all arrays are not equal
        /// </exception>
        public string RenderReport(XPathNavigator navigator, string url, string attachmentDirectory, string[] plugInUrls, string[] plugInNames, XPathNavigator[] plugInNavigators, IPlugInRendering[] plugInRenderers, StreamWriter[] plugInWriters)
        {
            //check parameters
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator","Object must not be null.");
            }
            if (url == null)
            {
                throw new ArgumentNullException("url","Object must not be null.");
            }
            if (attachmentDirectory == null)
            {
                throw new ArgumentNullException("attachmentDirectory","Object must not be null.");
            }
            if (plugInUrls == null)
            {
                throw new ArgumentNullException("plugInUrls", "Object must not be null.");
            }
            if (plugInNames == null)
            {
                throw new ArgumentNullException("plugInNames", "Object must not be null.");
            }
            // All arrays are tied to plugInUrls by index, so every length must match it.
            if (plugInUrls.Length != plugInNames.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInNames array","plugInUrls");
            }
            if (plugInNavigators == null)
            {
                throw new ArgumentNullException("plugInNavigators","Object must not be null.");
            }
            if (plugInUrls.Length != plugInNavigators.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInNavigators array","plugInUrls");
            }
            if (plugInRenderers == null)
            {
                throw new ArgumentNullException("plugInRenderers","Object must not be null.");
            }
            if (plugInUrls.Length != plugInRenderers.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInRenderers array","plugInUrls");
            }
            if (plugInWriters == null)
            {
                throw new ArgumentNullException("plugInWriters","Object must not be null.");
            }
            if (plugInUrls.Length != plugInWriters.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInWriters array","plugInUrls");
            }

            // The checks here are the only ones; overrides of InternalRenderReport can assume
            // non-null arrays of equal length.
            return InternalRenderReport(navigator, url, attachmentDirectory, plugInUrls, plugInNames, plugInNavigators, plugInRenderers, plugInWriters);
        }


        /// <summary>
        ///     post rendering method prints the generated output to file - designed to use all
        ///     generated output in one single document
        /// </summary>
        /// <param name="navigator">
        ///     an XPathNavigator to the data which is to be rendered
        ///     <para>
        ///         navigator must be located at 'Tool/Content' because data for common section accesses at
        ///         'Tool/Content/Product'
        ///     </para>
        /// </param>
        /// <param name="destinationDirectory"> directory for the report </param>
        /// <param name="attachmentDirectory"> path to attachment files of called toolsets </param>
        /// <param name="plugInNames"> names of called toolsets </param>
        /// <param name="plugInNavigators">
        ///     arrays of XPathNavigator which is to be used for accessing all data of a
        ///     called toolset
        /// </param>
        /// <param name="plugInRenderers">
        ///     array of IPlugInRendering objects which supply rendering of plug in data
        ///     <para>
        ///         the order is same as order of plugInUrls and determines which renderer takes care
        ///         of rendering the data at the appropriate navigator
        ///     </para>
        /// </param>
        /// <returns> a string of html output </returns>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     if lenght of all arrays are not equal
        /// </exception>
        /// <remarks>
        ///     method currently is not used because function of this method is not fully integrated
        ///     in main system application <see cref="IReportRendering.RenderReportInOne" />
        ///     <bold>not yet used and supported</bold>
        /// </remarks>
        public string RenderReportInOne(XPathNavigator navigator, string destinationDirectory, string attachmentDirectory, string[] plugInNames, XPathNavigator[] plugInNavigators, IPlugInRendering[] plugInRenderers)
        {
            // Both arrays must match plugInNames by index.
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator","Object must not be null.");
            }
            if (attachmentDirectory == null)
            {
                throw new ArgumentNullException("attachmentDirectory","Object must not be null.");
            }
            if (plugInNames == null)
            {
                throw new ArgumentNullException("plugInNames","Object must not be null.");
            }
            if (plugInNavigators == null)
            {
                throw new ArgumentNullException("plugInNavigators","Object must not be null.");
            }
            if (plugInNames.Length != plugInNavigators.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInNavigators array","plugInNames");
            }
            if (plugInRenderers == null)
            {
                throw new ArgumentNullException("plugInRenderers","Object must not be null.");
            }
            if (plugInNames.Length != plugInRenderers.Length)
            {
                throw new ArgumentException("Length of array must be equal to length of plugInRenderers array","plugInNames");
            }

            return InternalRenderReportInOne(navigator, destinationDirectory, attachmentDirectory, plugInNames, plugInNavigators, plugInRenderers);
        }

        /// <summary>
        /// styles are being used
        /// </summary>
        public bool HasStyle
        {
            // A constant true, so the style block is always emitted.
            get { return true; }
        }

        /// <summary>
        /// script is being used
        /// </summary>
        public bool HasScript
        {
            get { return true; }
        }

        /// <summary>
        /// get cascading style sheet for renderer 
        /// </summary>
        /// <returns>cascading style sheet as string</returns>
        public string GetCssStyles()
        {
            return InternalGetCssStyles();
        }

        /// <summary>
        /// get script for renderer
        /// </summary>
        /// <returns>JavaScriptas string</returns>
        public string GetScripts()
        {
            return InternalGetScripts();
        }

        /// <summary>
        /// get header for renderer
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>header</returns>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        public string GetHtmlHeader(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator","Object must not be null.");
            }
            return InternalGetHtmlHeader(navigator);
        }

        /// <summary>
        /// get footer for renderer
        /// </summary>
        /// <returns>footer</returns>
        public string GetHtmlFooter()
        {
            return InternalGetHtmlFooter();
        }


        /// <summary>
        /// render common data section default
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        public string RenderCommonData(XPathNavigator navigator)
        {
            // This is the one section entry point without a null check; a null navigator yields an
            // empty string.
            return InternalRenderCommonData(navigator);
        }


        /// <summary>
        /// render product data section default
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        public string RenderProduct(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator","Object must not be null.");
            }
            return InternalRenderProduct(navigator);
        }

        /// <summary>
        /// render tool data section default
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        public string RenderTool(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator","Object must not be null.");
            }
            return InternalRenderTool(navigator);
        }

        /// <summary>
        /// render custom xml section default
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        public string RenderCustomXml(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator","Object must not be null.");
            }
            return InternalRenderCustomXml(navigator);
        }

        /// <summary>
        /// render comment section default
        /// </summary>
        /// <param name="navigator">XPathNavigator</param>
        /// <returns>string of html output</returns>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        public string RenderComment(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator","Object must not be null.");
            }
            return InternalRenderComment(navigator);
        }


        /// <summary>
        /// render plugin data
        /// </summary>
        /// <param name="plugInUrls">urls for plugin</param>
        /// <param name="plugInNames">names for plugin</param>
        /// <returns>string of html output</returns>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        public string RenderPlugIns(string[] plugInUrls, string[] plugInNames)
        {
            // Only plugInUrls is checked here. plugInNames is indexed in step with it and must not
            // be shorter.
            if (plugInUrls == null)
            {
                throw new ArgumentNullException("plugInUrls","Object must not be null.");
            }

            return InternalRenderPlugIns(plugInUrls, plugInNames);
        }

        #endregion

        /// <summary>
        /// opens a section
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        /// <param name="sectionHeadline">head of section</param>
        /// <param name="internalLink">internal link</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        protected void OpenSection(HtmlTextWriter writer, string sectionHeadline, string internalLink)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer","Value must not be null.");
            }
            if (sectionHeadline == null)
            {
                throw new ArgumentNullException("sectionHeadline","Value must not be null.");
            }
            if (internalLink == null)
            {
                throw new ArgumentNullException("internalLink","Value must not be null.");
            }

            // This leaves a row and a cell open. CloseSection must be called once for each
            // OpenSection to close them.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            // The span of 8 matches MaxCols, so the section spans the full width of an
            // eight-column table.
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderBeginTag(HtmlTextWriterTag.H2);
            // This attribute is consumed by the anchor tag, not by the H2 opened just before.
            writer.AddAttribute(HtmlTextWriterAttribute.Name, internalLink);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteLine(sectionHeadline);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
        }


        /// <summary>
        /// closes section
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        /// <param name="addHRRow">decides wether a horizontal line should be added</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        protected void CloseSection(HtmlTextWriter writer, bool addHRRow)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer","Value must not be null.");
            }

            // This closes the cell and row left open by OpenSection.
            writer.RenderEndTag();
            writer.RenderEndTag();
            if (addHRRow)
            {
                RenderHRRow(writer);
            }
        }


        /// <summary>
        /// renders Horizontal Line
        /// </summary>
        /// <param name="writer">html text writer</param>
        protected void RenderHRRow(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            // The height attribute is consumed by the row tag that follows.
            writer.AddAttribute(HtmlTextWriterAttribute.Height, @"3");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Width, @"100%");
            writer.AddAttribute(HtmlTextWriterAttribute.Valign, @"top");
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, MaxCols);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.WriteLine(@"<hr color=""#FFFFFF""></hr>");
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// renders top row
        /// </summary>
        /// <param name="writer">html text writer</param>
        protected void RenderTopRow(HtmlTextWriter writer, string headline, string id, bool initialDisplay)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id", "Value must not be null.");
            }
            if (headline == null)
            {
                throw new ArgumentNullException("headline", "Value must not be null.");
            }

            // The id is the one show() looks up, so it must be unique in the page.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, id);
            if (!initialDisplay)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Style, "display:none");
            }
            // The div, the table and a row are left open here. RenderBottomRow closes them, and
            // the menu and main cell go in between.
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, MainTable);
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
           
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "2");
            writer.AddAttribute(HtmlTextWriterAttribute.Height, "33");
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
            // This id is consumed by the div below, not by the TH opened above.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, Header);
            
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderBeginTag(HtmlTextWriterTag.H1);
            // The name attribute is consumed by the anchor, not by the H1.
            writer.AddAttribute(HtmlTextWriterAttribute.Name, "DocBegin");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteLine(headline);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            // This row stays open for the menu cell and the main cell.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
        }

        /// <summary>
        /// renders bottom row
        /// </summary>
        /// <param name="writer">html text writer</param>
        protected void RenderBottomRow(HtmlTextWriter writer, string previousId, string nextId)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (previousId == null)
            {
                throw new ArgumentNullException("previousId", "Value must not be null.");
            }
            if (nextId == null)
            {
                throw new ArgumentNullException("nextId", "Value must not be null.");
            }

            // This closes the content row opened by RenderTopRow.
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "150");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // Width and border are consumed by the nested table.
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0"); 
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Style, "text-align:left;padding-bottom:10px;");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderBeginTag(HtmlTextWriterTag.H2);
            writer.WriteLine(@"&copy;&nbsp;");
            string link = DefaultReportRendererResources.NT_VendorLink;
            string text = DefaultReportRendererResources.NT_HeadingVendor;
            writer.AddAttribute(HtmlTextWriterAttribute.Href, link);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteLine(text);
            writer.RenderEndTag();
            // The year is taken from the UTC clock at render time.
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "&nbsp;{0}&nbsp;&nbsp;", DateTime.UtcNow.Year));
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Style, "text-align:right;padding-bottom:10px;");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // The arrows call show() with the neighbouring section ids, so those ids must exist as
            // section divs.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, string.Format(CultureInfo.InvariantCulture, "javascript:show('{0}')",previousId));
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, DefaultReportRendererResources.NT_PictureBack);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.WriteLine("&nbsp");
            writer.AddAttribute(HtmlTextWriterAttribute.Href, string.Format(CultureInfo.InvariantCulture, "javascript:show('{0}')",nextId));
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, DefaultReportRendererResources.NT_PictureForward);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            // end table part
            writer.RenderEndTag(); writer.RenderEndTag();
            // end header part
            writer.RenderEndTag(); writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// write table
        /// </summary>
        /// <param name="writer">html text writer object</param>
        /// <param name="navigator">XPathnavigator</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        protected void WriteTable(HtmlTextWriter writer, XPathNavigator navigator)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }

            // This test always passes after the checks above.
            if (navigator != null)
            {
                WriteTableBegin(writer);
                // Only attributes are listed, one row each, in document order. Child elements are
                // not shown. The navigator is left on the last attribute.
                if (navigator.MoveToFirstAttribute())
                {
                    do
                    {
                        WriteRow(writer, navigator.Name, navigator.Value);
                    } while (navigator.MoveToNextAttribute());
                }
                WriteTableEnd(writer);
            }
        }

        /// <summary>
        /// Write html table begin
        /// </summary>
        /// <param name="writer">html text writer object</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        protected void WriteTableBegin(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            // Attributes must precede RenderBeginTag so that they are consumed by the table.
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            writer.AddAttribute(HtmlTextWriterAttribute.Bordercolor, "#FFFFFF");
            writer.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "#e3e9f4");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "2px");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
        }

        /// <summary>
        /// Write html table end
        /// </summary>
        /// <param name="writer">html text writer object</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        protected void WriteTableEnd(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            writer.RenderEndTag();
        }

        /// <summary>
        /// Write html table row
        /// </summary>
        /// <param name="writer">html text writer object</param>
        /// <param name="name">first column</param>
        /// <param name="value">second column</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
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
            
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "30%");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // The name and value both come from the data and are HTML-encoded.
            writer.WriteLine(HttpUtility.HtmlEncode(name));
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            if (value != null && value.Length > 0)
            {
                writer.WriteLine(HttpUtility.HtmlEncode(value));
            }
            else
            {
                // An empty value still fills the cell so that its border is drawn.
                writer.WriteLine(@"&nbsp");
            }
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// Write html table row for link
        /// </summary>
        /// <param name="writer">html text writer object</param>
        /// <param name="url">link url</param>
        /// <param name="value">link text</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        protected void WriteLinkRow(HtmlTextWriter writer, string url, string value)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }
            if (url == null)
            {
                throw new ArgumentNullException("url", "Value must not be null.");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value must not be null.");
            }

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // The url is used as given as the link target.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteLine(value);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// method renders html menu
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        /// <param name="ids">id to a menu entry</param>
        /// <param name="entries">a menu entry</param>
        /// <param name="selectedEntry">the menu entry which is selected</param>
        /// <exception cref="ArgumentNullException">
        ///     if any parameter is a null reference
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     if length of arrays are not equal
        /// </exception>
        protected void RenderMenu(HtmlTextWriter writer, Collection<string> ids, Collection<string> entries, string selectedEntry)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer","Value must not be null.");
            }
            if (ids == null)
            {
                throw new ArgumentNullException("ids","Value must not be null.");
            }
            if (entries == null)
            {
                throw new ArgumentNullException("entries","Value must not be null.");
            }
            // Labels and ids are paired by index, so the counts must match.
            if (ids.Count != entries.Count)
            {
                throw new ArgumentException("Length of arrays must be equal.", "entries+ids");
            }
            if (selectedEntry == null)
            {
                throw new ArgumentNullException("selectedEntry","Value must not be null.");
            }

            // TABLE Menu
            writer.AddAttribute(HtmlTextWriterAttribute.Width, "150");
            writer.AddAttribute(HtmlTextWriterAttribute.Height, "250");
            writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // Row 0 (Top)
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Br);
            writer.RenderEndTag();
            writer.RenderEndTag();

            // Menu
            for (int j = ids.Count, i = 0; i < j; i++)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                string label = entries[i];
                string id = ids[i];
                // The id is placed inside quotes in script unescaped, so it must not contain a
                // quote.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:show('" + id + "')");
                writer.RenderBeginTag(HtmlTextWriterTag.A);


                // The selection is found by comparing label text, not ids.
                if (label != selectedEntry)
                {
                    // This id is consumed by the cell, not the link, and selects the #entry or
                    // #entryselected style.
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, Entry);
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, EntrySelected);
                }

                writer.RenderBeginTag(HtmlTextWriterTag.Td);

                // Nobreak
                writer.RenderBeginTag(HtmlTextWriterTag.Nobr);

                // Entry Bold
                writer.RenderBeginTag(HtmlTextWriterTag.B);
                writer.WriteLine(label);
                writer.RenderEndTag();

                // Nobreak
                writer.RenderEndTag();

                writer.RenderEndTag();

                writer.RenderEndTag();

                writer.RenderEndTag();
            }

            // Print Entry
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // The print link uses a fixed file name, not the name derived in InternalRenderReport.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "ErrorReportPrint.html");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, DefaultReportRendererResources.NT_PicturePrint);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            string text = DefaultReportRendererResources.HeadingPrintReport;
            writer.WriteLine(text);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();

            // END TABLE Menu
            writer.RenderEndTag();
        }
    }
}
