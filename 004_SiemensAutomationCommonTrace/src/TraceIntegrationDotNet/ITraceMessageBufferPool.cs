/*
 * Pool of IBufferAdapter buffers: Acquire hands one out, Release returns it.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal interface ITraceMessageBufferPool
    {
        IBufferAdapter Acquire();
        void Release(IBufferAdapter bufferAdapter);
    }
}
