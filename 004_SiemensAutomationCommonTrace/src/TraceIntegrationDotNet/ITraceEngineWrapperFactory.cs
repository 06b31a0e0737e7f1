/*
 * Creates an ITraceEngineWrapper from a DeploymentXmlFile and returns it as the interface, not a
 * concrete type.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.CommonTrace.Global;

    internal interface ITraceEngineWrapperFactory
    {
        Siemens.Automation.CommonTrace.Global.ITraceEngineWrapper CreateTraceEngineWrapper(
            DeploymentXmlFile deploymentXmlFile);
    }
}
