/*
 * An abstract Stream that also exposes the stream it wraps, so ZlibDeflateStream can report
 * BaseStream through it.
 */
using System.IO;

namespace Siemens.Automation.Compression
{
    internal abstract class StreamBasedStream : Stream
    {
        public abstract Stream BaseStream { get; }
    }
}
