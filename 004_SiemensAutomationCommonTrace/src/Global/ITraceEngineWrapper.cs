/*
 * Contract for a trace engine. Open takes meta info and settings file details and returns success
 * as a bool. WriteTrace sends a byte blob with a long time, the type GetTime returns. Guid sync
 * points are written with a TraceEngineRole, and SendCommand, OutputReset and Close complete the
 * set.
 */
namespace Siemens.Automation.CommonTrace.Global
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    [CLSCompliant(false)]
    [InternalUse]
    public interface ITraceEngineWrapper
    {
        void SendCommand(uint traceEngineCommand, string objectToBeUpdated);
        bool Open(
            string traceMetaInfoFileName,
            string traceSettingsFileName,
            string traceSettingsFilePath,
            string traceMetaInfoFileVersion);
        void Close();
        void WriteTrace(long traceTime, byte[] traceMessageBlob, int blobLength);
        long GetTime();

        Guid CreateSyncPoint();
        void WriteSyncPoint(Guid syncPoint, TraceEngineRole role);

        void OutputReset(TraceOutputResetMode outputResetMode);
    }
}
