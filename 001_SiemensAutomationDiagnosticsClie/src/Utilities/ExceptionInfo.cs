/*
 * Pairs an exception type with its message. Both are kept only when both are non-null; otherwise
 * both properties stay null.
 */
namespace Siemens.Automation.Diagnostics.Client.Utilities
{
    internal class ExceptionInfo
    {
        internal ExceptionInfo(string exceptionType, string exceptionMessage)
        {
            if (exceptionMessage != null && exceptionType != null)
            {
                this.ExceptionType = exceptionType;
                this.ExceptionMessage = exceptionMessage;
            }
        }
       
        internal string ExceptionType { get; }

        internal string ExceptionMessage { get; }
    }
}
