/*
 * Opens a diagnostics report archive from a stream, works out its layout once, and exposes the
 * reports it holds both as entries and as in-memory copies of each error report. The constructor
 * sets the archive handle first, then FileType, then Entries and ReportIds, in that order, because
 * GetEntries and GetErrorReportStream both branch on FileType. Layout detection and entry reading
 * share the XML helpers GetReportElement, GetReason and ReadReportIds. Together these turn the
 * Report element's ReportID, ReportBundleID and Reason attributes into a DiagnosticsReportEntry.
 * Every returned report stream is a MemoryStream copy, so archive files are closed before the call
 * returns and the caller owns the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Siemens.Automation.Archiving;
using Siemens.Automation.Basics.Xml;

namespace Siemens.Automation.Diagnostics.Report.Transform
{
    public class CrashReportFileReader : CrashReportIoBase, IReportFileReader, IDisposable
    {
        #region Fields & Constants

        /// <summary>
        /// Folder searched for a single report when the archive root has no error report file, both
        /// in GetFileType and in the single-report reading branches.
        /// </summary>
        private const string s_Portal = "Portal";
        private const string s_ReportID = "ReportID";
        /// <summary>
        /// Whether the root report carries this attribute is what separates
        /// SingleReportWithBundleId from SingleReport in GetFileType.
        /// </summary>
        private const string s_ReportBundleId = "ReportBundleID";
        private const string s_Reason = "Reason";
        private const string s_BackgroundInformation = "BackgroundInformation";

        private static readonly XNamespace s_AdvancedDiagnosticsXmlNamespace =
            XNamespace.Get("http://www.siemens.com/Automation/2004/09/Diagnostics/Report");

        /// <summary>
        /// Matched through Descendants, so the Report element may sit at any depth, but only in
        /// this namespace; an unqualified Report element is not found and GetReportElement throws.
        /// </summary>
        private static readonly XName s_ReportElementName = s_AdvancedDiagnosticsXmlNamespace.GetName("Report");

        #endregion

        bool m_Disposed;
        /// <summary>
        /// Root of the opened archive; set in the constructor before anything reads it, and
        /// released either by Dispose or by a failing constructor.
        /// </summary>
        IDirectory m_DrFileStream;

        /// <summary>
        /// The report ids contained in the DR-file. If just one ID, CrashReport contains SingleReport contents.
        /// In case of multiple entries, DR-File contains a directory for every id and contains all its contents
        /// (especially data zip and screenshot files referenced INSIDE of the crash report)
        /// </summary>
        [Obsolete("The ReportIds property is obsolete. Use 'Entries' instead")]
        public Guid[] ReportIds { get; private set; }

        /// <summary>
        /// Filled once in the constructor: one entry for either single-report layout, and one per
        /// GUID folder holding an error report for MultipleReports.
        /// </summary>
        public DiagnosticsReportEntry[] Entries { get; private set; }
        public ReportFileType FileType { get; private set; }

        #region Constructor

        public CrashReportFileReader(Stream drFileStream)
        {
            try
            {
                var openResult = ArchivingServiceFacade.ArchivingService.OpenRead(new StreamBasedArchiveInfo(drFileStream));
                m_DrFileStream = openResult;
                // FileType must be set before GetEntries, which branches on it; an Unknown layout
                // makes GetEntries throw, so no reader is ever built for an unrecognised archive.
                FileType = GetFileType();
                Entries = this.GetEntries().ToArray();
                // Kept only for the obsolete ReportIds property, in the same order as Entries.
                ReportIds = Entries.Select(e => e.ReportId).ToArray();
            }
            catch (IOException e)
            {
                // The null check covers OpenRead itself failing before the field is assigned.
                m_DrFileStream?.Dispose();
                // Only IO failures are wrapped; a DiagnosticsReportReaderException from the layout
                // or XML checks goes to the general catch below and is rethrown unchanged.
                throw new DiagnosticsReportReaderException("Error reading crFileStream", e);
            }
            catch
            {
                // No reader is handed out to dispose the opened archive, so it is released here.
                m_DrFileStream?.Dispose();
                throw;
            }
        }
        #endregion

        /// <summary>
        /// returns the error report stream
        /// </summary>
        /// <returns>Error report stream never null</returns>
        [Obsolete("GetErrorReportStream(Guid) is obsolete. Use GetErrorReportStream(DiagnosticsReportEntry) instead")]
        public Stream GetErrorReportStream(Guid reportId)
        {
            // For old reports (PC) we have no extra directory, because the DR-File only contains one report
            if (FileType == ReportFileType.SingleReport)
            {
                // The reportId argument is not checked for this layout. The archive holds one
                // report.
                if (m_DrFileStream.FileExists(s_ErrorReportFileName))
                {
                    // The root file is tried before the Portal folder, in the same order
                    // GetFileType used to pick this layout.
                    using (IFile stream = m_DrFileStream.GetFile(s_ErrorReportFileName))
                    {
                        return CopyStream(stream);
                    }
                }

                // diagnostics client writes an folder /Portal and then the error report file inside the folder
                if (m_DrFileStream.DirectoryExists(s_Portal))
                {
                    using (var reportsDirectory = m_DrFileStream.GetDirectory(s_Portal))
                    {
                        if (reportsDirectory.FileExists(s_ErrorReportFileName))
                        {
                            using (var stream = reportsDirectory.GetFile(s_ErrorReportFileName))
                            {
                                return CopyStream(stream);
                            }
                        }
                    }
                }

                throw new DiagnosticsReportReaderException("Invalid Diagnostics Report. Could not find report in archive");
            }
            if (FileType == ReportFileType.SingleReportWithBundleId)
            {
                // Unlike SingleReport, the id is checked here: if the single entry holds ReportId
                // X, asking for any other id throws even though the file exists.
                if (!Entries.Any(entry => entry.ReportId == reportId))
                {
                    throw new DiagnosticsReportReaderException($"Report with id '{reportId}' could not be found");
                }

                if (!m_DrFileStream.FileExists(s_ErrorReportFileName))
                {
                    throw new DiagnosticsReportReaderException("Invalid Diagnostics Report. Could not find report in archive");
                }

                using (var reportsDirectory = m_DrFileStream.GetFile(s_ErrorReportFileName))
                {
                    return CopyStream(reportsDirectory);
                }
            }
            if (FileType == ReportFileType.MultipleReports)
            {
                // Newer reports (Server) have an extra directory for each report
                if (m_DrFileStream.DirectoryExists(reportId.ToString()))
                {
                    using (var reportsDirectory = m_DrFileStream.GetDirectory(reportId.ToString()))
                    {
                        if (reportsDirectory.FileExists(s_ErrorReportFileName))
                        {
                            using (var stream = reportsDirectory.GetFile(s_ErrorReportFileName))
                            {
                                return CopyStream(stream);
                            }
                        }
                    }
                }
                throw new DiagnosticsReportReaderException($"Report with id '{reportId}' could not be found");
            }
            // Reached for ReportFileType.Unknown, although the constructor already refuses
            // archives of that type.
            throw new DiagnosticsReportReaderException("Invalid Diagnostics Report. Could not find report in archive");
        }

        /// <summary>
        /// returns the error report stream
        /// </summary>
        /// <param name="entry"></param>
        /// <returns>Error report stream never null</returns>
        public Stream GetErrorReportStream(DiagnosticsReportEntry entry)
        {
            // Only the entry's ReportId is used; its bundle id and reason play no part in finding
            // the file.
            return GetErrorReportStream(entry.ReportId);
        }
        #region Disposing

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls do nothing because of m_Disposed; the finalizer passes false and so never
        /// touches the archive handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    m_DrFileStream.Dispose();
                }

                m_Disposed = true;
            }
        }

        ~CrashReportFileReader()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Probes in a fixed order and returns the first match: an error report file at the root,
        /// then one inside Portal, then any GUID-named folder containing one; otherwise Unknown. A
        /// root file is parsed here, so a malformed or Report-less root document already throws
        /// during construction.
        /// </summary>
        private ReportFileType GetFileType()
        {
            // Check for SingleReport V1 Format (PC reports)
            if (m_DrFileStream.FileExists(s_ErrorReportFileName))
            {
                using (var file = m_DrFileStream.GetFile(s_ErrorReportFileName))
                {
                    using (Stream stream = file.OpenRead())
                    {
                        XDocument doc = SecureXDocument.Load(stream);
                        if (GetReportElement(doc).Attribute(s_ReportBundleId) == null)
                        {
                            return ReportFileType.SingleReport;
                        }

                        return ReportFileType.SingleReportWithBundleId; 
                    }
                }
            }

            // Check for "Portal" folder with report in it (for single report from diagnostics client)
            if (m_DrFileStream.DirectoryExists(s_Portal))
            {
                using (var reportDirectory = m_DrFileStream.GetDirectory(s_Portal))
                {
                    if (reportDirectory.FileExists(s_ErrorReportFileName))
                    {
                        return ReportFileType.SingleReport;
                    }
                }
            }

            // Check for MultipleReports (PC bundle reports)
            foreach (IDirectory entryDir in m_DrFileStream.GetDirectories())
            {
                using (entryDir)
                {
                    // Folders whose names don't parse as a Guid are ignored, so extra folders next
                    // to the reports don't change the detected layout.
                    if (IsGuid(entryDir.Name)
                        && entryDir.FileExists(s_ErrorReportFileName))
                    {
                        return ReportFileType.MultipleReports;
                    }
                }
            }

            return ReportFileType.Unknown;
        }

        /// <summary>
        /// Not an iterator: each branch builds its array or list eagerly, so errors surface inside
        /// the constructor's try block rather than on later enumeration.
        /// </summary>
        private IEnumerable<DiagnosticsReportEntry> GetEntries()
        {
            // For old reports (PC) we have no extra directory. DR-File doenst't contain a bundle
            if (FileType == ReportFileType.SingleReport)
            {
                if (m_DrFileStream.FileExists(s_ErrorReportFileName))
                {
                    using (var file = m_DrFileStream.GetFile(s_ErrorReportFileName))
                    {
                        using (Stream stream = file.OpenRead())
                        {
                            return new[] { ReadDiagnosticsReportEntry(stream) };
                        }
                    }
                }

                // diagnostics client writes an folder /Portal and then the error report file inside the folder
                if (m_DrFileStream.DirectoryExists(s_Portal))
                {
                    using (var reportsDirectory = m_DrFileStream.GetDirectory(s_Portal))
                    {
                        if (reportsDirectory.FileExists(s_ErrorReportFileName))
                        {
                            using (var reportFileStream = reportsDirectory.GetFile(s_ErrorReportFileName))
                            {
                                using (Stream stream = reportFileStream.OpenRead())
                                {
                                    return new[] { ReadDiagnosticsReportEntry(stream) };
                                }
                            }
                        }
                    }
                }

                throw new DiagnosticsReportReaderException("Invalid Diagnostics Report. Could not find report in archive");
            }

            // DR-File itself contains the error report and a topLevelReportId
            if (FileType == ReportFileType.SingleReportWithBundleId)
            {
                // Repeats the root-file check GetFileType made before choosing this layout.
                if (!m_DrFileStream.FileExists(s_ErrorReportFileName))
                {
                    throw new DiagnosticsReportReaderException(String.Format("Could not get error report from file (file version {0}", (int)FileType));
                }

                using (var reportFile = m_DrFileStream.GetFile(s_ErrorReportFileName))
                {
                    using (Stream reportStream = reportFile.OpenRead())
                    {
                        return new[] { ReadDiagnosticsReportEntry(reportStream) };
                    }
                }
            }

            if (FileType == ReportFileType.MultipleReports)
            {
                // Newer reports (Server) have an extra directory for each report
                var list = new List<DiagnosticsReportEntry>();
                // Each GUID folder adds one entry for each file whose name matches the error
                // report name case-insensitively; a GUID folder without such a file adds nothing
                // and raises no error.
                foreach (IDirectory reportDir in m_DrFileStream.GetDirectories())
                {
                    using (reportDir)
                    {
                        if (!IsGuid(reportDir.Name))
                        {
                            continue;
                        }

                        foreach (IFile file in reportDir.GetFiles())
                        {
                            using (file)
                            {
                                if (file.Name.Equals(s_ErrorReportFileName,StringComparison.InvariantCultureIgnoreCase))
                                {
                                    using (Stream stream = file.OpenRead())
                                    {
                                        XDocument doc = SecureXDocument.Load(stream);
                                        XElement reportElement = this.GetReportElement(doc);
                                        string reason = this.GetReason(reportElement);
                                        Guid reportId;
                                        Guid topLevelReportId;
                                        this.ReadReportIds(reportElement, out reportId, out topLevelReportId);
                                        // The comparison uses the hyphenated "D" form, ignoring
                                        // case. For example, a folder named with braces throws
                                        // here.
                                        if (!reportId.ToString().Equals(reportDir.Name,StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            throw new DiagnosticsReportReaderException(
                                                $"Mismatch between report id in report and entry name. Id from Entry: {reportDir.Name}, Id from Xml {reportId}");
                                        }
                                        // Entries appear in the order GetDirectories returns the
                                        // folders.
                                        list.Add(new DiagnosticsReportEntry(topLevelReportId, reportId, reason));
                                    }
                                }
                            }
                        }
                    }
                }
                return list;
            }

            throw new DiagnosticsReportReaderException("Invalid Diagnostics Report. Could not find report in archive");
        }

        private XElement GetReportElement(XDocument document)
        {
            // Takes the first Report element in document order; any later ones are ignored.
            XElement reportElement = document.Descendants(s_ReportElementName).FirstOrDefault();
            if (reportElement == null)
            {
                throw new DiagnosticsReportReaderException("Error reading diagnostics report. No Report node found in XML document");
            }
            return reportElement;
        }

        private string GetReason(XElement reportElement)
        {
            return reportElement.Attribute(s_Reason).Value;
        }

        /// <summary>
        /// Without ReportBundleID, the parsed ReportID goes to both, the report being its own
        /// top-level report. For example, ReportID="X" alone gives (X, X). With ReportBundleID="B" it
        /// gives (X, B).
        /// </summary>
        private void ReadReportIds(XElement reportElement, out Guid reportId, out Guid reportBundleId)
        {
            XAttribute idAttribute = reportElement.Attribute(s_ReportID);
            if (idAttribute == null)
            {
                throw new DiagnosticsReportReaderException("Missing ReportId attribute");
            }
            Guid parsedReportId;
            if (!Guid.TryParse(idAttribute.Value, out parsedReportId))
            {
                throw new DiagnosticsReportReaderException($"Invalid ReportId value: '{idAttribute.Value}'");
            }

            XAttribute bundleIdAttribute = reportElement.Attribute(s_ReportBundleId);
            if (bundleIdAttribute == null)
            {
                reportId = parsedReportId;
                reportBundleId = parsedReportId;
                return;
            }

            Guid topLevelReportId;
            if (!Guid.TryParse(bundleIdAttribute.Value, out topLevelReportId))
            {
                throw new DiagnosticsReportReaderException($"Invalid ReportBundleId value: '{bundleIdAttribute.Value}'");
            }
            reportBundleId = topLevelReportId;
            reportId = parsedReportId;
        }

        /// <summary>
        /// Shared by both single-report layouts; the caller opens and disposes the stream.
        /// </summary>
        private DiagnosticsReportEntry ReadDiagnosticsReportEntry(Stream stream)
        {
            XDocument doc = SecureXDocument.Load(stream);
            XElement reportElement = this.GetReportElement(doc);
            string reason = this.GetReason(reportElement);
            Guid reportId;
            Guid topLevelReportId;
            this.ReadReportIds(reportElement, out reportId, out topLevelReportId);
            return new DiagnosticsReportEntry(topLevelReportId, reportId, reason);
        }

        private Stream CopyStream(IFile file)
        {
            // Copy stream so that underlying files can be closed
            using (Stream stream = file.OpenRead())
            {
                return CopyStream(stream);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Caller needs to dispose the object")]
        private Stream CopyStream(Stream toCopy)
        {
            MemoryStream result = new MemoryStream();
            toCopy.CopyTo(result);
            // Rewinds the copy to the start; without this the caller would begin reading at the
            // end and get no data.
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        private bool IsGuid(string value)
        {
            Guid guid;
            // Accepts any format that Guid.TryParse accepts, including braces, while the
            // folder-name check in GetEntries compares against the hyphenated form.
            return Guid.TryParse(value, out guid);
        }
    }
}
