/*
 * Lists the kinds of file and directory operations a delta can name, with None as the default
 * value.
 */
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicUse]
    public enum DeltaAction
    {
        None,
        Delete,
        Create,
        Update,
        Close,
        SetFileTime,
        SetFileLength,
        Open,
        Seek,
        CreateDirectory,
        ReplaceFile,
        RecreateFile
    }
}
