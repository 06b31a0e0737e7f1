/*
 * Implements IFeedback for tests without a console. Info, Success and Warning go into one buffer,
 * read through Infos, and Error into another, read through Errors. Every question returns the
 * default it is given, and scopes and progress handles are disposables that do nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Siemens.Automation.Portal.Server.Interactive;

namespace Siemens.Automation.Tests.RepositoryServer
{
    /// <summary>
    /// Feedback that keeps what the program says and answers every prompt with its default.
    /// </summary>
    internal sealed class RecordingFeedback : IFeedback
    {
        /// <summary>
        /// Each message becomes one line in call order, so tests look for it with Contains or check
        /// order with IndexOf.
        /// </summary>
        private readonly StringBuilder m_Infos = new StringBuilder();
        private readonly StringBuilder m_Errors = new StringBuilder();

        public string Infos => m_Infos.ToString();

        public string Errors => m_Errors.ToString();

        public IDisposable ForceDefaults() => new Nothing();

        public IDisposable BeginScope() => new Nothing();

        public void Info(string message) => m_Infos.AppendLine(message);

        public void Success(string message) => m_Infos.AppendLine(message);

        public void Warning(string message) => m_Infos.AppendLine(message);

        public void Error(string message) => m_Errors.AppendLine(message);

        /// <summary>
        /// Returning the caller's default lets tests see the program's own default answer, as the
        /// certificate test relies on.
        /// </summary>
        public bool Decision(string message, bool defaultDecision) => defaultDecision;

        public bool CriticalDecision(string title, string message, bool defaultDecision) => defaultDecision;

        public string Choice(string message, IDictionary<string, string> choices, string defaultChoice) => defaultChoice;

        /// <summary>
        /// numberOfSteps is ignored; each Step message is appended to Infos like an Info call.
        /// </summary>
        public IFeedbackProgress BeginProgress(string message, int numberOfSteps) => new Progress(this);

        public void Dispose()
        {
        }

        private sealed class Nothing : IDisposable
        {
            public void Dispose()
            {
            }
        }

        private sealed class Progress : IFeedbackProgress
        {
            private readonly RecordingFeedback m_Owner;

            public Progress(RecordingFeedback owner) => m_Owner = owner;

            public void Step(string message) => m_Owner.Info(message);

            public void Dispose()
            {
            }
        }
    }
}
