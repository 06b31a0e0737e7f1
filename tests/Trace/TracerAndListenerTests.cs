/*
 * Tests that tracing works without the native engine. They cover tracer creation through the
 * mockup manager, a round trip through the internal URL encoding done by reflection, and how the
 * throwing and tracing listeners handle Fail.
 */
using System.Reflection;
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
            // The type is checked only after CreateTracer, since that call is what leaves the
            // mockup as the instance.
            Assert.IsType<TraceManagerMockup>(TraceManager.Instance);
            tracer.Error("Test", "error {0}", 1);
            tracer.Warning("Test", "warning");
            tracer.Info("Test", "info {0} {1}", 1, 2);
            tracer.Debug("Test", "debug");
            // Under the mockup, debug tracing is reported as not allowed.
            Assert.False(tracer.IsDebugAllowed);
        }

        [Fact]
        public void DeploymentPathEncodingGivesBackEveryChar()
        {
            // GetAssemblyPath encodes and decodes the install folder: characters below 0x10 and above 0xFF come back too.
            System.Type encoding = typeof(TraceManager).Assembly.GetType("Siemens.Automation.CommonTrace.Global.UrlEncoding");
            // The path holds a space, tabs, '#', '%', a euro sign and a CJK character, so both the
            // control range and chars above 0xFF are tried.
            const string path = "/opt/a b\tab\t/c#d/\u20ac\u4e2d%/x_y.z";
            string encoded = (string)encoding.GetMethod("UrlEncode", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { path });
            Assert.Equal(path, encoding.GetMethod("UrlDecode", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { encoded }));
        }

        [Fact]
        public void ThrowingListenerTurnsFailIntoAssertionException()
        {
            var listener = new ThrowingTraceListener();
            var ex = Assert.Throws<AssertionException>(() => listener.Fail("A", "B"));
            Assert.Equal("A" + System.Environment.NewLine + "B", ex.Message);
            // With an empty message and detail, the exception text falls back to a fixed
            // "Assertion failed".
            Assert.Equal("Assertion failed", Assert.Throws<AssertionException>(() => listener.Fail("", "")).Message);
        }

        [Fact]
        public void TracingListenerTracesInsteadOfThrowing()
        {
            var listener = new TracingTraceListener();
            // Nothing is asserted here; the test passes as long as neither call throws.
            listener.Fail("failed", "detail");
            listener.WriteLine("line");
        }
    }
}
