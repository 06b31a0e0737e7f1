/*
 * Exception type that the report reader and writer throw for layout, content and duplicate-id
 * errors, and that the reader uses to wrap IO failures while opening an archive.
 */
using System;

namespace Siemens.Automation.Diagnostics.Report.Transform
{
    [Serializable]
    public class DiagnosticsReportReaderException : Exception
    {
        public DiagnosticsReportReaderException(string message)
            : base(message)
        {
        }

        public DiagnosticsReportReaderException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
