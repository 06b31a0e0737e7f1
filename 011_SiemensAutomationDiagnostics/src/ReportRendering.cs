namespace Siemens.Automation.Diagnostics
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Reflection;
    using System.Xml.XPath;
    using System.Xml.Schema;

    /// <summary>
    /// The class provides rendering functionality for the error report.
    /// </summary>
    public static class ReportRendering
    {
        /// <summary>
        ///  HTML file extension.
        /// </summary>
        private const string m_HtmlExtension = ".html";

        /// <summary>
        ///  PlugIn filename without extension
        /// </summary>
        private const string m_PlugInFileName = "PlugIn";

        /// <summary>
        /// Creates HTML report and plugin files based on a given xml report.
        /// </summary>
        /// <param name="targetDirectory">The directory where the HTML files are stored.</param>
        /// <param name="attachmentDirectory">The directory where the attachments of the report are stored.</param>
        /// <param name="reportFile">The error report, which is rendered in HTML files.</param>
        /// <param name="reportHtmlFileName">The filename of the main HTML file.</param>
        /// <param name="renderAllInOne">True if all is rendered into one file, false otherwise.</param>
        /// <returns>An Array with HTML filenames.</returns>
        public static string[] CreateHtmlFiles(string targetDirectory, string attachmentDirectory, string reportFile, string reportHtmlFileName, bool renderAllInOne)
        {
            // Parameter check
            if (targetDirectory == null)
            {
                throw new ArgumentNullException("targetDirectory", "Object must not be null.");
            }

            if (targetDirectory.Length == 0)
            {
                throw new ArgumentException("String must not be empty", "targetDirectory");
            }

            if (attachmentDirectory == null)
            {
                throw new ArgumentNullException("attachmentDirectory", "Object must not be null.");
            }

            if (attachmentDirectory.Length == 0)
            {
                throw new ArgumentException("String must not be empty", "attachmentDirectory");
            }

            if (reportFile == null)
            {
                throw new ArgumentNullException("reportFile", "Object must not be null.");
            }

            if (reportFile.Length == 0)
            {
                throw new ArgumentException("String must not be empty", "reportFile");
            }

            if (reportHtmlFileName == null)
            {
                throw new ArgumentNullException("reportHtmlFileName", "Object must not be null.");
            }

            if (reportHtmlFileName.Length == 0)
            {
                throw new ArgumentException("String must not be empty", "reportHtmlFileName");
            }

            XmlDocument errorReportDoc = new XmlDocument();

            // The flag is static and shared by every call. It is reset here and cleared by the
            // validation handler.
            s_ValidXml = true;

            // read orginal xml document
            XmlTextReader txtReader = new XmlTextReader(reportFile);
            // DTD processing is prohibited and there is no resolver, so loading the report never
            // fetches external DTDs, entities or documents.
            txtReader.DtdProcessing = DtdProcessing.Prohibit;
            txtReader.XmlResolver = null;

            // set up validation handlers and create a validating reader
            XmlReaderSettings settings = new XmlReaderSettings();
            // With a handler attached, schema errors are reported to it instead of being thrown,
            // and loading continues. Errors in XML syntax still throw XmlException from Load.
            settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);

            settings.ValidationType = ValidationType.Schema;

            // load report schema
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Siemens.Automation.Diagnostics.Automation-Diagnostics-Report-v1.0.xsd");

            // The schema comes from an embedded resource, so validation does not depend on files
            // next to the report.
            settings.Schemas.Add("http://www.siemens.com/Automation/2004/09/Diagnostics/Report", new XmlTextReader(stream));

            XmlReader validator = XmlReader.Create(txtReader, settings);

            errorReportDoc.Load(validator);

            // Closing the validating reader does not close the reader it wraps, because
            // XmlReaderSettings.CloseInput is false by default. That is why both are closed.
            validator.Close();

            txtReader.Close();

            // The whole document has already been loaded. Any validation event seen during the
            // load rejects it here.
            if (s_ValidXml == false)
            {
                throw new ArgumentException("The given report file is not wellformed or does not match the schema.", reportFile);
            }

            XmlNamespaceManager nsManager = new XmlNamespaceManager(errorReportDoc.NameTable);

            // default namespace
            nsManager.AddNamespace("adr", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
            // The root must be ErrorReport with a Report child, both in the report namespace; any
            // other shape throws below.
            XmlElement reportNode = (XmlElement)errorReportDoc.SelectSingleNode("adr:ErrorReport/adr:Report", nsManager);

            if (reportNode == null)
            {
                throw new ArgumentException("There is no report node in the given report file.", reportFile);
            }

            // create HTML files based on report node
            string[] renderedFiles = InternalCreateHtmlFiles(targetDirectory, attachmentDirectory, reportNode, reportHtmlFileName, renderAllInOne);

            // make paths of the HTML report absolute.
            for (int i = 0; i < renderedFiles.Length; i++)
            {
                // Path.Combine returns a rooted second argument unchanged. The plugin entries
                // already hold full paths, so only the main file name at index 0 is changed here.
                renderedFiles[i] = Path.Combine(targetDirectory, renderedFiles[i]);
            }

            return renderedFiles;
        }

        /// <summary>
        ///  Handles validation events. The sender argument is determined by the sender
        ///  of the event. The ValidationEventArgs provides the event data.
        /// </summary>
        /// <param name="sender">The object that sent this event.</param>
        /// <param name="e">Event data for the current Schema error.</param>
        private static void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // Every event that reaches the handler marks the report invalid, whatever its
            // severity. The message is logged so all problems of one load are recorded.
            string message = e.Message;
            EventLogHelper.WriteInformation(message);
            s_ValidXml = false;
        }

        /// <summary>
        /// Creates HTML report and plugin files based on a given report node.
        /// </summary>
        /// <param name="targetDirectory">The directory where the HTML files are stored.</param>
        /// <param name="attachmentDirectory">The directory where the attachments of the report are stored.</param>
        /// <param name="reportNode">The report node, which is rendered in HTML files (primarily for unit testing).</param>
        /// <param name="reportHtmlFileName">The filename of the main HTML file.</param>
        /// <param name="renderAllInOne">True if all is rendered into one file, false otherwise.</param>
        /// <returns>An Array with HTML filenames.</returns>
        internal static string[] InternalCreateHtmlFiles(string targetDirectory, string attachmentDirectory, XmlElement reportNode, string reportHtmlFileName, bool renderAllInOne)
        {
            // default namespace
            XmlNamespaceManager nsManager = new XmlNamespaceManager(reportNode.OwnerDocument.NameTable);
            nsManager.AddNamespace("adr", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
            // The second mapping for "adr" replaces the first, so the queries use the namespace of
            // reportNode. This lets nodes from another namespace be passed in directly.
            nsManager.AddNamespace("adr", reportNode.NamespaceURI);

            // select possible plugin files
            XmlNodeList plugins = reportNode.SelectNodes("adr:PlugIns/*", nsManager);

            string[] result = null;
            // An empty plugin list still gives a one-entry result holding only the main file.
            if (plugins != null)
            {
                // Index 0 is the main file, and index i+1 belongs to plugin i.
                result = new string[plugins.Count + 1];

                // Create path to main html file.
                string mainFile = Path.Combine(targetDirectory, reportHtmlFileName);
                // This entry is the bare file name; the plugin entries below are full paths.
                result[0] = reportHtmlFileName;

                // Use arrays, because we need them in both cases below.
                string[] htmlPlugInFileNames = new string[plugins.Count];
                string[] htmlPlugInDisplayNames = new string[plugins.Count];
                XPathNavigator[] navigator = new XPathNavigator[plugins.Count];
                IPlugInRendering[] pir = new IPlugInRendering[plugins.Count];
                StreamWriter[] htmlPlugInFiles = new StreamWriter[plugins.Count];

                // for each plugin
                for (int i = 0; i < plugins.Count; i++)
                {
                    XmlElement plugIn = (XmlElement)plugins[i];

                    // Creation of new HTML report plugin filenames.
                    string filename = m_PlugInFileName + i + m_HtmlExtension;
                    string htmlFile = Path.Combine(targetDirectory, filename);
                    result[i + 1] = htmlFile;

                    // Get customer plugin renderer
                    IPlugInRendering pluginRendering = GetPlugInRenderer(plugIn);

                    // position navigator on current plugin (avoid processing comments)
                    XPathNavigator currentPlugIn = plugIn.CreateNavigator();

                    // The file is truncated and written as UTF-8. The writers stay open until
                    // after the main report is written, because RenderReport receives them.
                    htmlPlugInFiles[i] = new StreamWriter(htmlFile, false, System.Text.Encoding.UTF8);
                    htmlPlugInFileNames[i] = filename;
                    htmlPlugInDisplayNames[i] = GetDisplayName(plugIn);
                    navigator[i] = currentPlugIn;
                    pir[i] = pluginRendering;
                } // end for each plugin

                // report file html report
                StreamWriter report = new StreamWriter(mainFile);
                // RenderReportInOne receives no writers, so in this mode the plugin files are
                // created empty but are still returned.
                if (renderAllInOne)
                {
                    XPathNavigator reportNavigator = reportNode.CreateNavigator();
                    IReportRendering repRenderer = GetReportRenderer(reportNode);
                    // Clone gives the renderer its own cursor over the report.
                    report.Write(repRenderer.RenderReportInOne(reportNavigator.Clone(), targetDirectory, attachmentDirectory, htmlPlugInDisplayNames, navigator, pir));
                }
                else
                {
                    // report html
                    XPathNavigator reportNavigator = reportNode.CreateNavigator();
                    IReportRendering repRenderer = GetReportRenderer(reportNode);
                    // This mode gets the main file name, so the renderer can link to the plugin
                    // file names.
                    report.Write(repRenderer.RenderReport(reportNavigator.Clone(), reportHtmlFileName, attachmentDirectory, htmlPlugInFileNames, htmlPlugInDisplayNames, navigator, pir, htmlPlugInFiles));
                }

                report.Flush();
                report.Close();

                // close plugin html file stream
                for (int i = 0; i < plugins.Count; i++)
                {
                    // The plugin files are closed only after the main report, so anything the
                    // renderer wrote through them is flushed.
                    htmlPlugInFiles[i].Flush();
                    htmlPlugInFiles[i].Close();
                }
            }
            else
            {
                result = new string[0];
            }

            return result;
        }

        /// <summary>
        /// This static method gets the display name of a plugIn (primarily for unit testing).
        /// </summary>
        /// <param name="plugIn">The plugIn element.</param>
        /// <returns>The display name of the plugIn.</returns>
        internal static string GetDisplayName(XmlElement plugIn)
        {
            // The display name stays empty when the attributes are missing or the created object
            // is not an IPlugInDescription. The class name is used only when an exception occurs.
            string displayName = string.Empty;
            string className = string.Empty, assemblyName = string.Empty;

            try
            {
                // try to instantiate plug-in's DisplayName
                className = plugIn.GetAttribute("ClassName");
                assemblyName = plugIn.GetAttribute("AssemblyName");
                if (className != null && className.Length > 0 && assemblyName != null && assemblyName.Length > 0)
                {
                    // A relative assembly name is resolved against the current directory.
                    Assembly newAssembly = Assembly.LoadFrom(Path.GetFullPath(assemblyName));
                    // CreateInstance returns null for an unknown type, which gives an empty
                    // display name without an exception.
                    IPlugInDescription pd = newAssembly.CreateInstance(className) as IPlugInDescription;
                    if (pd != null)
                    {
                        displayName = pd.DisplayName;
                    }
                }
            }
            catch (Exception ex)
            {
                // fall back to the class name of the plugin
                displayName = className;
                // Load and creation errors are logged and do not reach the caller.
                EventLogHelper.WriteError("Error in GetDisplayName.", ex);
            }

            return displayName;
        }

        /// <summary>
        /// This static method gets the report renderer. If it is not possible to create
        /// the renderer defined in the report node, a default report rendering is returned.
        /// In this case the report node is modified.
        /// </summary>
        /// <param name="reportNode">The current report node.</param>
        /// <returns>The report renderer.</returns>
        internal static IReportRendering GetReportRenderer(XmlElement reportNode)
        {
            IReportRendering reportRenderer = null;
            string renderClassName = null;
            string renderAssemblyName = null;
            try
            {
                // try to instantiate plug-in's HTML renderer
                renderClassName = reportNode.GetAttribute("RenderClassName");
                renderAssemblyName = reportNode.GetAttribute("RenderAssemblyName");
                if (renderClassName != null && renderAssemblyName != null && renderClassName.Length > 0 && renderAssemblyName.Length > 0)
                {
                    // The assembly name is passed as it stands, so a relative name is resolved by
                    // LoadFrom.
                    Assembly newAssembly = Assembly.LoadFrom(renderAssemblyName);
                    reportRenderer = newAssembly.CreateInstance(renderClassName) as IReportRendering;
                }
            }
            catch (Exception)
            {
                // Only exceptions are logged. An object of the wrong type becomes null through the
                // as cast, without a warning, and also gets the default.
                EventLogHelper.WriteWarning("(ReportRenderer Path = " + renderAssemblyName + ", Type = " + renderClassName + "): Creation of IReportRendering failed!");
            }

            // If there is no report renderer defined in the report node, we automatically
            // generate the node to enable the patching of the default renderer.
            // If the default renderer is also not working, the renderer object will stay null.
            if (reportRenderer == null)
            {
                // The fallback changes the loaded report document, so the element then names the
                // default renderer next to this assembly.
                reportNode.SetAttribute("RenderClassName", "Siemens.Automation.Diagnostics.DefaultReportRenderer");
                reportNode.SetAttribute("RenderAssemblyName", Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Siemens.Automation.Diagnostics.Implementation.dll"));

                // The returned renderer is never null.
                reportRenderer = new DefaultReportRenderer();
            }

            return reportRenderer;
        }

        /// <summary>
        /// This static method gets a plugin renderer. If it is not possible to create
        /// a renderer defined in a PlugIn node, a default plugin rendering is returned.
        /// </summary>
        /// <param name="plugIn">The current PlugIn node.</param>
        /// <returns>The PlugIn renderer.</returns>
        internal static IPlugInRendering GetPlugInRenderer(XmlElement plugIn)
        {
            IPlugInRendering pluginRendering = null;

            string renderClassName = null;
            string assemblyName = null;

            try
            {
                // try to instantiate plug-in's HTML renderer
                renderClassName = plugIn.GetAttribute("RenderClassName");
                assemblyName = plugIn.GetAttribute("RenderAssemblyName");
                if (renderClassName != null && assemblyName != null && renderClassName.Length > 0 && assemblyName.Length > 0)
                {
                    Assembly newAssembly = Assembly.LoadFrom(assemblyName);
                    pluginRendering = newAssembly.CreateInstance(renderClassName) as IPlugInRendering;
                }
            }
            catch (Exception ex)
            {
                // Plugin renderer failures are logged as errors, while report renderer failures
                // are logged only as warnings.
                EventLogHelper.WriteError("(PlugInRenderer Path = " + assemblyName + ", Type = " + renderClassName + "): Creation of IPlugInRendering failed!", ex);
            }

            // If there is no plugin renderer defined in the PlugIn node, we automatically
            // generate the node to enable the patching of the default renderer.
            // If the default renderer is also not working, the renderer will stay null.
            if (pluginRendering == null)
            {
                // This changes the PlugIn element in the loaded document, as the report fallback
                // does.
                plugIn.SetAttribute("RenderClassName", "Siemens.Automation.Diagnostics.DefaultPlugInRenderer");
                plugIn.SetAttribute("RenderAssemblyName", Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Siemens.Automation.Diagnostics.Implementation.dll"));
                pluginRendering = new DefaultPlugInRenderer();
            }

            // The returned renderer is never null.
            return pluginRendering;
        }

        #region private members

        /// <summary>
        /// is xml file valid to the schema?
        /// </summary>
        private static bool s_ValidXml = true;
        #endregion
    }

}
