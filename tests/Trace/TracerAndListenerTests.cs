using Siemens.Automation.CommonTrace.TraceIntegrationDotNet;
using Xunit;

namespace Siemens.Automation.Tests.Trace
{
    public class TracerAndListenerTests
    {
        [Fact]
        public void TracerIsCreatedAndUsedWithoutTheNativeEngine()
        {
            // The native trace engine is absent here: the trace manager falls back to its mockup.
            ITrace tracer = TraceManager.Instance.CreateTracer("Siemens.Automation.Tests");
            Assert.NotNull(tracer);
            // Without the native engine, Instance is the mockup.
            Assert.IsType<TraceManagerMockup>(TraceManager.Instance);
            tracer.Error("Test", "error {0}", 1);
            tracer.Warning("Test", "warning");
            tracer.Info("Test", "info {0} {1}", 1, 2);
            tracer.Debug("Test", "debug");
            // The mockup does not allow debug tracing.
            Assert.False(tracer.IsDebugAllowed);
        }

        [Fact]
        public void ThrowingListenerTurnsFailIntoAssertionException()
        {
            var listener = new ThrowingTraceListener();
            var ex = Assert.Throws<AssertionException>(() => listener.Fail("A", "B"));
            // The message is the message, a newline, then the detail.
            Assert.Equal("A" + System.Environment.NewLine + "B", ex.Message);
            // With both parts empty, the message falls back to "Assertion failed".
            Assert.Equal("Assertion failed", Assert.Throws<AssertionException>(() => listener.Fail("", "")).Message);
        }

        [Fact]
        public void TracingListenerTracesInsteadOfThrowing()
        {
            var listener = new TracingTraceListener();
            // Nothing is asserted: the test passes as long as Fail and WriteLine do not throw.
            listener.Fail("failed", "detail");
            listener.WriteLine("line");
        }
    }
}
