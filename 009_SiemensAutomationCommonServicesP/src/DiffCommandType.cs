/*
 * Names the six diff command kinds: open, create, write, close, delete, seek.
 */
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicUse]
    public enum DiffCommandType
    {
        Open,
        Create,
        Write,
        Close,
        Delete,
        Seek
    }
}
