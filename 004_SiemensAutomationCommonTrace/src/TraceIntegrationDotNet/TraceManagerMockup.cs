namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Swallows all trace events and does nothing. To be used for deactivation.
    /// </summary>
    [InternalUseAttribute]
    public class TraceManagerMockup : ITraceManager, IInternalTraceManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TraceManagerMockup"/> class.
        /// </summary>
        public TraceManagerMockup()
        {
        }

        ITrace ITraceManager.CreateTracer(string componentName)
        {
            return new TracerMockup();
        }

        ITrace ITraceManager.CreateTracer<T>(string componentName)
        {
            return new TracerMockup();
        }

        int IInternalTraceManager.GetCurrentTraceFilterLevel(int tracerIndex)
        {
            // Returns level 0 for every index.
            return 0;
        }
    }
}
