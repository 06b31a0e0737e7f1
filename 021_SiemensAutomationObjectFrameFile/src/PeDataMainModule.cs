/*
 * Declares an empty public module that derives from the delta plug-in base.
 */
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Automation.ObjectFrame.FileStorage.Delta.PlugIn
{
	public class PeDataMainModule : DeltaPlugInModule
	{
    }
}
