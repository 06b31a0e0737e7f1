/*
 * Immutable snapshot of one zip entry: its name, uncompressed size and timestamp, plus the native
 * directory position and entry index. ZipReadableFile casts the position and index to uint to seek
 * back to the entry without rescanning.
 */
using System;

using CoreSR = Siemens.Automation.Archiving.Strings.Resources;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipArchivedFileInfo
    {
        public ZipArchivedFileInfo(string name, long size, DateTime timestamp, long position, long index)
        {
            Name = name;
            Size = size;
            Position = position;
            Index = index;
            Timestamp = timestamp;
        }

        public string Name { get; private set; }
        public long Size { get; private set; }
        public DateTime Timestamp { get; private set; }
        public long Position { get; private set; }
        public long Index { get; private set; }
    }
}
