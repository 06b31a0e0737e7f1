/*
 * Settable IExceptionInfo that links a chain of exceptions through InnerException; only CallStack
 * gets a default value.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    public class ExceptionInfo : IExceptionInfo
    {
        /// <summary>
        /// An empty array lets consumers enumerate CallStack without a null check. Assigning null
        /// later removes that guarantee.
        /// </summary>
        public ExceptionInfo()
        {
            // An exception without a Stack item has no frames.
            CallStack = new IStackFrame[0];
        }

        public string Source { get; set; }

        public string Message { get; set; }

        public string MethodName { get; set; }

        public string Type { get; set; }

        public string AppDomain { get; set; }

        public string ThreadName { get; set; }

        public string ThreadId { get; set; }

        public IEnumerable<IStackFrame> CallStack { get; set; }

        public IExceptionInfo InnerException { get; set; }
    }
}
