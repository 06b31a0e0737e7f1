/*
 * Creates a new archive on the caller's stream and writes each added error report into its own
 * folder named after the report id. This is the layout that CrashReportFileReader detects as
 * MultipleReports. Reports must be added before Dispose, which flushes the stream and then
 * disposes the archive.
 */
using System;
using System.IO;
using Siemens.Automation.Archiving;

namespace Siemens.Automation.Diagnostics.Report.Transform
{
    public class CrashReportFileWriter : CrashReportIoBase, IDisposable
    {
        #region Fields & Constants

        Stream m_DrFileStream;
        bool m_Disposed;
        private IWriteableDirectory m_DrFile;

        #endregion

        #region Constructor

        public CrashReportFileWriter(Stream drFileStream)
        {
            try
            {
                m_DrFileStream = drFileStream;
                m_DrFile = ArchivingServiceFacade.ArchivingService.CreateNew(new StreamBasedArchiveInfo(m_DrFileStream));
            }
            catch (InvalidDataException e)
            {
                // Only InvalidDataException is wrapped; any other failure from CreateNew
                // propagates unchanged.
                throw new DiagnosticsReportReaderException("Error reading crFileStream", e);
            }
        }
        #endregion

        public void AddErrorReport(Guid reportId, Stream errorReportStream)
        {
            // A second report with the same id is rejected rather than overwritten; the folder
            // uses the hyphenated Guid form that the reader matches against the XML ReportID.
            if (m_DrFile.DirectoryExists(reportId.ToString()))
            {
                throw new DiagnosticsReportReaderException($"A entry for the report with id '{reportId}' already exists");
            }
            using (var reportDir = m_DrFile.CreateDirectory(reportId.ToString()))
            {
                using (var reportFile = reportDir.CreateFile(s_ErrorReportFileName))
                {
                    using (Stream reportFileStream = reportFile.OpenWrite())
                    {
                        // Copies from the input stream's current position to its end;
                        // errorReportStream stays owned by the caller and is not disposed here.
                        errorReportStream.CopyTo(reportFileStream);
                        reportFileStream.Flush();
                    }
                }
            }
        }

        #region Disposing

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    m_DrFileStream.Flush();
                    m_DrFile.Dispose();
                }

                m_Disposed = true;
            }
        }

        ~CrashReportFileWriter()
        {
            Dispose(false);
        }
        #endregion

    }
}
