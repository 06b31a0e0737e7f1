/*
 * Builds error-report XML the way the diagnostics kernel lays it out and writes .dr zip archives
 * of it for the report viewer tests. ExceptionItem builds exception items with Property children,
 * ReportXml places them under the StackTrace item of a report with fixed Product build data, and
 * WriteMultiReport or WriteSingleFile stores such XML in an archive. All elements share one
 * namespace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Siemens.Automation.Archiving;
using Siemens.Automation.Diagnostics.Report.Transform;

namespace Siemens.Automation.Tests.ReportViewer
{
    /// <summary>
    /// Error reports as the diagnostics kernel writes them (ErrorReport/Report/Product and the
    /// StackTrace plug-in's items, each new item put before the earlier ones) and .dr archives of them.
    /// </summary>
    internal static class ReportFiles
    {
        /// <summary>
        /// Every element is created in this namespace; attributes are not.
        /// </summary>
        private static readonly XNamespace s_Ns = "http://www.siemens.com/Automation/2004/09/Diagnostics/Report";

        public static string ReportXml(string reason, Guid reportId, Guid? bundleId, DateTime dateTimeUtc, string fileVersion, params XElement[] exceptionItems)
        {
            // The reason, the ReportID in "D" form and the UTC time in sortable "s" form go on
            // Report; the exception items go under the StackTrace item.
            var report = new XElement(s_Ns + "Report",
                new XAttribute("Reason", reason),
                new XAttribute("ReportID", reportId.ToString("D")),
                new XAttribute("DateTimeUTC", dateTimeUtc.ToString("s")),
                new XElement(s_Ns + "Product",
                    new XAttribute("Name", "Product"),
                    new XAttribute("FileVersion", fileVersion),
                    new XAttribute("BuildReason", "Nightly"),
                    new XAttribute("Changeset", "4711"),
                    new XAttribute("Configuration", "Release"),
                    new XAttribute("BuildDefinition", "Main.CI"),
                    new XAttribute("BuildLabel", "Main.CI_20240301.1"),
                    new XAttribute("BranchName", "main")),
                new XElement(s_Ns + "PlugIns",
                    new XElement(s_Ns + "PlugIn",
                        new XAttribute("ClassName", "Siemens.Automation.Diagnostics.PlugIn.StackTrace"),
                        new XElement(s_Ns + "Data", new XElement(s_Ns + "Item", new XAttribute("Name", "StackTrace"), exceptionItems)))));
            // ReportBundleID is added only when a bundle id is passed; otherwise the attribute is
            // left out.
            if (bundleId.HasValue)
            {
                report.Add(new XAttribute("ReportBundleID", bundleId.Value.ToString("D")));
            }
            // Wraps Report in ErrorReport with Version 1 and returns the document as text.
            return new XDocument(new XElement(s_Ns + "ErrorReport", new XAttribute("Version", "1"), report)).ToString();
        }

        /// <summary>An exception item ("Exception" or "InnerException") with its stack frames (method names).</summary>
        public static XElement ExceptionItem(string name, string type, string message, params string[] frameMethods)
        {
            // Stack item holding one Frame item per method name; an empty list gives an empty
            // Stack.
            var stack = new XElement(s_Ns + "Item", new XAttribute("Name", "Stack"));
            foreach (var method in frameMethods)
            {
                stack.Add(new XElement(s_Ns + "Item", new XAttribute("Name", "Frame"),
                    Property("Class", "Demo.Worker"), Property("MethodName", method), Property("LineNumber", "42"), Property("FileName", "Worker.cs")));
            }
            return new XElement(s_Ns + "Item", new XAttribute("Name", name),
                Property("Type", type), Property("Message", message), Property("ThreadId", "7"), stack);
        }

        private static XElement Property(string name, string value)
        {
            return new XElement(s_Ns + "Property", new XAttribute("Name", name), new XAttribute("Value", value));
        }

        /// <summary>A .dr with one &lt;id&gt;/ErrorReport.xml per report, written by CrashReportFileWriter.</summary>
        public static void WriteMultiReport(string path, IEnumerable<KeyValuePair<Guid, string>> reports)
        {
            // The using blocks dispose the writer before the file stream, so the archive is
            // finished while the stream is still open.
            using (var stream = File.Create(path))
            using (var writer = new CrashReportFileWriter(stream))
            {
                foreach (var report in reports)
                {
                    // Each report's XML is stored as UTF-8 under its Guid key.
                    writer.AddErrorReport(report.Key, new MemoryStream(Encoding.UTF8.GetBytes(report.Value)));
                }
            }
        }

        /// <summary>A .dr holding one file (for example "ErrorReport.xml" or "Portal/ErrorReport.xml").</summary>
        public static void WriteSingleFile(string path, string entryPath, string content)
        {
            using (var stream = File.Create(path))
            using (var archive = ArchivingServiceFacade.ArchivingService.CreateNew(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip)))
            {
                // Every part before the last is a directory; e.g. "Portal/ErrorReport.xml" creates
                // directory Portal and writes ErrorReport.xml into it.
                var parts = entryPath.Split('/');
                var directory = archive;
                var opened = new List<IDisposable>();
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    directory = directory.CreateDirectory(parts[i]);
                    opened.Add(directory);
                }
                using (var file = directory.CreateFile(parts[parts.Length - 1]))
                using (var output = file.OpenWrite())
                {
                    var bytes = Encoding.UTF8.GetBytes(content);
                    output.Write(bytes, 0, bytes.Length);
                }
                // Opened directories are disposed innermost first, before the archive itself is
                // disposed.
                opened.Reverse();
                opened.ForEach(d => d.Dispose());
            }
        }
    }
}
