using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Siemens.Automation.Diagnostics.Client.CallStack;
using Siemens.Automation.Diagnostics.Client.Diagnostics.Client.UndoStack;
using Siemens.Automation.Diagnostics.Client.Utilities;

namespace Siemens.Automation.Diagnostics.Client
{
    /// <summary>
    /// The crash-report client's entry (written from its caller, 022's LockServer): a program that
    /// meets an error it cannot go on from hands the exception and its undo stack to the report
    /// program through shared memory (the names the report program's StackTrace and undo stack
    /// plug-ins open, with this process id appended) and starts the report program for this
    /// process.
    /// </summary>
    public static class DiagnosticServices
    {
        private const string CrashReason = "crash";

        internal static IProcessStarter ProcessStarter { get; set; } = new SystemProcessStarter();

        /// <summary>
        /// The undo stack of this process, handed on with every crash report.
        /// </summary>
        internal static IUndoStackRepository UndoStackRepository { get; } = new UndoStackRepository();

        /// <summary>
        /// Creates a crash report for this process and returns when the report program has ended
        /// (the shared memory lives as long as this process holds it).
        /// </summary>
        public static void GenerateCrashReport(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            int processId;
            string processPath;
            using (Process process = Process.GetCurrentProcess())
            {
                processId = process.Id;
                // Under Mono the process image is the runtime; the program is the entry assembly.
                processPath = Assembly.GetEntryAssembly()?.Location ?? process.MainModule.FileName;
            }

            string pid = processId.ToString(CultureInfo.InvariantCulture);
            using (WriteSharedMemory(StackTraceConstants.SharedMemoryDefaultName + pid, writer => WriteException(writer, exception)))
            using (WriteSharedMemory(StackTraceConstants.SharedMemoryUndoStackName + pid, WriteUndoStack))
            {
                string arguments = string.Format(CultureInfo.InvariantCulture, "/p:{0} /pe:\"{1}\" /r:{2}", pid, processPath, CrashReason);
                IProcess reportProcess = ProcessStarter.Start(InstallationFinder.GetAbsoluteInstallationPath(), arguments);
                reportProcess.WaitForExit();
                reportProcess.Close();
            }
        }

        /// <summary>
        /// Writes the undo stack kept in <see cref="UndoStackRepository"/> (root UndoStack, one
        /// StackItem each).
        /// </summary>
        internal static void WriteUndoStack(XmlWriter writer)
        {
            writer.WriteStartElement("UndoStack");
            foreach (StackItem stackItem in UndoStackRepository.StackItems)
            {
                stackItem.WriteTo(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an Exception element: type, message, source, the two classifications of
        /// <see cref="ExceptionHelper"/>, the stack frames and the inner exception.
        /// </summary>
        internal static void WriteException(XmlWriter writer, Exception exception)
        {
            writer.WriteStartElement(StackTraceConstants.Exception);
            WriteExceptionContent(writer, exception);
            writer.WriteEndElement();
        }

        private static void WriteExceptionContent(XmlWriter writer, Exception exception)
        {
            writer.WriteElementString(StackTraceConstants.Type, exception.GetType().FullName);
            writer.WriteElementString(StackTraceConstants.Message, exception.Message);
            writer.WriteElementString(StackTraceConstants.Source, exception.Source ?? string.Empty);
            writer.WriteElementString(StackTraceConstants.InnerExceptionMissing, ExceptionHelper.IsInnerMissing(exception).ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString(StackTraceConstants.IsExceptionImplicit, ExceptionHelper.IsImplicit(exception).ToString(CultureInfo.InvariantCulture));
            writer.WriteStartElement(StackTraceConstants.Stack);
            foreach (StackFrame frame in new StackTrace(exception, true).GetFrames() ?? new StackFrame[0])
            {
                MethodBase method = frame.GetMethod();
                writer.WriteStartElement(StackTraceConstants.Frame);
                writer.WriteElementString(StackTraceConstants.Class, method?.DeclaringType?.FullName ?? string.Empty);
                writer.WriteElementString(StackTraceConstants.MethodName, method?.Name ?? string.Empty);
                writer.WriteElementString(StackTraceConstants.FileName, frame.GetFileName() ?? string.Empty);
                writer.WriteElementString(StackTraceConstants.LineNumber, frame.GetFileLineNumber().ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            if (exception.InnerException != null)
            {
                writer.WriteStartElement(StackTraceConstants.InnerException);
                WriteExceptionContent(writer, exception.InnerException);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Creates the named shared memory and writes the XML into it (UTF-8).
        /// </summary>
        internal static SharedMemoryStream WriteSharedMemory(string name, Action<XmlWriter> write)
        {
            byte[] content;
            using (var buffer = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    write(writer);
                }
                content = buffer.ToArray();
            }

            SharedMemoryStream stream = SharedMemoryStream.Create(name, content.Length);
            if (stream != null)
            {
                stream.Write(content, 0, content.Length);
            }
            return stream;
        }
    }
}
