using System.Collections.Generic;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    /// <summary>
    /// One exception of a report with its call stack; InnerException leads down the chain.
    /// </summary>
    public interface IExceptionInfo
    {
        string Source { get; }

        string Message { get; }

        string MethodName { get; }

        string Type { get; }

        string AppDomain { get; }

        string ThreadName { get; }

        string ThreadId { get; }

        IEnumerable<IStackFrame> CallStack { get; }

        IExceptionInfo InnerException { get; }
    }
}
