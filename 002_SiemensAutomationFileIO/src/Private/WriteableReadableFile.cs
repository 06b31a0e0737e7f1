/*
 * Adds writing to the readable disk file: OpenWrite opens a write stream on the same absolute path
 * through the shared file access service.
 */
namespace Siemens.Automation.FileIO.Private
{
    using Siemens.Automation.FileIO.Private.Access;
    using System.IO;

    internal class WriteableReadableFile : ReadableFile, IWriteableFile
    {
        public WriteableReadableFile(string absoluteFilePath, IFileAccess fileAccess)
            : base(absoluteFilePath, fileAccess)
        {
        }

        public Stream OpenWrite()
        {
            return FileAccess.OpenWrite(AbsoluteFileName);
        }
    }
}
