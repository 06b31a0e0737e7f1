/*
 * A writeable directory that can also create a file from a split path and a timestamp.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
    internal interface IWriteableDirectoryInternal : IWriteableDirectory, IPathProviderInternal
    {
        IWriteableFile CreateFile(string[] path, DateTime lastModifiedTime);
    }
}
