/*
 * Provides a protected constant holding the error report XML file name for subclasses.
 */
using Siemens.Automation.Diagnostics.Report.Transform.Model;

namespace Siemens.Automation.Diagnostics.Report.Transform
{
    public class CrashReportIoBase
    {
        protected const string s_ErrorReportFileName = "ErrorReport.xml";
    }
}
