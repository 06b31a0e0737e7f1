namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    /// <summary>
    /// One frame of a call stack, as the stack trace plug-in wrote it (every value as text).
    /// </summary>
    public interface IStackFrame
    {
        string Signature { get; }

        string Class { get; }

        string MethodName { get; }

        string MethodAccess { get; }

        string LineNumber { get; }

        string ColumnNumber { get; }

        string AssemblyName { get; }

        string Module { get; }

        string Message { get; }

        string FileName { get; }

        string NativeOffset { get; }
    }
}
