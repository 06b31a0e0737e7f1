/*
 * Appends one entry per report to an XML logbook named ErrorReports.xml. The existing logbook is
 * loaded with schema validation from the report's base folder, or else from the temp folder, and a
 * new empty logbook is started when neither loads cleanly. An Entry holding Report and Product
 * elements is added, and the file is saved to the base folder, falling back to the temp folder.
 * Validation results pass through a static flag shared by the loader and its validation callback.
 */
using System.Xml;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Schema;
using System;
using System.Globalization;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Adds Entries to the reports log file
    /// </summary>
    internal static class LogFileWriter
    {
        public const string LogFileName  = "ErrorReports.xml";

        /// <summary>
        /// Load, append, then save. The entry always goes under the document element, which
        /// GetLogFile guarantees exists.
        /// </summary>
        public static void AppendLogFileEntry(Report report)
        {
            XmlDocument logFile = GetLogFile(report);

            AppendEntry(logFile.DocumentElement, report);

            SaveLogFile(logFile, report);
        }

        private static XmlDocument GetLogFile(Report report)
        {
            XmlDocument document = new XmlDocument();

            string filePath = null;

            bool result = false;

            try
            {
                filePath = Path.Combine(report.BaseFolder, LogFileName);
            
                // The base-folder copy is tried first. The temp-folder copy is only consulted when
                // it is missing or fails validation.
                result = ValidateLogfile(document, filePath);

                if (!result)
                {
                    filePath = Path.Combine(Path.GetTempPath(), LogFileName);
                
                    result = ValidateLogfile(document, filePath);
                }

                // Neither copy loaded cleanly, so a new Logbook root element is created. Any
                // earlier entries are then absent from what gets saved.
                if (!result)
                {
                    XmlElement logbook = document.CreateElement("Logbook", "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportLog");

                    document.AppendChild(logbook);

                    logbook.SetAttribute("xmlns:xsi", "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportLog");
                }
            }
            catch (Exception exception)
            {
                EventLogHelper.WriteError("Error opening the ErrorReports.xml file!", exception);

                // Any exception while loading discards whatever was read and starts a fresh, empty
                // logbook, so appending never fails for lack of a root.
                document = new XmlDocument();

                XmlElement logbook = document.CreateElement("Logbook", "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportLog");

                document.AppendChild(logbook);

                logbook.SetAttribute("xmlns:xsi", "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportLog");
            }

            return document;
        }

        private static void AppendEntry(XmlNode rootNode, Report report)
        {
            XmlElement entry = rootNode.OwnerDocument.CreateElement("Entry", "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportLog");

            rootNode.AppendChild(entry);

            XmlElement reportXml = rootNode.OwnerDocument.CreateElement("Report", "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportLog");

            entry.AppendChild(reportXml);

            reportXml.SetAttribute("FileName", report.ReportFileSave);
            reportXml.SetAttribute("FolderPath", report.ReportFolder);
            reportXml.SetAttribute("Version", report.Version.ToString());
            reportXml.SetAttribute("Reason", report.CommandLineParameters.Reason);
            // The "D" format gives 32 hex digits in hyphenated groups of 8-4-4-4-12.
            reportXml.SetAttribute("ReportID", report.Guid.ToString("D", CultureInfo.InvariantCulture));
            // The "s" pattern is the sortable form yyyy-MM-ddTHH:mm:ss, with no fractional seconds
            // and no zone suffix. The zone is told apart by the attribute name.
            reportXml.SetAttribute("DateTimeLocal", report.ReportingTime.ToLocalTime().ToString("s", CultureInfo.InvariantCulture));
            reportXml.SetAttribute("DateTimeUTC", report.ReportingTime.ToUniversalTime().ToString("s", CultureInfo.InvariantCulture));

            XmlElement product = rootNode.OwnerDocument.CreateElement("Product", "http://www.siemens.com/Automation/2004/09/Diagnostics/ReportLog");

            entry.AppendChild(product);

            // These values come from GlobalConfiguration. The Name and File getters throw if that
            // configuration is invalid, and the version getters fall back to "unknown".
            product.SetAttribute("Name", report.GlobalConfiguration.ProcessName);
            product.SetAttribute("Version", report.GlobalConfiguration.ProductVersion);
            product.SetAttribute("File", report.GlobalConfiguration.ProcessPath);
            product.SetAttribute("FileVersion", report.GlobalConfiguration.FileVersion);
        }

        private static void SaveLogFile(XmlDocument toSave, Report report)
        {
            string filePath = null;
            bool result = false;

            try
            {
                // Creates the base folder on first use so that the primary save location can
                // succeed.
                if( !Directory.Exists(report.BaseFolder))
                {
                    Directory.CreateDirectory(report.BaseFolder);
                }

                filePath = Path.Combine(report.BaseFolder, LogFileName);

                // Passing false overwrites any existing file with the whole document rather than
                // appending to it.
                StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8 );
                
                toSave.Save(writer);
                
                writer.Close();

                result = true;
            }
            catch (Exception exc)
            {
                EventLogHelper.WriteError("Error saving the ErrorReports.xml file "+LogFileName, exc);
            }
            
            // Reached only when the base-folder save threw. The same document is then written to
            // the temp folder, and a second failure is logged and swallowed.
            if (!result)
            {
                try
                {
                    filePath = Path.Combine(Path.GetTempPath(), LogFileName);

                    StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8);
                    
                    toSave.Save(writer);
                
                    writer.Close();
                }
                catch (Exception exc)
                {
                    EventLogHelper.WriteError("Error saving the ErrorReports.xml file "+LogFileName, exc);
                }
            }
        }

        /// <summary>
        /// Shared between ValidateLogfile and the validation callback, which can only report back
        /// through static state.
        /// </summary>
        static bool s_ValidXml = true;
        
        static private bool ValidateLogfile(XmlDocument document, string file)
        {
            bool result = File.Exists(file);

            if (result)
            {
                try
                {
                    // Reset before each load so that a failure recorded for an earlier file does
                    // not leak into this result.
                    s_ValidXml = true;

                    XmlTextReader reader = new XmlTextReader(file);

                    // DTDs are prohibited and no resolver is set, so the file cannot pull in
                    // external content while loading.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;

                    XmlReaderSettings settings = new XmlReaderSettings();

                    // Schema violations are reported to this handler instead of being thrown, so
                    // the document still loads and only the flag marks it invalid.
                    settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);

                    settings.ValidationType = ValidationType.Schema;

                    // The schema is read from an XSD embedded in this assembly under this manifest
                    // resource name.
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Siemens.Automation.Diagnostics.Automation-Diagnostics-Report-v1.0.xsd");

                    settings.Schemas.Add("http://www.siemens.com/Automation/2004/09/Diagnostics/Report", new XmlTextReader(stream));

                    XmlReader xmlReader = XmlReader.Create(reader, settings);

                    document.Load(xmlReader);

                    xmlReader.Close();

                    reader.Close();
                }
                catch(Exception exc)
                {
                    s_ValidXml = false;
                    
                    EventLogHelper.WriteError("Validation of log file failed", exc);
                }
            }
            else
            {
                s_ValidXml = false;
            }

            // False when the file is missing, when loading threw, or when the handler reported any
            // violation.
            return s_ValidXml;
        }

        static private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            string message = e.Message;

            EventLogHelper.WriteInformation(message);

            // Marks the current load invalid. The message is also written to the event log as
            // information.
            s_ValidXml = false;
        }
    }
}
