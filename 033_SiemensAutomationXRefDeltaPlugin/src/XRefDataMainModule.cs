/*
 * Declares an empty project delta plug-in module whose behavior comes entirely from its
 * DeltaPlugInModule base.
 */
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.XRef.Delta.Plugin.XRefDelta;


namespace Siemens.Automation.XRef.Delta.Plugin
{
    public class XRefDataMainModule : DeltaPlugInModule
    {
        public XRefDataMainModule()
        {
        }
    }
}
