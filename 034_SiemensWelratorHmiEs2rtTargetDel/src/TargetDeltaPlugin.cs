/*
 * Declares a delta plug-in module that adds nothing beyond its base class.
 */
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Welrator.Hmi.Es2rt.Target.Delta.Plugin
{
    public class TargetDeltaPlugin : DeltaPlugInModule
    {
        public TargetDeltaPlugin()
        {
        }
    }
}
