/*
 * Turns a diagnostics report file into a bundle of parsed reports. The Stream overload wraps the
 * stream in a CrashReportFileReader, hands it to the IReportFileReader overload and disposes it
 * afterwards. That overload reads every entry that is not background information. Each entry's
 * error report stream is loaded as XML, parsed into a DiagnosticsReport, stamped with the entry's
 * ids and reason, and then linked back to the bundle. Exception data comes from the stack trace
 * plug-in element, whose Exception and InnerException items are chained into one ExceptionInfo.
 * Missing properties are read as empty strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Siemens.Automation.Basics.Xml;
using Siemens.Automation.Diagnostics.Report.Transform.Model;
using Siemens.Automation.Diagnostics.Report.Transform.Model.Private;

namespace Siemens.Automation.Diagnostics.Report.Transform
{
    public class DiagnosticsReportEntry
    {
        private const string s_BackgroundInformation = "BackgroundInformation";

        public Guid ReportBundleId { get; private set; }

        public Guid ReportId { get; private set; }

        public string Reason { get; private set; }

        /// <summary>
        /// The comparison is ordinal and case-sensitive. Entries that match are skipped by
        /// DiagnosticsReportReader.
        /// </summary>
        public bool IsBackgroundInformation { get { return Reason == s_BackgroundInformation; } }

        public DiagnosticsReportEntry(Guid reportBundleId, Guid reportId, string reason)
        {
            ReportBundleId = reportBundleId;
            ReportId = reportId;
            Reason = reason;
        }
    }

    public class DiagnosticsReportReader : IDiagnosticsReportReader
    {
        public IDiagnosticsReportBundle ReadDiagnosticsReportFile(IReportFileReader fileReader)
        {
            // ToList reads every report now, while the file reader is still open; the Stream
            // overload disposes it as soon as this method returns.
            var reports = fileReader.Entries.Where(entry => !entry.IsBackgroundInformation).Select(entry => ReadDiagnosticsReport(fileReader, entry)).ToList();
            var reportBundle = new DiagnosticsReportBundle
            {
                BundleId = fileReader.Entries.First().ReportBundleId,
                Reports = reports
            };
            // The back-reference can only be set here, after the bundle has been built around the
            // finished list.
            foreach (var report in reports)
            {
                report.Bundle = reportBundle;
            }
            return reportBundle;
        }

        public IDiagnosticsReportBundle ReadDiagnosticsReportFile(Stream drFileStream)
        {
            using (var fileReader = new CrashReportFileReader(drFileStream))
            {
                return ReadDiagnosticsReportFile(fileReader);
            }
        }

        internal DiagnosticsReport ReadDiagnosticsReport(IReportFileReader fileReader, DiagnosticsReportEntry entry)
        {
            using (var dataStream = fileReader.GetErrorReportStream(entry))
            {
                var document = SecureXDocument.Load(dataStream);
                var report = ReadDiagnosticsReport(document);

                // The ids and the reason come from the file entry, not from the XML document.
                report.ReportId = entry.ReportId;
                report.ReportBundleId = entry.ReportBundleId;
                report.Reason = entry.Reason;

                return report;
            }
        }

        private DiagnosticsReport ReadDiagnosticsReport(XDocument document)
        {
            var report = new DiagnosticsReport();
            // If Root has no Report element, the Element call on the next line throws
            // NullReferenceException.
            var reportElement = document.Root.Element(XmlNames.Report);
            var productElement = reportElement.Element(XmlNames.Product);

            var dateTimeUtc = DateTime.Parse(reportElement.RequireAttributeValue("DateTimeUTC"));
            // The parsed time is treated as UTC and shown in local time, so 12:00 in the file
            // becomes 13:00 on a machine at UTC+1.
            report.OcurredDate = DateTime.SpecifyKind(dateTimeUtc, DateTimeKind.Utc).ToLocalTime();
            report.FileVersion = productElement.RequireAttributeValue("FileVersion");
            report.BuildReason = productElement.GetAttributeValueOrDefault("BuildReason");
            report.Changeset = productElement.GetAttributeValueOrDefault("Changeset");
            report.Configuration = productElement.GetAttributeValueOrDefault("Configuration");
            report.BuildDefinition = productElement.GetAttributeValueOrDefault("BuildDefinition");
            report.BuildLabel = productElement.GetAttributeValueOrDefault("BuildLabel");
            report.BranchName = productElement.GetAttributeValueOrDefault("BranchName");
            report.Exception = ReadExceptions(document);

            return report;
        }

        internal ExceptionInfo ReadExceptions(XDocument reportDocument)
        {
            // A null result means the report holds no stack trace plug-in, and therefore no
            // exception.
            var stackTracePluginElement = GetStackTracePluginElement(reportDocument.Root.Element(XmlNames.Report));

            if (stackTracePluginElement == null)
            {
                return null;
            }

            // Descendants gathers matching items at any depth in document order; items without a
            // Name are filtered out first, so reading Value cannot throw.
            var exceptionElements = stackTracePluginElement.Descendants(XmlNames.Item).
                Where(element => element.Attribute("Name") != null).
                Where(element => element.Attribute("Name").Value == "Exception" || element.Attribute("Name").Value == "InnerException");
            var exceptions = exceptionElements.Select(ReadExceptionInfo).ToArray();

            if (exceptions.Any())
            {
                // The last item in document order becomes the outermost exception. For items E0,
                // E1, E2 the result is E2, with E2.InnerException = E1 and E1.InnerException = E0.
                var outerException = exceptions[exceptions.Length - 1];
                var lastException = outerException;
                for (var exceptionsIndex = exceptions.Length - 2; exceptionsIndex >= 0; exceptionsIndex--)
                {
                    lastException.InnerException = exceptions[exceptionsIndex];
                    // The cast holds because every value assigned above is an ExceptionInfo taken
                    // from the array.
                    lastException = (ExceptionInfo)lastException.InnerException;
                }

                return outerException;
            }

            return null;
        }

        internal ExceptionInfo ReadExceptionInfo(XElement exceptionElement)
        {
            var exceptionInfo = new ExceptionInfo
            {
                Source = GetProperty(exceptionElement, "Source"),
                Message = GetProperty(exceptionElement, "Message"),
                MethodName = GetProperty(exceptionElement, "MethodName"),
                Type = GetProperty(exceptionElement, "Type"),
                AppDomain = GetProperty(exceptionElement, "AppDomain"),
                ThreadName = GetProperty(exceptionElement, "ThreadName"),
                ThreadId = GetProperty(exceptionElement, "ThreadId")
            };

            // GetItem searches all descendants, so this finds the first Stack item anywhere below
            // this element, including one inside a nested item.
            var callStackElement = GetItem(exceptionElement, "Stack");
            // Without a Stack item, CallStack is left at its default.
            if (callStackElement != null)
            {
                exceptionInfo.CallStack = ReadCallStack(callStackElement);
            }

            return exceptionInfo;
        }

        internal IEnumerable<IStackFrame> ReadCallStack(XElement callStackElement)
        {
            // Only direct child items named Frame are read, in document order.
            return
                callStackElement.Elements(XmlNames.Item).Where(element => element.Attribute("Name") != null).Where(
                    element => element.Attribute("Name").Value == "Frame").Select(ReadStackFrame).ToList();
        }

        internal IStackFrame ReadStackFrame(XElement stackFrameElement)
        {
            // Every frame field, numbers included, is kept as raw text, and an absent property
            // becomes an empty string.
            var stackFrame = new StackFrame
            {
                Signature = GetProperty(stackFrameElement, "Signature"),
                Class = GetProperty(stackFrameElement, "Class"),
                MethodName = GetProperty(stackFrameElement, "MethodName"),
                MethodAccess = GetProperty(stackFrameElement, "MethodAccess"),
                LineNumber = GetProperty(stackFrameElement, "LineNumber"),
                ColumnNumber = GetProperty(stackFrameElement, "ColumnNumber"),
                AssemblyName = GetProperty(stackFrameElement, "AssemblyName"),
                Module = GetProperty(stackFrameElement, "Module"),
                Message = GetProperty(stackFrameElement, "Message"),
                FileName = GetProperty(stackFrameElement, "FileName"),
                NativeOffset = GetProperty(stackFrameElement, "NativeOffset")
            };

            return stackFrame;
        }

        internal XElement GetStackTracePluginElement(XElement reportElement)
        {
            // The plug-in is matched by its exact ClassName; the first match is returned, or null
            // when there is none.
            return reportElement.Descendants(XmlNames.PlugIn).Where(element => element.HasAttribute("ClassName")).
                Where(element => element.Attribute("ClassName").Value == "Siemens.Automation.Diagnostics.PlugIn.StackTrace").FirstOrDefault();
        }

        internal XElement GetItem(XElement ancestorElement, string itemName)
        {
            // The HasAttribute filter runs first so that Attribute("Name").Value is never read
            // from a missing attribute.
            return ancestorElement.Descendants(XmlNames.Item).Where(element => element.HasAttribute("Name")).
                Where(element => element.Attribute("Name").Value == itemName).FirstOrDefault();
        }

        internal string GetProperty(XElement itemElement, string propertyName)
        {
            // Only direct Property children that carry both Name and Value count. If a name
            // appears twice, the first one wins.
            var propertyElement = itemElement.Elements(XmlNames.Property).Where(IsValidPropertyElement).
                                      Where(element => element.Attribute("Name").Value == propertyName).FirstOrDefault();

            if (propertyElement == null)
            {
                // A missing property yields an empty string rather than null, so the fields filled
                // from it are never null.
                return "";
            }

            return propertyElement.Attribute("Value").Value;
        }

        private bool IsValidPropertyElement(XElement element)
        {
            return element.HasAttribute("Name") && element.HasAttribute("Value");
        }
    }
}
