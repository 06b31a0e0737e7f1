using System;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Utilities
{
    /// <summary>
    /// This is a <see langword="struct"/> defining the current status/state of a Process.
    /// </summary>
    [PublicUse]
    public struct ProcessResult : IEquatable<ProcessResult>
    {
        /// <summary>
        /// Set only by the private constructor, so a value never changes after creation.
        /// default(ProcessResult) still has both fields zero.
        /// </summary>
        private ProcessResultCode m_ResultCode;
        private int m_ExitCode;

        /// <summary>
        /// Gets Success.
        /// </summary>
        public static ProcessResult Success
        {
            // Success, Timeout and Cancelled all carry exit code 0, so only the result code tells
            // them apart. Error(0) is still unequal to Success.
            get { return new ProcessResult(ProcessResultCode.Success, 0); }
        }

        /// <summary>
        /// Gets <see cref="ProcessResult"/> using specified Exit Code.
        /// </summary>
        /// <param name="exitCode">Exit Code.</param>
        /// <returns><see cref="ProcessResult"/></returns>
        public static ProcessResult Error(int exitCode)
        {
            return new ProcessResult(ProcessResultCode.Error, exitCode);
        }

        /// <summary>
        /// Gets Timeout.
        /// </summary>
        public static ProcessResult Timeout
        {
            get { return new ProcessResult(ProcessResultCode.Timeout, 0); }
        }

        /// <summary>
        /// Gets Cancelled.
        /// </summary>
        public static ProcessResult Cancelled
        {
            get { return new ProcessResult(ProcessResultCode.Cancelled, 0); }
        }

        private ProcessResult(ProcessResultCode resultCode, int exitCode)
        {
            m_ResultCode = resultCode;
            m_ExitCode = exitCode;
        }

        /// <summary>
        /// Gets Result Code.
        /// </summary>
        public ProcessResultCode ResultCode
        {
            get { return m_ResultCode; }
        }

        /// <summary>
        /// Gets Exit Code.
        /// </summary>
        public int ExitCode
        {
            get { return m_ExitCode; }
        }

        /// <summary>
        /// Gets string representation of this instance.
        /// </summary>
        /// <returns>"g" format <c>returns m_ResultCode.ToString("g")</c></returns>
        public override string ToString()
        {
            // The exit code is left out, so Error(1) and Error(2) print the same name.
            return m_ResultCode.ToString("g");
        }

        /// <summary>
        /// Check equality (Equals operator).
        /// </summary>
        /// <param name="left">The left hand side parameter.</param>
        /// <param name="right">The right hand side parameter.</param>
        /// <returns>true, iff left hand side is equal right hand side.</returns>
        public static bool operator ==(ProcessResult left, ProcessResult right)
        {
            // The typed Equals is implemented explicitly, so this call binds to Equals(object) and
            // boxes right.
            return left.Equals(right);
        }

        /// <summary>
        /// Check inequality (Not Equals operator).
        /// </summary>
        /// <param name="left">The left hand side parameter.</param>
        /// <param name="right">The right hand side parameter.</param>
        /// <returns>True, if left hand side is not equal right hand side.</returns>
        public static bool operator !=(ProcessResult left, ProcessResult right)
        {
            // Defined through == so both operators always agree.
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is ProcessResult result && ((IEquatable<ProcessResult>)this).Equals(result);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashing on the result code alone keeps equal values equal-hashed. Errors that differ
            // only in exit code just collide.
            return m_ResultCode.GetHashCode();
        }

        /// <inheritdoc />
        bool IEquatable<ProcessResult>.Equals(ProcessResult other)
        {
            // Both fields must match, so equal result codes with different exit codes compare
            // unequal.
            return (m_ResultCode == other.m_ResultCode) && (m_ExitCode == other.m_ExitCode);
        }

    }

}
