/*
 * A read-only archive entry that exposes its size, its timestamp and a stream for reading its
 * content.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving
{
    public interface IFile : IDirectoryElement, IDisposable
    {
        long Size { get; }
        DateTime Timestamp { get; }
        Stream OpenRead();
    }
}
