/*
 * Immutable outcome of one ALM call. It pairs the API return code with the error code, text and
 * severity read from the reply's result element.
 */
using System;
using System.Linq;

namespace Siemens.Automation.Licensing.Alm
{
    public struct AlmResult : IEquatable<AlmResult>
    {
        /// <summary>
        /// The int is cast without a range check, so a code missing from ExecutionErrorCode keeps
        /// its number.
        /// </summary>
        internal AlmResult(ApiErrorCode apiErrorCode, int errorCode, string executionErrorText, int executionErrorSeverityCode)
        {
            ApiErrorCode = apiErrorCode;
            ExecutionErrorCode = (ExecutionErrorCode)errorCode;
            ExecutionErrorText = executionErrorText;
            ExecutionErrorSeverityCode = executionErrorSeverityCode;
        }

        public ApiErrorCode ApiErrorCode { get; }
        public ExecutionErrorCode ExecutionErrorCode { get; }
        public string ExecutionErrorText { get; }
        public int ExecutionErrorSeverityCode { get; }

        public override string ToString()
        {
            return $"Api return code {ApiErrorCode}, error code {ExecutionErrorCode}, severity {ExecutionErrorSeverityCode}, message {ExecutionErrorText}";
        }

        /// <summary>
        /// Equality looks only at ExecutionErrorText, compared character by character. Two results
        /// with different codes but the same text are therefore equal.
        /// </summary>
        public bool Equals(AlmResult other)
        {
            return ExecutionErrorText.SequenceEqual(other.ExecutionErrorText);
        }
    }
}
