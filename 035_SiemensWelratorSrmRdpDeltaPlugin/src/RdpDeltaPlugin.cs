using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Welrator.Srm.Rdp.Delta.Plugin
{
    /// <summary>
    /// Delta plugin for Rdp
    /// </summary>
    public class RdpDeltaPlugin : DeltaPlugInModule
    {
    }
}
