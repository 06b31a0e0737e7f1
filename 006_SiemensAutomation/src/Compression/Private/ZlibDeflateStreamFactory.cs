using System;
using System.IO;
using System.IO.Compression;

namespace Siemens.Automation.Compression.Private
{
    /// <summary>
    /// Creates the zlib stream for ZlibDeflateStream; Zlib is the only engine.
    /// </summary>
    internal sealed class ZlibDeflateStreamFactory : IZlibDeflateStreamFactory
    {
        IZlibDeflateStream IZlibDeflateStreamFactory.GetZlibDeflateStream(Stream stream, CompressionMode mode, bool leaveOpen,
            CompressionLevel compressionLevel, CompressionEngine engine)
        {
            if (engine != CompressionEngine.Zlib)
            {
                throw new ArgumentOutOfRangeException("engine", string.Format("Unexpected compression engine value: {0}", engine));
            }
            return new ZlibDeflateStreamImplementation(stream, mode, leaveOpen, compressionLevel);
        }
    }
}
