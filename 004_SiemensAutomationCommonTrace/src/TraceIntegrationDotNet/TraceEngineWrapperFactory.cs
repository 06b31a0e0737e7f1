namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.CommonTrace.Global;

    /// <summary>
    /// Factory for <see cref="ITraceEngineWrapper"/> objects.
    /// </summary>
    internal class TraceEngineWrapperFactory : ITraceEngineWrapperFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TraceEngineWrapperFactory"/> class.
        /// </summary>
        public TraceEngineWrapperFactory()
        {
        }

        /// <summary>
        /// Creates the trace engine wrapper.
        /// </summary>
        /// <remarks>
        /// All used resources in constructor call must be still alive while <see cref="ITraceEngineWrapper.Open(string,string,string,string)"/>
        /// is called.
        /// </remarks>
        /// <param name="deploymentXmlFile">The deployment XML file.</param>
        /// <returns>
        /// A new <see cref="ITraceEngineWrapper">TraceEngineWrapper</see> instance.
        /// </returns>
        public ITraceEngineWrapper CreateTraceEngineWrapper(DeploymentXmlFile deploymentXmlFile)
        {
            // Each call returns a new wrapper, and the deployment file passed in has to stay
            // usable until Open is called on that wrapper.
            return new TraceEngineWrapper(deploymentXmlFile);
        }
    }
}
