/*
 * Wraps a reusable trace message byte array along with the count of bytes in use. The array can be
 * swapped for a grown one, and it is zeroed whenever it is handed back.
 */
using System;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    class BufferAdapter : IBufferAdapter
    {
        byte[] m_TraceMessageBufferArray;

        public int UsedBytes { get; set; }

        public int BufferLength => m_TraceMessageBufferArray.Length;

        public BufferAdapter(int size)
        {
            this.m_TraceMessageBufferArray = new byte[size];
        }

        public byte[] GetTraceMessageBuffer()
        {
            return this.m_TraceMessageBufferArray;
        }

        public void SetTraceMessageBuffer(byte[] traceMessageArray, int usedBytes)
        {
            if (traceMessageArray == null)
            {
                throw new ArgumentNullException(nameof(traceMessageArray), "The argument traceMessageArray is null");
            }
            this.m_TraceMessageBufferArray = traceMessageArray;
            // Zeroes the whole array, so a buffer returned to the pool carries no bytes of the
            // last message.
            Array.Clear(m_TraceMessageBufferArray, 0, m_TraceMessageBufferArray.Length);
            this.UsedBytes = usedBytes;
        }
    }
}
