/*
 * An immutable record of one zip entry: its name, size, timestamp, Position and Index. The setters
 * are private and only the constructor assigns them, so the values never change after creation.
 */
using System;

namespace Siemens.Automation.Archiving.Internal
{
    internal sealed class ZipArchivedFileInfo
    {
        /// <summary>
        /// The argument order is name, size, timestamp, position, index; size, position and index
        /// are all long, so swapping any of them still compiles.
        /// </summary>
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
