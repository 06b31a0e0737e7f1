/*
 * An archive file entry whose content can also be written through a stream.
 */
using System.IO;

namespace Siemens.Automation.Archiving
{
    public interface IWriteableFile : IFile
    {
        Stream OpenWrite();
    }
}
