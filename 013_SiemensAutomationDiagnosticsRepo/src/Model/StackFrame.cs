/*
 * Settable IStackFrame that keeps every frame value as raw text. Numbers such as LineNumber or
 * NativeOffset are never parsed, and a missing value stays null rather than zero.
 */
namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    public class StackFrame : IStackFrame
    {
        public string Signature { get; set; }

        public string Class { get; set; }

        public string MethodName { get; set; }

        public string MethodAccess { get; set; }

        public string LineNumber { get; set; }

        public string ColumnNumber { get; set; }

        public string AssemblyName { get; set; }

        public string Module { get; set; }

        public string Message { get; set; }

        public string FileName { get; set; }

        public string NativeOffset { get; set; }
    }
}
