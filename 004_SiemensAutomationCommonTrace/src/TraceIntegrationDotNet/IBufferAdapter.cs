/*
 * Wraps a byte buffer, its length and a count of used bytes; SetTraceMessageBuffer replaces buffer
 * and count together.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal interface IBufferAdapter
    {
        int UsedBytes { get; set; }
        int BufferLength { get; }
        byte [] GetTraceMessageBuffer();
        void SetTraceMessageBuffer(byte [] traceMessageBuffer, int usedBytes);
    }
}
