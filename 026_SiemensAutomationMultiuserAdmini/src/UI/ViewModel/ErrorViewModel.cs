/*
 * Holds an error category with its exception, and treats two errors as equal when they share the
 * category and the exception's runtime type, whatever the exception instance or message.
 */
using Siemens.Automation.UI.Common.ViewModel;
using System;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public class ErrorViewModel : NotifyObject, IEquatable<ErrorViewModel>
    {
        public Exception Exception { get; }

        public ErrorType Type { get; }

        public ErrorViewModel(ErrorType type, Exception exception)
        {
            this.Exception = exception;
            this.Type = type;
        }

        public bool Equals(ErrorViewModel other)
        {
            if (ReferenceEquals(other, null)) return false;

            if (ReferenceEquals(this, other)) return true;

            // Two errors of the same category whose exceptions are both null count as equal.
            return this.Type == other.Type && this.Exception?.GetType() == other.Exception?.GetType();
        }

        public override bool Equals(object obj) => Equals(obj as ErrorViewModel);

        public override int GetHashCode()
        {
            // Hashes only the exception type and category, matching Equals, with 0 standing in for
            // a null exception.
            return (this.Exception?.GetType()?.GetHashCode() ?? 0) * 397 ^ (int)this.Type;
        }
    }
}
