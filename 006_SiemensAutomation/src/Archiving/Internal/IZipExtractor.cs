/*
 * An internal zip read view that lists entries as ZipArchivedFileInfo records keyed by string, and
 * opens a file from such a record.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Archiving.Internal
{
    internal interface IZipExtractor : IDirectory
    {
        IFile GetFile(ZipArchivedFileInfo fileInfo);
        IDictionary<string, ZipArchivedFileInfo> GetFileInfos();
    }
}
