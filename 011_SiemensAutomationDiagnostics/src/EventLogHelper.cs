using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// The <c>EventLogHelper</c> class provides static functionality to write to the application event log.
    /// </summary>
    public static class EventLogHelper
    {
        #region Constants
        /// <summary>
        /// Source name to use when writing to the event log.
        /// </summary>
        public const string SourceName = "Siemens Automation Diagnostics";

        /// <summary>
        /// Default message contents to write to the log if writing with invalid parameters.
        /// </summary>
        public const string DefaultMessageContents = "<no information available>";
        #endregion

        #region Methods (general)
        /// <summary>
        /// Writes an error to the event log.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public static void WriteError(string message)
        {
            WriteEntry(message, null, EventLogEntryType.Error);
        }

        /// <summary>
        /// Writes an error to the event log.
        /// </summary>
        /// <param name="message">The message to write.</param>
        /// <param name="exception">An exception to take information from.</param>
        public static void WriteError(string message, Exception exception)
        {
            WriteEntry(message, exception, EventLogEntryType.Error);
        }

        /// <summary>
        /// Writes a warning to the event log.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public static void WriteWarning(string message)
        {
            WriteEntry(message, null, EventLogEntryType.Warning);
        }

        /// <summary>
        /// Writes an information line to the event log.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public static void WriteInformation(string message)
        {
            WriteEntry(message, null, EventLogEntryType.Information);
        }

        /// <summary>
        /// Collects the calling stack trace to assemble a string.
        /// </summary>
        private static string GetContext()
        {
            string context = string.Empty;
            try
            {
                // Skipping three frames drops GetContext, WriteEntry and the public Write method,
                // so the trace starts at the code that asked for the log entry.
                StackTrace stackTrace = new StackTrace(3);
                context = Environment.NewLine +
                    "Called from: " + stackTrace.ToString();
            }
            catch
            {
                // A failure while building the trace yields no context rather than breaking the
                // log write.
                context = string.Empty;
            }

            return context;
        }

        /// <summary>
        /// Collects information from an exception to assemble a string.
        /// </summary>
        /// <param name="exception">The exception to collect information from.</param>
        private static string GetExceptionMessage(Exception exception)
        {
            string message = string.Empty;
            if (exception != null)
            {
                try
                {
                    message = Environment.NewLine +
                        "Exception type: " + exception.GetType().FullName;
                    message += Environment.NewLine +
                        "Exception source: " + exception.Source;
                    message += Environment.NewLine +
                        "Exception message: " + exception.Message;
                    message += Environment.NewLine +
                        "Exception stack trace: " + exception.StackTrace;
                }
                catch
                {
                    // If reading any exception property throws, all partial exception text is
                    // dropped and the entry is written without it.
                    message = string.Empty;
                }
            }

            return message;
        }


        /// <summary>
        /// Writes an entry to the event log.
        /// </summary>
        /// <param name="message">The message to write to the log.</param>
        /// <param name="exception">An exception to take information from.</param>
        /// <param name="logEntryType">The kind of event log entry.</param>
        private static void WriteEntry(string message, Exception exception, EventLogEntryType logEntryType)
        {
            // Both cultures are saved before being switched so the finally block can restore
            // exactly what the caller had; a null here means the switch never happened and nothing
            // is restored.
            CultureInfo _oldCI = null;

            CultureInfo _oldUICI = null;

            try
            {
                // Set culture to invariant.
                _oldCI = Thread.CurrentThread.CurrentCulture;

                // The invariant culture keeps the composed text, including the exception message
                // and stack trace, independent of the calling thread's language settings while the
                // entry is built.
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

                _oldUICI = Thread.CurrentThread.CurrentUICulture;

                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

                // Apply given message contents and exception.
                if (message == null || message.Length == 0)
                {
                    message = DefaultMessageContents;
                }

                // Only errors get the caller's stack appended; warnings and information lines
                // carry just the message.
                if (EventLogEntryType.Error == logEntryType)
                {
                    message += GetContext();
                }

                if (exception != null)
                {
                    message += GetExceptionMessage(exception);
                }

                // Errors are always written with the Warning entry type, so the event log never
                // shows an Error entry from this class even though the stack context was added.
                if (EventLogEntryType.Error == logEntryType)
                {
                    logEntryType = EventLogEntryType.Warning;
                }
                // Writing can fail, for example when the source is not registered or access is
                // denied; the catch below swallows that so logging never throws into the caller.
                EventLog.WriteEntry(EventLogHelper.SourceName, message, logEntryType);
            }
            catch (Exception)
            {
                // Ignore errors in the event log.
            }
            finally
            {
                //Restore Cultre
                if (_oldUICI != null)
                {
                    Thread.CurrentThread.CurrentUICulture = _oldUICI;
                }

                if (_oldCI != null)
                {
                    Thread.CurrentThread.CurrentCulture = _oldCI;
                }
            }
        }
        #endregion
    }
}
