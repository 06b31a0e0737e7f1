/*
 * Per-component tracer that turns a trace call into a binary message blob and writes it to a trace
 * engine; Error-level calls go to a second error engine as well. Which fields go into the blob,
 * and in what order, comes from the MessageBlobElement array given at construction. Each field is
 * written with TraceFormatter into a pooled byte buffer, which may be replaced by a larger one.
 * The filter level is cached per instance and re-read from the trace manager only when the static
 * change counter, bumped by ComponentRegistration after a settings reload, differs from the
 * instance's copy. Both engines are closed and the tracer is marked detached when the app domain
 * unloads or the process exits.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Siemens.Automation.CommonTrace.Global;
using TraceLevel = Siemens.Automation.CommonTrace.Global.TraceLevel;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal class ComponentTracer : IComponentTrace
    {
        /// <summary>
        /// Process-wide count of settings reloads; every instance compares it with its own copy to
        /// detect a stale cached level.
        /// </summary>
        static int s_TraceLevelChangedCounter;
        /// <summary>
        /// Starts at 0, so a tracer created after earlier reloads re-reads its level once on its
        /// first check, even though the constructor already read it.
        /// </summary>
        int m_InternalTraceLevelChangedCounter;
        
        string m_ComponentName;
        string m_AssemblyName;
        int m_ProcessID;
        string m_AppDomainName;
        string m_ComputerName;

        Siemens.Automation.CommonTrace.Global.ITraceEngineWrapper m_ITraceEngine;
        Siemens.Automation.CommonTrace.Global.ITraceEngineWrapper m_IErrorTraceEngine;
        IInternalTraceManager m_TraceManager;
        Siemens.Automation.CommonTrace.Global.MessageBlobElement[] m_TraceMessageBlobStructure;
        ITraceMessageBufferPool m_TraceMessageBufferPool;

        bool m_Detached;
        int m_TraceFilterLevel = (int)TraceFilterLevel.None;
        /// <summary>
        /// Index into the shared level list, passed to GetCurrentTraceFilterLevel.
        /// </summary>
        int m_TracerIndex = -1;
        
        internal ComponentTracer(int tracerIndex, HierarchyName hierarchyName, ITraceEngineWrapper traceEngineWrapper,
                                    ITraceEngineWrapper traceErrorEngineWrapper, MessageBlobElement[] traceMessageBlobStructure,
                                    ITraceMessageBufferPool traceMessageBufferPool, ITraceManager traceManager)
        {
            m_TracerIndex = tracerIndex;
            m_ComponentName = hierarchyName.ComponentName;
            m_AssemblyName = hierarchyName.AssemblyInformation;
            m_TraceMessageBlobStructure = traceMessageBlobStructure;
            m_ITraceEngine = traceEngineWrapper;
            m_IErrorTraceEngine = traceErrorEngineWrapper;

            m_ComputerName = Environment.MachineName;
            // Machine name, process id and domain name are read once here and written unchanged
            // into every message.
            using (var currentProcess = Process.GetCurrentProcess())
            {
                m_ProcessID = currentProcess.Id;
            }
            var currentDomain = AppDomain.CurrentDomain;
            m_AppDomainName = currentDomain.FriendlyName;
            // The domain's events hold references to this tracer, so it stays reachable until the
            // domain goes away.
            currentDomain.DomainUnload += DomainUnloadHandler;
            currentDomain.ProcessExit += ProcessExitHandler;
            // The manager passed in must also implement IInternalTraceManager, otherwise this cast
            // throws InvalidCastException.
            m_TraceManager = (IInternalTraceManager)traceManager;
            m_TraceFilterLevel = m_TraceManager.GetCurrentTraceFilterLevel(m_TracerIndex);
            m_TraceMessageBufferPool = traceMessageBufferPool;
        }

        void DomainUnloadHandler(object sender, EventArgs e)
        {
            CloseTraceEngine();
        }

        void ProcessExitHandler(object sender, EventArgs e)
        {
            CloseTraceEngine();
        }

        internal bool IsDetached
        {
            get { return m_Detached; }
            set { m_Detached = value; }
        }

        #region IComponentTrace implementation

        ITrace IComponentTrace.GetTracerForClass(HierarchyName hierarchyName)
        {
            // Each call creates a new Tracer that forwards to this component tracer.
            return new Tracer(hierarchyName, this);
        }

        void IComponentTrace.PerformTracing(string className, string sourceMethod, int traceLevel, long traceTime, string format,
                                               params object[] args)
        {
            // Passes 0 instead of traceTime, so PerformTracing stamps the message with the
            // engine's own clock.
            PerformTracing(className, sourceMethod, traceLevel, 0, format, args);
        }

        bool IComponentTrace.IsTraceAllowed(int traceLevel)
        {
            return IsTraceAllowed(traceLevel);
        }

        string IComponentTrace.AssemblyName => m_AssemblyName;

        string IComponentTrace.ComponentName => m_ComponentName;

        #endregion

        internal static void TraceMetaFileWasChanged()
        {
            // Interlocked, so increments from concurrent reloads are not lost.
            Interlocked.Increment(ref s_TraceLevelChangedCounter);
        }

        bool IsTraceAllowed(int traceLevel)
        {
            // Re-reads the level only when a reload has happened since this instance last checked.
            if (s_TraceLevelChangedCounter != m_InternalTraceLevelChangedCounter)
            {
                m_TraceFilterLevel = m_TraceManager.GetCurrentTraceFilterLevel(m_TracerIndex);
                m_InternalTraceLevelChangedCounter = s_TraceLevelChangedCounter;
            }
            // Bitmask test. For example, level 0b0100 with filter 0b0110 gives 0b0100 and is
            // allowed, while filter 0b0011 gives 0 and blocks it. Masking with int.MaxValue clears
            // the sign bit, so the top bit never enables a trace.
            return (traceLevel & m_TraceFilterLevel & int.MaxValue) != 0;
        }

        void CloseTraceEngine()
        {
            // Either engine may be null; only non-null engines are closed.
            m_ITraceEngine?.Close();
            m_IErrorTraceEngine?.Close();
            IsDetached = true;
        }

        void PerformTracing(string className, string sourceMethod, int traceLevel, long traceTime, string format, params object[] args)
        {
            //If no time is passed to this method, get it as early as possible.
            if (traceTime == 0)
            {
                // The time is read before the buffer is acquired and the message composed, so
                // formatting time does not shift the timestamp.
                traceTime = m_ITraceEngine.GetTime();
            }
            var bufferAdapter = m_TraceMessageBufferPool.Acquire();
            var localBuffer = bufferAdapter.GetTraceMessageBuffer();

            // Passed by ref because the size checks may replace the array with a larger one; the
            // returned count is the number of valid bytes.
            int bufferCount = ComposeTraceMessage(ref localBuffer, className, sourceMethod, traceLevel, format, args);

            if (bufferCount > 0)
            {
                //Notice the two writes can't be exchanged.
                m_ITraceEngine.WriteTrace(traceTime, localBuffer, bufferCount);
                // Only a level equal to TraceLevel.Error goes to the error engine; a combined mask
                // that contains Error does not match.
                if (traceLevel == (int)TraceLevel.Error)
                {
                    m_IErrorTraceEngine.WriteTrace(traceTime, localBuffer, bufferCount);
                }
                // Stores the possibly grown array in the adapter, which zeroes it, and returns the
                // adapter to the pool. This has to come after both writes, or they would send a
                // cleared buffer.
                bufferAdapter.SetTraceMessageBuffer(localBuffer, bufferCount);
                m_TraceMessageBufferPool.Release(bufferAdapter);
                localBuffer = null;
                bufferAdapter = null;
            }
        }
        
        /// <summary>
        /// Lays out the blob: byte 0, then each structure element in array order. bufferCount is
        /// always the next free offset. The remaining-element count starts at structure length +
        /// args − 1; with one MessageParameter entry that is, for example, 5 + 2 − 1 = 6 for five
        /// elements and two args. It drops by one per element or per argument and is handed to the
        /// size checks and encoders as the number still to come.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Siemens.Usage", "USA1024:DoNotCatchReservedClrExceptions")]
        int ComposeTraceMessage(ref byte[] traceMessageBuffer, string className, string sourceMethod,
                                int traceLevel, string format, params object[] args)
        {
            //The inital usage has one byte. It indicates how many messageblobelements exist in the buffer.
            traceMessageBuffer[0] = 0;
            // The next write goes right after the count byte.
            int bufferCount = 1;

            try
            {
                //Adds the params which are committed by the user (className, sourceMethod) as well.
                int messageBlobElementCount = m_TraceMessageBlobStructure.Length + args.Length - 1;

                for (var index = 0; index < m_TraceMessageBlobStructure.Length; index++)
                {
                    // An identifier that is not listed here writes nothing and leaves the
                    // remaining count unchanged.
                    switch (m_TraceMessageBlobStructure[index].ID)
                    {
                        case MessageBlobElement.Identifier.AppDomainName:
                            bufferCount = WriteToMessageBlob(m_AppDomainName, bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.AssemblyInfo:
                            bufferCount = WriteToMessageBlob(m_AssemblyName, bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.ClassName:
                            bufferCount = WriteToMessageBlob(className, bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.ComputerName:
                            bufferCount = WriteToMessageBlob(m_ComputerName, bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.FileName:
                            // FileName and ModulePath are not known in this tracer, so fixed text
                            // is written in their place.
                            bufferCount = WriteToMessageBlob("no file name", bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.Line:
                            // Line is always written as the 4-byte value 0.
                            TraceFormatter.CheckTraceMessageBufferSize(bufferCount, sizeof(uint), ref traceMessageBuffer);
                            bufferCount = TraceFormatter.GetBytes(0u, traceMessageBuffer, bufferCount);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.Message:
                            // The format string is encoded as given; arguments are encoded
                            // separately under MessageParameter, not merged into the text.
                            bufferCount = TraceFormatter.Encode(format, ref traceMessageBuffer, bufferCount, messageBlobElementCount);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.MessageParameter:
                            TraceFormatter.CheckTraceMessageBufferSize(bufferCount, sizeof(byte), ref traceMessageBuffer);
                            // Writes the argument count as one byte, then each argument. Here the
                            // remaining count drops once per argument rather than once for the
                            // element.
                            bufferCount = TraceFormatter.GetBytes((byte)args.Length, traceMessageBuffer, bufferCount);
                            for (var i = 0; i < args.Length; i++)
                            {
                                bufferCount = TraceFormatter.Encode(args[i], ref traceMessageBuffer, bufferCount, messageBlobElementCount);
                                messageBlobElementCount--;
                            }
                            break;

                        case MessageBlobElement.Identifier.MethodName:
                            bufferCount = WriteToMessageBlob(sourceMethod, bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.ModulePath:
                            bufferCount = WriteToMessageBlob("no module path", bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.ProcessID:
                            TraceFormatter.CheckTraceMessageBufferSize(bufferCount, sizeof(uint), ref traceMessageBuffer);
                            // The process id is written as an int, which takes the same 4 bytes as
                            // the uint size that was reserved.
                            bufferCount = TraceFormatter.GetBytes(m_ProcessID, traceMessageBuffer, bufferCount);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.ThreadID:
                            // The managed thread id is used, not the operating system thread id.
                            int threadID = Thread.CurrentThread.ManagedThreadId;
                            TraceFormatter.CheckTraceMessageBufferSize(bufferCount, sizeof(uint), ref traceMessageBuffer);
                            bufferCount = TraceFormatter.GetBytes(threadID, traceMessageBuffer, bufferCount);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.ThreadName:
                            string threadName = Thread.CurrentThread.Name;
                            // A null or empty thread name is replaced so that the element is never
                            // an empty string.
                            if (threadName == null || threadName.Length <= 0)
                            {
                                threadName = "no thread name";
                            }
                            bufferCount = WriteToMessageBlob(threadName, bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.TraceCategory:
                            // The TraceCategory element carries the component name.
                            bufferCount = WriteToMessageBlob(m_ComponentName, bufferCount, messageBlobElementCount, ref traceMessageBuffer);
                            messageBlobElementCount--;
                            break;

                        case MessageBlobElement.Identifier.TraceLevel:
                            TraceFormatter.CheckTraceMessageBufferSize(bufferCount, sizeof(int), ref traceMessageBuffer);
                            bufferCount = TraceFormatter.GetBytes(traceLevel, traceMessageBuffer, bufferCount);
                            messageBlobElementCount--;
                            break;
                    }
                }
            }
            catch (NullReferenceException)
            {
                // A null className, sourceMethod or args reaches a Length access and lands here. A
                // count of 0 makes PerformTracing skip both writes.
                bufferCount = 0;
            }

            return bufferCount;
        }

        /// <summary>
        /// Formats the message with the invariant culture. A null message gives "Empty Message",
        /// and a message without parameters is returned unchanged. For example, "{0} of {1}" with
        /// [3, 7] gives "3 of 7".
        /// </summary>
        string AssembleMessageWithParameter(string messageString, object[] parameters)
        {
            if (messageString == null && parameters == null)
            {
                return "Empty Message";
            }
            if (messageString == null && parameters != null)
            {
                return "Empty Message";
            }
            if (messageString != null)
            {
                if (parameters == null || parameters.Length == 0)
                {
                    return messageString;
                }
            }
            string formattedMessage = null;
            try
            {
                var arrayList = new ArrayList();
                arrayList.AddRange(parameters);
                
                formattedMessage = string.Format(CultureInfo.InvariantCulture, messageString, arrayList.ToArray());
                
            }
            catch (FormatException)
            {
                // The parameters don't match the message as it is expected.
                // We cut off the parameters from the message and trace only the message alone
                // th prevent the system from crashing.
                return messageString;
            }
            return formattedMessage;
        }

        /// <summary>
        /// Checks that the buffer has room for the string's UTF-16 size, which is 2 bytes per char
        /// (5 chars need 10 bytes), given the elements still to come. It then writes the string at
        /// index, passing the check's result to GetBytes, and returns the new offset. A null string
        /// throws NullReferenceException at the Length access.
        /// </summary>
        int WriteToMessageBlob(string blobElement, int index, int numberOfComponentsHadLeft, ref byte[] m_TraceMessageBuffer)
        {
            int returnvalue = TraceFormatter.CheckTraceMessageBufferSize(index, blobElement.Length * sizeof(char),
                                                                            numberOfComponentsHadLeft,
                                                                            ref m_TraceMessageBuffer);
            return TraceFormatter.GetBytes(blobElement, returnvalue, m_TraceMessageBuffer, index, true);
        }
    }
}
