/*
 * A directory element that can report its path inside the archive.
 */
namespace Siemens.Automation.Archiving.Private
{
    internal interface IPathProviderInternal : IDirectoryElement
    {
        string GetInternalPath();
    }
}
